/*
 * Rebuilds a NAL unit from FU-A fragments passed in one RTP payload at a time. The buffer and
 * assembling flag carry state between calls, so fragments must arrive in order. The unit is
 * returned without a start code, and only on an end fragment; every other call returns null.
 */
using System.Collections.Generic;
using System.Linq;

namespace cctv7.codes.RTSP
{
    public class FuReassembler
    {
        private List<byte> buffer = new List<byte>();
        private bool assembling = false;

        public byte[] ProcessFuA(byte[] rtpPayload)
        {
            if (rtpPayload.Length < 2) return null;

            byte indicator = rtpPayload[0];
            byte fuHeader = rtpPayload[1];

            bool isStart = (fuHeader & 0x80) != 0;
            bool isEnd = (fuHeader & 0x40) != 0;

            int nalType = fuHeader & 0x1F;

            if (isStart)
            {
                buffer.Clear();
                assembling = true;

                // The F and NRI bits from the indicator are joined with the fragment's type, so
                // indicator 0x7C with FU header 0x85 gives 0x65.
                byte reconstructed = (byte)((indicator & 0xE0) | nalType);
                buffer.Add(reconstructed);

                buffer.AddRange(rtpPayload.Skip(2));
            }
            else if (assembling)
            {
                buffer.AddRange(rtpPayload.Skip(2));

                if (isEnd)
                {
                    assembling = false;
                    return buffer.ToArray(); 
                }
            }

            return null;
        }
    }
}
