// Stand-in for UnityEngine.Networking.NetworkWriter (Unity networking, UNET): writes values into a
// growing byte buffer, little-endian, with UNET's packed var-int encoding.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private byte[] _buffer = new byte[64];
        private int _position;

        public short Position
        {
            get { return (short)_position; }
        }

        /// <summary>A copy of the bytes written so far.</summary>
        public byte[] ToArray()
        {
            byte[] bytes = new byte[_position];
            Array.Copy(_buffer, bytes, _position);
            return bytes;
        }

        /// <summary>The internal buffer itself (longer than what was written).</summary>
        public byte[] AsArray()
        {
            return _buffer;
        }

        private Span<byte> Take(int count)
        {
            if (_position + count > _buffer.Length)
                Array.Resize(ref _buffer, Math.Max(_buffer.Length * 2, _position + count));
            Span<byte> span = new Span<byte>(_buffer, _position, count);
            _position += count;
            return span;
        }

        public void Write(byte value)
        {
            Take(1)[0] = value;
        }

        public void Write(sbyte value)
        {
            Write((byte)value);
        }

        public void Write(bool value)
        {
            Write(value ? (byte)1 : (byte)0);
        }

        public void Write(char value)
        {
            // Writes the char as a ushort, which takes two bytes; UNET's writer keeps only the
            // char's low byte and writes that one byte.
            Write((ushort)value);
        }

        public void Write(short value)
        {
            BinaryPrimitives.WriteInt16LittleEndian(Take(2), value);
        }

        public void Write(ushort value)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(Take(2), value);
        }

        public void Write(int value)
        {
            BinaryPrimitives.WriteInt32LittleEndian(Take(4), value);
        }

        public void Write(uint value)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(Take(4), value);
        }

        public void Write(long value)
        {
            BinaryPrimitives.WriteInt64LittleEndian(Take(8), value);
        }

        public void Write(ulong value)
        {
            BinaryPrimitives.WriteUInt64LittleEndian(Take(8), value);
        }

        public void Write(float value)
        {
            BinaryPrimitives.WriteSingleLittleEndian(Take(4), value);
        }

        public void Write(double value)
        {
            BinaryPrimitives.WriteDoubleLittleEndian(Take(8), value);
        }

        /// <summary>UTF-8 bytes after a ushort length; null is written as "" (as UNET does).</summary>
        public void Write(string value)
        {
            if (value == null)
            {
                Write((ushort)0);
                return;
            }
            int length = Encoding.UTF8.GetByteCount(value);
            if (length >= 32768)
                throw new IndexOutOfRangeException("Serialize(string) too long: " + value.Length);
            Write((ushort)length);
            Encoding.UTF8.GetBytes(value, Take(length));
        }

        public void Write(Vector2 value)
        {
            Write(value.x);
            Write(value.y);
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(Vector4 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        public void Write(Quaternion value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        public void Write(Color value)
        {
            Write(value.r);
            Write(value.g);
            Write(value.b);
            Write(value.a);
        }

        /// <summary>The first count bytes of buffer, without a length.</summary>
        public void Write(byte[] buffer, int count)
        {
            new ReadOnlySpan<byte>(buffer, 0, count).CopyTo(Take(count));
        }

        /// <summary>A ushort length, then the bytes (null or empty is written as length 0).</summary>
        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            if (buffer == null || count == 0)
            {
                Write((ushort)0);
                return;
            }
            // This stub does not check count against 65535, so a larger count wraps in the ushort
            // prefix while all count bytes are still written; UNET's writer logs an error and
            // writes nothing in that case.
            Write((ushort)count);
            Write(buffer, count);
        }

        public void Write(MessageBase msg)
        {
            msg.Serialize(this);
        }

        public void WritePackedUInt32(uint value)
        {
            WritePackedUInt64(value);
        }

        /// <summary>UNET's var-int: 1 byte up to 240, 2 up to 2287, 3 up to 67823, else a marker
        /// byte (250..255) and 3 to 8 little-endian bytes.</summary>
        public void WritePackedUInt64(ulong value)
        {
            if (value <= 240)
            {
                Write((byte)value);
            }
            else if (value <= 2287)
            {
                Write((byte)((value - 240) / 256 + 241));
                Write((byte)((value - 240) % 256));
            }
            else if (value <= 67823)
            {
                Write((byte)249);
                Write((byte)((value - 2288) / 256));
                Write((byte)((value - 2288) % 256));
            }
            else
            {
                int bytes = 3;
                while (bytes < 8 && value >> (8 * bytes) != 0)
                    bytes++;
                Write((byte)(247 + bytes));
                for (int i = 0; i < bytes; i++)
                    Write((byte)(value >> (8 * i)));
            }
        }
    }
}
