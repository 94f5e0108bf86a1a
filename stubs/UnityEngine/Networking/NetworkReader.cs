// Stand-in for UnityEngine.Networking.NetworkReader (Unity networking, UNET): reads back what a
// NetworkWriter wrote, in the same order and encoding.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        private readonly byte[] _buffer;
        private int _position;

        public NetworkReader(byte[] buffer)
        {
            _buffer = buffer ?? new byte[0];
        }

        public NetworkReader(NetworkWriter writer) : this(writer.ToArray())
        {
        }

        public uint Position
        {
            get { return (uint)_position; }
        }

        public int Length
        {
            get { return _buffer.Length; }
        }

        private ReadOnlySpan<byte> Take(int count)
        {
            if (_position + count > _buffer.Length)
                throw new IndexOutOfRangeException("NetworkReader: reading " + count + " bytes at " + _position + " past the end (" + _buffer.Length + ")");
            ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(_buffer, _position, count);
            _position += count;
            return span;
        }

        public byte ReadByte()
        {
            return Take(1)[0];
        }

        public sbyte ReadSByte()
        {
            return (sbyte)ReadByte();
        }

        public bool ReadBoolean()
        {
            return ReadByte() == 1;
        }

        public char ReadChar()
        {
            // Reads a char as two little-endian bytes, which matches this stub's writer; UNET's
            // reader reads a char from a single byte.
            return (char)ReadUInt16();
        }

        public short ReadInt16()
        {
            return BinaryPrimitives.ReadInt16LittleEndian(Take(2));
        }

        public ushort ReadUInt16()
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
        }

        public int ReadInt32()
        {
            return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
        }

        public uint ReadUInt32()
        {
            return BinaryPrimitives.ReadUInt32LittleEndian(Take(4));
        }

        public long ReadInt64()
        {
            return BinaryPrimitives.ReadInt64LittleEndian(Take(8));
        }

        public ulong ReadUInt64()
        {
            return BinaryPrimitives.ReadUInt64LittleEndian(Take(8));
        }

        public float ReadSingle()
        {
            return BinaryPrimitives.ReadSingleLittleEndian(Take(4));
        }

        public double ReadDouble()
        {
            return BinaryPrimitives.ReadDoubleLittleEndian(Take(8));
        }

        public string ReadString()
        {
            ushort length = ReadUInt16();
            // This stub does not check the length against an upper limit; UNET's reader throws
            // IndexOutOfRangeException for a length of 32768 or more.
            return length == 0 ? "" : Encoding.UTF8.GetString(Take(length));
        }

        public Vector2 ReadVector2()
        {
            return new Vector2(ReadSingle(), ReadSingle());
        }

        public Vector3 ReadVector3()
        {
            return new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        }

        public Vector4 ReadVector4()
        {
            return new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        public Quaternion ReadQuaternion()
        {
            return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        public Color ReadColor()
        {
            return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        public byte[] ReadBytes(int count)
        {
            return Take(count).ToArray();
        }

        /// <summary>Reads what NetworkWriter.WriteBytesAndSize wrote.</summary>
        public byte[] ReadBytesAndSize()
        {
            return ReadBytes(ReadUInt16());
        }

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            TMsg msg = new TMsg();
            msg.Deserialize(this);
            return msg;
        }

        public uint ReadPackedUInt32()
        {
            byte marker = _position < _buffer.Length ? _buffer[_position] : (byte)0;
            if (marker > 251)
                throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + marker);
            return (uint)ReadPackedUInt64();
        }

        public ulong ReadPackedUInt64()
        {
            byte a0 = ReadByte();
            if (a0 < 241)
                return a0;
            byte a1 = ReadByte();
            if (a0 <= 248)
                return 240 + 256 * (ulong)(a0 - 241) + a1;
            if (a0 == 249)
                return 2288 + 256 * (ulong)a1 + ReadByte();
            ulong value = a1;
            for (int i = 1; i < a0 - 247; i++)
                value |= (ulong)ReadByte() << (8 * i);
            return value;
        }
    }
}
