using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using cctv7.codes.Check_Id;
using cctv7.codes.RTSP;
using Xunit;

namespace cctv7.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// A video block and an audio block, each with its own control line, and CRLF line ends.
        /// </summary>
        private const string Sdp =
            "v=0\r\nserver: cam\r\na=tool:LIVE555\r\nm=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\n" +
            "a=fmtp:96 packetization-mode=1;profile-level-id=640028;sprop-parameter-sets=Z2QAKA==,aO48sA==\r\n" +
            "a=framerate:25.000\r\na=control:trackID=1\r\n\r\nm=audio 0 RTP/AVP 97\r\na=rtpmap:97 MP4A-LATM/48000/2\r\n" +
            "a=fmtp:97 profile-level-id=1;cpresent=0;config=400024203fc0\r\na=control:trackID=2\r\n";

        [Fact]
        public void SdpGivesVideoAndAudioAndTheControlsInOrder()
        {
            SdpInfo sdp = SdpInfo.Parse(Sdp);
            Assert.Equal(("H264", 96, "640028", 1, "Z2QAKA==,aO48sA==", "25.000"),
                (sdp.VideoCodec, sdp.VideoPayloadType, sdp.ProfileLevelId, sdp.PacketizationMode, sdp.SpropParameterSets, sdp.framerate));
            Assert.Equal(("MP4A-LATM", 97, 48000, 2, "400024203fc0", "0", "1", 97),
                (sdp.AudioCodec, sdp.AudioPayloadType, sdp.AudioSampleRate, sdp.AudioChannels, sdp.AudioConfig, sdp.Audiocpresent, sdp.AudioProfileLevelId, sdp.audio_codec_type_num));
            Assert.Equal(new[] { "trackID=1", "trackID=2" }, sdp.control);
            // A description with no control line gives null, not an empty array.
            Assert.Null(SdpInfo.Parse("m=video 0 RTP/AVP 96").control);

            // A session-level control, absolute URLs, MPEG4-GENERIC audio with its fmtp spaced and
            // without config, as a doorbell sends it.
            sdp = SdpInfo.Parse("a=control:*\nm=video 0 RTP/AVP 96\na=fmtp:96 profile-level-id=42e01f\na=control:rtsp://cam/v\n" +
                "m=audio 0 RTP/AVP 97\na=rtpmap:97 MPEG4-GENERIC/16000/1\na=fmtp:97 profile-level-id=1; mode=AAC-hbr; cpresent=0\na=control:rtsp://cam/a");
            // The session-level "*" is not listed; only the per-media controls are, in order.
            Assert.Equal(new[] { "rtsp://cam/v", "rtsp://cam/a" }, sdp.control);
            Assert.Equal(("42e01f", "1", "0"), (sdp.ProfileLevelId, sdp.AudioProfileLevelId, sdp.Audiocpresent));
            Assert.Equal(("MPEG4-GENERIC", 97, 16000), (sdp.AudioCodec, sdp.AudioPayloadType, sdp.AudioSampleRate));
        }

        [Fact]
        public void H265SdpTakesItsParameterSets()
        {
            SdpInfo sdp = SdpInfo.Parse("m=video 0 RTP/AVP 98\na=rtpmap:98 H265/90000\na=fmtp:98 profile-id=1;sprop-vps=QAE=;sprop-sps=QgE=;sprop-pps=RAE=");
            Assert.Equal(("H265", "1", "QAE=", "QgE=", "RAE="), (sdp.VideoCodec, sdp.ProfileLevelId, sdp.spropvps, sdp.spropsps, sdp.sproppps));
        }

        [Fact]
        public void SetupRepliesGiveTheInterleavedChannelsAndTheSsrc()
        {
            // CRLF and bare LF replies both parse; interleaved=a-b gives the RTP channel a and the
            // RTCP channel b.
            SdpInfo video = SdpInfo.Setup_Parse_Video_Interleaved("RTSP/1.0 200 OK\r\nTransport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n");
            Assert.Equal((0, 1), (video.Video_rtpchannel_adder, video.Video_rtcpchannel_adder));
            SdpInfo audio = SdpInfo.Setup_Parse_Audio_Interleaved("RTSP/1.0 200 OK\nTransport: RTP/AVP/TCP;unicast;interleaved=2-3;ssrc=1A2B3C4D\n");
            Assert.Equal((2, 3, "1A2B3C4D"), (audio.Audio_rtpchannel_adder, audio.Audio_rtcpchannel_adder, audio.Audiossrc));
        }

        /// <summary>Writes an H.264 parameter set bit by bit and adds the emulation-prevention bytes.</summary>
        private class NalWriter
        {
            private readonly List<bool> bits = new List<bool>();

            public NalWriter Bits(int count, long value)
            {
                // Bits are written most significant first.
                for (int i = count - 1; i >= 0; i--)
                    bits.Add(((value >> i) & 1) == 1);
                return this;
            }

            /// <summary>
            /// This is Exp-Golomb coding: length zeros, then value+1 in length+1 bits. For example,
            /// UE(3) has value+1 = 4 = 100b and length 2, giving 00100.
            /// </summary>
            public NalWriter UE(int value)
            {
                int length = 0;
                while ((value + 1) >> (length + 1) != 0)
                    length++;
                return Bits(length, 0).Bits(length + 1, value + 1);
            }

            /// <summary>
            /// Positive k maps to 2k-1 and non-positive k to -2k, so SE(2) = 3, SE(-3) = 6 and
            /// SE(0) = 0.
            /// </summary>
            public NalWriter SE(int value) => UE(value > 0 ? 2 * value - 1 : -2 * value);

            public string Base64()
            {
                // The stop bit and zero padding end the payload on a byte boundary.
                Bits(1, 1);
                while (bits.Count % 8 != 0)
                    bits.Add(false);
                var nal = new List<byte>();
                int zeros = 0;
                for (int i = 0; i < bits.Count; i += 8)
                {
                    byte b = (byte)Enumerable.Range(0, 8).Aggregate(0, (v, j) => v << 1 | (bits[i + j] ? 1 : 0));
                    // After two zero bytes, a byte of 0 to 3 gets a 03 inserted before it, so 00
                    // 00 01 becomes 00 00 03 01. The zero count restarts after the insert.
                    if (zeros == 2 && b <= 3)
                    {
                        nal.Add(3);
                        zeros = 0;
                    }
                    nal.Add(b);
                    zeros = b == 0 ? zeros + 1 : 0;
                }
                return Convert.ToBase64String(nal.ToArray());
            }
        }

        // High profile 1920x1088 coded, cropped to 1080 (and cropSide on the left and right), 25
        // frames a second; with scalingList, one scaling list that its first delta ends.
        private static NalWriter Sps(int frameMbsOnly, int cropSide = 0, bool scalingList = false)
        {
            // This writes NAL type 0x67, profile 100, level 40 and chroma format 1 (4:2:0). The
            // scaling flag follows the two bit-depth values.
            NalWriter sps = new NalWriter()
                .Bits(8, 0x67).Bits(8, 100).Bits(8, 0).Bits(8, 40).UE(0)
                .UE(1).UE(0).UE(0).Bits(1, 0).Bits(1, scalingList ? 1 : 0);
            if (scalingList)
                sps.Bits(1, 1).SE(-8).Bits(7, 0);
            // log2_max_pic_order_cnt_lsb_minus4 = 2 gives 2^6 = 64. Width is (119+1)*16 = 1920,
            // and 67+1 = 68 rows give 1088. The crop is cropSide left and right and 4 at the
            // bottom. Timing is 50/(2*1) = 25 frames a second with a 1:1 aspect.
            return sps.UE(0).UE(0).UE(2).UE(4).Bits(1, 0)
                .UE(119).UE(frameMbsOnly == 1 ? 67 : 33).Bits(1, frameMbsOnly).Bits(frameMbsOnly == 1 ? 0 : 1, 0).Bits(1, 1)
                .Bits(1, 1).UE(cropSide).UE(cropSide).UE(0).UE(4)
                .Bits(1, 1).Bits(1, 1).Bits(8, 1).Bits(1, 0).Bits(1, 0).Bits(1, 0)
                .Bits(1, 1).Bits(32, 1).Bits(32, 50).Bits(1, 1).Bits(1, 0).Bits(1, 0).Bits(1, 0).Bits(1, 0);
        }

        [Fact]
        public void SpsGivesTheCroppedSizeAndFrameRate()
        {
            string sps = Sps(1).Base64();
            // The written SPS contains an inserted 03, so the parse also has to remove it.
            Assert.Contains("000003", BitConverter.ToString(Convert.FromBase64String(sps)).Replace("-", ""));
            H264Parser.SpsInfo info = H264Parser.ParseSpsBase64(sps);
            Assert.Equal((100, 40, 1920, 1080, 25.0), (info.profile_idc, info.level_idc, info.width, info.height, info.FrameRate));
            Assert.Equal((4, 1, 1, 64), (info.max_num_ref_frames, info.sarWidth, info.sarHeight, info.max_pic_order_cnt_lsb));

            // 4:2:0 crops the sides in units of two columns; a scaling list ended early holds no more deltas.
            info = H264Parser.ParseSpsBase64(Sps(1, 8, true).Base64());
            Assert.Equal((1888, 1080, 25.0), (info.width, info.height, info.FrameRate));
        }

        [Fact]
        public void FieldCodedSpsDoublesTheMapUnitsAndTheCropUnit()
        {
            H264Parser.SpsInfo info = H264Parser.ParseSpsBase64(Sps(0).Base64());
            // 34 map units are 68 macroblock rows (1088); 4 crop units of 4 lines leave 1072.
            Assert.Equal((1920, 1072, 25.0), (info.width, info.height, info.FrameRate));
        }

        [Fact]
        public void PpsIsReadAfterAStartCode()
        {
            // In order: entropy coding 1, two reference indexes, weighted prediction 1 and bipred
            // 2. QP offset SE(-3), chroma offset SE(2), deblocking control 1.
            string pps = new NalWriter().Bits(8, 0x68).UE(0).UE(0).Bits(1, 1).Bits(1, 0).UE(0).UE(2).UE(0).Bits(1, 1).Bits(2, 2).SE(-3).SE(0).SE(2).Bits(1, 1).Bits(1, 0).Bits(1, 0).Base64();
            // A four-byte start code is prepended, so the parser must skip it.
            pps = Convert.ToBase64String(new byte[] { 0, 0, 0, 1 }.Concat(Convert.FromBase64String(pps)).ToArray());
            H264Parser.PpsInfo info = H264Parser.ParsePpsBase64(pps);
            Assert.Equal((1, 2, 1, 2, -3, 2, 1), (info.entropy_coding_mode_flag, info.num_ref_idx_l0_default_active_minus1, info.weighted_pred_flag, info.weighted_bipred_idc, info.pic_init_qp_minus26, info.chroma_qp_index_offset, info.deblocking_filter_control_present_flag));
        }

        [Fact]
        public void FuAFragmentsMakeOneNalAndAFragmentWithoutAStartIsDropped()
        {
            var fu = new FuReassembler();
            // End bit set without a start bit, so the fragment is dropped. The rebuilt header
            // takes 0x7C & 0xE0 = 0x60 from the indicator and type 5: 0x65.
            Assert.Null(fu.ProcessFuA(new byte[] { 0x7C, 0x45, 9, 9 }));
            Assert.Null(fu.ProcessFuA(new byte[] { 0x7C, 0x85, 1, 2 }));
            Assert.Null(fu.ProcessFuA(new byte[] { 0x7C, 0x05, 3 }));
            Assert.Equal(new byte[] { 0x65, 1, 2, 3, 4 }, fu.ProcessFuA(new byte[] { 0x7C, 0x45, 4 }));
            Assert.Null(fu.ProcessFuA(new byte[] { 0x7C, 0x45, 5 }));
        }

        [Fact]
        public void H265FragmentsAreJoinedAndOtherNalsPassStraightThrough()
        {
            var fu = new H265FuReassembler();
            // A single NAL unit is returned at once behind a four-byte start code.
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x40, 0x01, 7 }, fu.ProcessFu(new byte[] { 0x40, 0x01, 7 }));
            // 0x53 has the end bit set without a start bit, so it is dropped. The rebuilt first
            // byte is (0x62 & 0x81) | (0x13 << 1) = 0x26, followed by 0x01.
            Assert.Null(fu.ProcessFu(new byte[] { 0x62, 0x01, 0x53, 9 }));
            Assert.Null(fu.ProcessFu(new byte[] { 0x62, 0x01, 0x93, 1, 2 }));
            Assert.Null(fu.ProcessFu(new byte[] { 0x62, 0x01, 0x13, 3 }));
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x26, 0x01, 1, 2, 3, 4 }, fu.ProcessFu(new byte[] { 0x62, 0x01, 0x53, 4 }));
            // An aggregation packet (VPS and SPS) gives each of its NAL units behind a start code.
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x40, 0x01, 7, 0, 0, 0, 1, 0x42, 0x01 },
                fu.ProcessFu(new byte[] { 0x60, 0x01, 0, 3, 0x40, 0x01, 7, 0, 2, 0x42, 0x01 }));
        }

        [Fact]
        public void FingerprintsFollowTheProgramFile()
        {
            var fingerprint = new exe_hash_visualization();
            string exe = typeof(Form2).Assembly.Location;
            using (var sha = SHA256.Create())
            using (Bitmap picture = fingerprint.visualization())
            {
                // The hash is SHA-256 of the assembly as uppercase hex without dashes.
                Assert.Equal(BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(exe))).Replace("-", ""), fingerprint.hashValue);
                Assert.Equal((new FileInfo(exe).Length, new Size(178, 40)), (fingerprint.sizeInBytes, picture.Size));
            }
            using (Bitmap bytes = fingerprint.Bitmap_check())
                Assert.Equal(Color.FromArgb((byte)'M', (byte)'Z', 0x90), bytes.GetPixel(0, 0));
            using (Bitmap blocks = fingerprint.Bitmap_block_hash_check())
            {
                Assert.Equal(new Size(890, 200), blocks.Size);
                // finalHash comes from the running process's main module file, not from the
                // assembly.
                Assert.Equal(exe_hash_visualization.SimpleCharHash(File.ReadAllBytes(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName)), fingerprint.finalHash);
            }

            string file = Path.GetTempFileName();
            // A fixed temporary file gives a fixed seven-character result. Empty input gives all
            // 'A'.
            File.WriteAllBytes(file, new byte[] { 200, 1, 2, 3, 4, 5, 6, 250, 0, 0, 0, 0, 0, 0, 250 });
            Assert.Equal("YBCDEFG", fingerprint.lost_in_space_dll(file));
            Assert.Equal("AAAAAAA", exe_hash_visualization.SimpleCharHash(new byte[0]));
        }
    }
}
