using System;
using System.IO;

namespace cctv7.codes.RTSP
{
    /// <summary>
    /// H265FuReassembler:
    /// - Handles RFC7798 FU reassembly (NAL type 49).
    /// - Splits aggregation packets (NAL type 48) into their NAL units, all in one Annex B output.
    /// - Any other NAL type is returned directly as Annex B output.
    /// - For FU fragments collects until the End bit.
    /// - Returns null if fragments incomplete.
    /// Usage: call ProcessFu(rtpPayload) for every RTP payload; feed returned NAL (with 00 00 00 01 prefix)
    /// into your HEVC decoder.
    /// </summary>
    public class H265FuReassembler
    {
        private MemoryStream currentBuffer = null; // building Annex B NAL
        private bool expectingFragments = false;

        // helper extracting NAL unit type (6-bit) from the first byte
        private static int GetNalType(byte b0) => (b0 >> 1) & 0x3F;

        // build original 2-byte NAL header from the payload header and the FU type
        private static void ReconstructOriginalNalHeader(int origType, byte fu_b0, byte fu_b1, byte[] outHdr)
        {
            byte fBit = (byte)(fu_b0 & 0x80);
            byte b0 = (byte)((fu_b0 & 0x01)); // preserve the lowest bit of fu_b0
            outHdr[0] = (byte)(fBit | (origType << 1) | b0);
            outHdr[1] = fu_b1;
        }

        /// <summary>
        /// Process RTP payload (after RTP header). Returns Annex-B NAL (with 00 00 00 01 prefix)
        /// when a full NAL is available; otherwise null.
        /// </summary>
        public byte[] ProcessFu(byte[] rtpPayload)
        {
            // An FU needs three bytes: the two-byte payload header plus the FU header. Anything
            // shorter, of any type, returns null.
            if (rtpPayload == null || rtpPayload.Length < 3) return null;

            byte h0 = rtpPayload[0];
            byte h1 = rtpPayload[1];
            byte h2 = rtpPayload[2];

            // The type sits in bits 1–6 of the first header byte; for example, 0x62 >> 1 = 49, an
            // FU.
            int nalType = GetNalType(h0);

            // Aggregation packet: after its 2-byte header, each NAL unit follows its 16-bit size.
            if (nalType == 48)
            {
                var units = new MemoryStream();
                for (int pos = 2; pos + 2 <= rtpPayload.Length;)
                {
                    int size = (rtpPayload[pos] << 8) | rtpPayload[pos + 1];
                    pos += 2;
                    // A size that runs past the payload stops parsing; units already copied are
                    // still returned, possibly as an empty array.
                    if (pos + size > rtpPayload.Length) break;
                    units.Write(new byte[] { 0x00, 0x00, 0x00, 0x01 }, 0, 4);
                    units.Write(rtpPayload, pos, size);
                    pos += size;
                }
                return units.ToArray();
            }

            // Non-FU NAL units: output directly with 0x00000001 prefix
            if (nalType != 49)
            {
                return BuildAnnexBSingle(rtpPayload);
            }

            // FU handling
            byte fu_b2 = h2; // third byte: S, E, FuType fields

            bool isStart = (fu_b2 & 0x80) != 0;
            bool isEnd = (fu_b2 & 0x40) != 0;
            int origType = fu_b2 & 0x3F;

            // payload for the fragment begins after 3 bytes
            int fragOffset = 3;
            int fragLength = rtpPayload.Length - fragOffset;
            // An FU with no payload bytes is ignored, End bit included, so the NAL in progress
            // stays open.
            if (fragLength <= 0) return null;

            if (isStart)
            {
                // start a new NAL
                currentBuffer?.Dispose();
                // A new start discards any unfinished NAL; 64 KiB is only the initial capacity.
                currentBuffer = new MemoryStream(1024 * 64);
                expectingFragments = true;

                // write Annex-B start code
                currentBuffer.Write(new byte[] { 0x00, 0x00, 0x00, 0x01 }, 0, 4);

                // reconstruct original NAL header (F, Type, LayerId high bits etc.)
                byte[] recon = new byte[2];
                // The type field becomes origType; F, the lowest bit of h0, and all of h1 are
                // kept.
                ReconstructOriginalNalHeader(origType, h0, h1, recon);
                // For H265, NAL header is 2 bytes:
                // [0] = F|Type (6 bits) => set F from original (h0 & 0x80), Type = origType
                // [1] = second payload header byte (h1)
                currentBuffer.Write(recon, 0, 2);

                // write the first fragment payload
                currentBuffer.Write(rtpPayload, fragOffset, fragLength);
                return null; // not complete yet
            }

            // Middle or end fragment
            if (expectingFragments)
            {
                // Fragments are appended in arrival order, so callers must pass them in RTP
                // sequence order.
                currentBuffer.Write(rtpPayload, fragOffset, fragLength);

                if (isEnd)
                {
                    // complete NAL
                    var outArr = currentBuffer.ToArray();
                    currentBuffer.Dispose();
                    currentBuffer = null;
                    expectingFragments = false;
                    // Cleared so that later fragments without a new start are dropped.
                    return outArr;
                }

                return null; // wait for next fragment
            }

            // Fragment without a preceding start: drop it.
            return null;
        }

        /// <summary>
        /// Used for every type except 48 and 49; the payload, header included, follows the start
        /// code unchanged.
        /// </summary>
        private static byte[] BuildAnnexBSingle(byte[] rtpPayload)
        {
            // simple single NAL -> prefix
            byte[] outBuf = new byte[rtpPayload.Length + 4];
            outBuf[0] = 0x00;
            outBuf[1] = 0x00;
            outBuf[2] = 0x00;
            outBuf[3] = 0x01;
            Buffer.BlockCopy(rtpPayload, 0, outBuf, 4, rtpPayload.Length);
            return outBuf;
        }
    }
}
