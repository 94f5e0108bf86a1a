// Stand-in for Cubiquity.MaterialSet (Cubiquity voxel plug-in): a voxel's material weights. The
// plug-in's weights type, ByteArray, is compiled with the game (src/Cubiquity/ByteArray.cs), so the
// stand-in uses its own eight-byte MaterialWeights with the same Length and indexer.
namespace Cubiquity
{
    public struct MaterialSet
    {
        public MaterialWeights weights;
    }

    /// <summary>Eight weights of 0..255, one per material.</summary>
    public struct MaterialWeights
    {
        private ulong _data;

        public int Length
        {
            get { return sizeof(ulong); }
        }

        public byte this[uint index]
        {
            get { return (byte)(_data >> (int)(Check(index) * 8)); }
            set { _data = (_data & ~(0xffUL << (int)(Check(index) * 8))) | ((ulong)value << (int)(index * 8)); }
        }

        private uint Check(uint index)
        {
            if (index >= Length)
            {
                throw new System.ArgumentOutOfRangeException(nameof(index));
            }
            return index;
        }
    }
}
