/*
 * Reads bit fields from a byte array, most significant bit first, advancing a bit cursor that
 * never moves back. ReadUE decodes unsigned Exp-Golomb codes on top of ReadBits, and ReadSE maps
 * those results to signed values.
 */
namespace cctv7.codes.RTSP
{
    internal class BitReader
    {
        private readonly byte[] buffer;
        private int bitPosition;

        public BitReader(byte[] data)
        {
            this.buffer = data;
            bitPosition = 0;
        }

        public int ReadBits(int count)
        {
            int result = 0;
            for (int i = 0; i < count; i++)
            {
                int byteIndex = bitPosition / 8;
                int bitIndex = 7 - (bitPosition % 8);
                int bit = (buffer[byteIndex] >> bitIndex) & 1;
                result = (result << 1) | bit;
                bitPosition++;
            }
            return result;
        }

        public int ReadUE()
        {
            int leadingZeroBits = 0;
            while (ReadBits(1) == 0)
            {
                leadingZeroBits++;
            }
            // For bits 00101, two zeros are counted and the loop consumes the 1, so ReadBits(2)
            // reads 01, giving (1<<2)-1+1 = 4.
            int value = (1 << leadingZeroBits) - 1 + ReadBits(leadingZeroBits);
            return value;
        }

        public int ReadSE()
        {
            int ue = ReadUE();
            // Odd codes become positive and even codes negative: ue 3 gives +2, ue 4 gives -2, and
            // 0 stays 0.
            int sign = (ue & 1) == 0 ? -1 : 1;
            return sign * ((ue + 1) >> 1);
        }
    }
}
