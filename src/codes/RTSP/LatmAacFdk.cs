/*
 * Decodes AAC audio carried as LATM payloads into 16-bit PCM by calling the native fdk-aac library
 * through P/Invoke. Init opens one decoder handle, kept in _dec, and configures it from raw
 * configuration bytes; it must run before any decode call, since both decode methods use that
 * handle. DecodeLatmFrame then fills the decoder with one payload, decodes a frame, and sizes its
 * output from the decoder's stream info. The handle is closed only when Init runs again.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using cctv7;
using static cctv7.Form1;
using static System.Net.Mime.MediaTypeNames;
using cctv7.codes;

namespace cctv7.codes.RTSP
{
    class LatmAacFdk
    {
        /// <summary>
        /// Each import binds a C function of fdk-aac.dll; the byte** and uint* parameters take
        /// arrays of buffer pointers and lengths, given one element each here.
        /// </summary>
        [DllImport("fdk-aac.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr aacDecoder_Open(int transportFmt, int nrOfLayers);

        [DllImport("fdk-aac.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe int aacDecoder_ConfigRaw(IntPtr hDecoder, byte** conf, uint* confLen);

        [DllImport("fdk-aac.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int aacDecoder_SetParam(IntPtr hDecoder, int param, int value);

        [DllImport("fdk-aac.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe int aacDecoder_Fill(IntPtr hDecoder, byte** buffer, uint* bufferSize, uint* bytesValid);

        [DllImport("fdk-aac.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int aacDecoder_DecodeFrame(IntPtr hDecoder, [Out] short[] pcmOut, int outSize, int flags);

        [DllImport("fdk-aac.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void aacDecoder_Close(IntPtr decoder);


        /// <summary>
        /// Only three ints are declared, so PtrToStructure copies just those from the start of the
        /// native stream info block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct StreamInfo
        {
            public int sampleRate;
            public int frameSize;
            public int numChannels;
        }

        enum TransportType : int
        {
            TT_MP4_LATM = 6,
        }

        [DllImport("fdk-aac.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr aacDecoder_GetStreamInfo(IntPtr decoder);


        private IntPtr _dec;
        private int _sampleRate;
        private int _channels;
        private const int TT_MP4_LATM = 2;
        const int AAC_PCM_BYTES = 2;
        private const int AAC_DEC_OK = 0;
        /// <summary>
        /// Decode result meaning the input filled so far does not yet hold a whole frame.
        /// </summary>
        const int AAC_DEC_NOT_ENOUGH_BITS = 0x1002;
        public unsafe void Init(byte[] asc,h264decoder.RtpMapInfo rtpmapinfo)
        {
            // Open decoder in LATM mode (7), closing the one of an earlier Init
            if (_dec != IntPtr.Zero)
                aacDecoder_Close(_dec);
            // The transport type is passed as the literal 7 with one layer; a zero handle means
            // the library could not create a decoder.
            _dec = aacDecoder_Open(7, 1);
            if (_dec == IntPtr.Zero)
                throw new ApplicationException("FDK aacDecoder_Open failed");


            // fixed pins the array so the native call gets a pointer that stays valid while it
            // runs.
            fixed (byte* p = asc)
            {
                // stackalloc builds the one-element pointer and length arrays the API expects.
                byte** ptr = stackalloc byte*[1] { p };
                uint* lenPtr = stackalloc uint[1] { (uint)asc.Length };

                int err = aacDecoder_ConfigRaw(_dec, ptr, lenPtr);
                if (err != AAC_DEC_OK)
                    throw new ApplicationException($"aacDecoder_ConfigRaw failed: {err}");
            }
        }
        public void Init2(byte[] asc)
        {

        }
        public unsafe byte[] DecodeLatmFrame(byte[] latmPayload)
        {
            fixed (byte* p = latmPayload)
            {
                byte** ptr = stackalloc byte*[1] { p };
                uint* lenPtr = stackalloc uint[1] { (uint)latmPayload.Length };

                // Feed payload into decoder
                int err = aacDecoder_Fill(_dec, ptr, lenPtr, lenPtr);

                if (err != AAC_DEC_OK)
                {
                    throw new ApplicationException($"aacDecoder_Fill failed: {err}");
                }

                // Allocate buffer for PCM, room for the largest frame (2048 samples, 8 channels):
                // the stream info is known only once a frame is decoded
                short[] pcm = new short[2048 * 8];

                // Decode frame
                err = aacDecoder_DecodeFrame(_dec, pcm, pcm.Length, 0);

                // Callers must accept null, which means the payload was taken but no complete
                // frame is ready yet.
                if (err == AAC_DEC_NOT_ENOUGH_BITS)
                {
                    // Needs more payload — return null and wait for next one
                    return null;
                }

                if (err != AAC_DEC_OK)
                {
                    throw new ApplicationException($"aacDecoder_DecodeFrame failed: {err}");
                }

                // Get real stream info from decoder
                var info = Marshal.PtrToStructure<StreamInfo>(aacDecoder_GetStreamInfo(_dec));
                int samplesPerFrame = info.frameSize;
                int channels = info.numChannels;

                // Convert short[] to byte[]
                var outBytes = new byte[samplesPerFrame * channels * AAC_PCM_BYTES];
                // BlockCopy counts bytes, so it copies exactly this frame's samples from the start
                // of pcm.
                Buffer.BlockCopy(pcm, 0, outBytes, 0, outBytes.Length);
                return outBytes;
            }
        }
        /// <summary>
        /// Runs the same fill-and-decode sequence with a fixed 1024-sample buffer; any nonzero
        /// decode result, including not-enough-bits, throws, and the whole buffer is returned as
        /// 2048 bytes whatever the frame held.
        /// </summary>
        public unsafe byte[] DecodeLatmFrame_old2(byte[] latmPayload)
        {
            fixed (byte* p = latmPayload)
            {
                byte** ptr = stackalloc byte*[1] { p };
                uint* lenPtr = stackalloc uint[1] { (uint)latmPayload.Length };

                int err = aacDecoder_Fill(_dec, ptr, lenPtr, lenPtr);
                if (err != AAC_DEC_OK)
                    throw new ApplicationException($"aacDecoder_Fill failed: {err}");

                short[] pcm = new short[1024]; // AAC frame length = 1024 samples
                err = aacDecoder_DecodeFrame(_dec, pcm, pcm.Length, 0);
                if (err != AAC_DEC_OK)
                    throw new ApplicationException($"aacDecoder_DecodeFrame failed: {err}");

                // Convert short[] to byte[]
                var bytes = new byte[pcm.Length * AAC_PCM_BYTES];
                Buffer.BlockCopy(pcm, 0, bytes, 0, bytes.Length);
                return bytes;
            }
        }

    }

}
