// Stand-in for Unity.IO.Compression's DeflateInput and OutputBuffer: the input window a Deflate encoder reads and the bit writer (least significant bit first) it writes blocks into.
namespace Unity.IO.Compression
{
    public class DeflateInput
    {
        public byte[] Buffer { get; set; }
        public int Count { get; set; }
        public int StartIndex { get; set; }

        public void ConsumeBytes(int n)
        {
            StartIndex += n;
            Count -= n;
        }
    }

    public class OutputBuffer
    {
        private readonly byte[] _buffer;
        private int _pos;
        private uint _bits;

        public OutputBuffer(byte[] buffer)
        {
            _buffer = buffer;
        }

        public int BitsInBuffer { get; private set; }

        public int FreeBytes => _buffer.Length - _pos;

        public void WriteBits(int n, uint bits)
        {
            _bits |= bits << BitsInBuffer;
            BitsInBuffer += n;
            while (BitsInBuffer >= 8)
            {
                _buffer[_pos++] = (byte)_bits;
                _bits >>= 8;
                BitsInBuffer -= 8;
            }
        }

        public void FlushBits()
        {
            if (BitsInBuffer > 0) WriteBits(8 - BitsInBuffer, 0);
        }

        public void WriteUInt16(ushort value)
        {
            // In this stub the 16 bits go in after any pending bits, while the library's
            // OutputBuffer writes the two bytes straight into its byte array.
            WriteBits(16, value);
        }

        public void WriteBytes(byte[] bytes, int offset, int count)
        {
            for (var k = 0; k < count; k++) WriteBits(8, bytes[offset + k]);
        }
    }
}
