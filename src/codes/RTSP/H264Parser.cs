/*
 * Decodes H.264 sequence and picture parameter sets given as Base64 text into plain field holders.
 * Each public parser turns the text into bytes, strips emulation prevention bytes with ToRbsp,
 * then walks the result with one BitReader in strict syntax order, so every read depends on all
 * earlier reads having consumed exactly the right number of bits. The SPS path hands the same
 * reader to ParseVui, SkipScalingList and SkipHrdParameters, which advance it in place and fill
 * the shared SpsInfo. It then derives pixel size and frame rate. The PPS path stops after
 * redundant_pic_cnt_present_flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// the sps and pps from cctv camera is diff from standard 264 file, so can't just cut the first 9 and first 4 bytes to get the sps and pps
/// </summary>
namespace cctv7.codes.RTSP
{
    /// <summary>
    /// Both parsers are static and build a fresh BitReader per call, so calls share no state and
    /// need no ordering.
    /// </summary>
    internal class H264Parser
    {

        /// <summary>
        /// Parse SPS (Sequence Parameter Set) from Base64 string
        /// </summary>
        public static SpsInfo ParseSpsBase64(string base64)
        {
            // Convert.FromBase64String throws FormatException on text that is not valid Base64,
            // before any bit is parsed.
            byte[] nalBytes = Convert.FromBase64String(base64);
            // Parsing must run on the unescaped bytes, because an inserted 0x03 left in place
            // would shift every later field by eight bits.
            byte[] rbsp = ToRbsp(nalBytes);
            BitReader br = new BitReader(rbsp);

            // NAL header (1 byte)
            int forbidden = br.ReadBits(1);
            // The header fields are read only to move the reader past the first byte, so
            // profile_idc starts at the second byte.
            int nal_ref_idc = br.ReadBits(2);
            int nal_unit_type = br.ReadBits(5);

            SpsInfo info = new SpsInfo();
            info.profile_idc = br.ReadBits(8);
            // These eight bits hold all constraint flags and the reserved bits as one number.
            info.constraint_set_flags = br.ReadBits(8);
            info.level_idc = br.ReadBits(8);

            // From here most fields are Exp-Golomb coded, so their bit lengths vary and no later
            // field can be found at a fixed offset.
            info.seq_parameter_set_id = br.ReadUE();

            // Only these profile values carry the chroma format, bit depth and scaling matrix
            // fields; any other profile goes straight to log2_max_frame_num_minus4 with 4:2:0
            // assumed.
            if (info.profile_idc == 100 || info.profile_idc == 110 ||
                info.profile_idc == 122 || info.profile_idc == 244 ||
                info.profile_idc == 44 || info.profile_idc == 83 ||
                info.profile_idc == 86 || info.profile_idc == 118 ||
                info.profile_idc == 128 || info.profile_idc == 138 ||
                info.profile_idc == 139 || info.profile_idc == 134)
            {
                info.chroma_format_idc = br.ReadUE();
                // separate_colour_plane_flag is present only for 4:4:4, that is chroma_format_idc
                // 3.
                if (info.chroma_format_idc == 3)
                    info.separate_colour_plane_flag = br.ReadBits(1);

                info.bit_depth_luma_minus8 = br.ReadUE();
                info.bit_depth_chroma_minus8 = br.ReadUE();
                info.qpprime_y_zero_transform_bypass_flag = br.ReadBits(1);

                bool seq_scaling_matrix_present_flag = br.ReadBits(1) == 1;
                if (seq_scaling_matrix_present_flag)
                {
                    // Eight lists are sent for formats other than 4:4:4 and twelve for 4:4:4;
                    // indexes 0 to 5 are 16-entry lists and the rest 64-entry lists, so i = 6
                    // skips 64 entries.
                    int count = (info.chroma_format_idc != 3) ? 8 : 12;
                    for (int i = 0; i < count; i++)
                    {
                        bool seq_scaling_list_present_flag = br.ReadBits(1) == 1;
                        if (seq_scaling_list_present_flag)
                        {
                            // skip unless you need deltas
                            // scaling list length is 16 or 64 depending on the matrix
                            SkipScalingList(br, i < 6 ? 16 : 64);
                        }
                    }
                }
            }
            else
            {
                info.chroma_format_idc = 1; // default 4:2:0
            }

            info.log2_max_frame_num_minus4 = br.ReadUE();
            // Example: log2_max_frame_num_minus4 = 0 gives 1 << 4 = 16 as max_frame_num.
            info.max_frame_num = 1 << (info.log2_max_frame_num_minus4 + 4);

            info.pic_order_cnt_type = br.ReadUE();
            // Type 0 sends an LSB length and type 1 sends offsets, while type 2 sends nothing, so
            // neither branch runs and reading continues at max_num_ref_frames.
            if (info.pic_order_cnt_type == 0)
            {
                info.log2_max_pic_order_cnt_lsb_minus4 = br.ReadUE();
                info.max_pic_order_cnt_lsb = 1 << (info.log2_max_pic_order_cnt_lsb_minus4 + 4);
            }
            else if (info.pic_order_cnt_type == 1)
            {
                info.delta_pic_order_always_zero_flag = br.ReadBits(1);
                info.offset_for_non_ref_pic = br.ReadSE();
                info.offset_for_top_to_bottom_field = br.ReadSE();
                int num_ref_frames_in_pic_order_cnt_cycle = br.ReadUE();
                // H.264 limits num_ref_frames_in_pic_order_cnt_cycle to the range 0..255
                if (num_ref_frames_in_pic_order_cnt_cycle > 255)
                    throw new FormatException($"Invalid num_ref_frames_in_pic_order_cnt_cycle: {num_ref_frames_in_pic_order_cnt_cycle}");
                // The array length equals the cycle count, so a count of 0 gives an empty array
                // and reads no offsets; offset_for_ref_frame stays null when pic_order_cnt_type is
                // not 1.
                info.offset_for_ref_frame = new int[Math.Max(0, num_ref_frames_in_pic_order_cnt_cycle)];
                for (int i = 0; i < info.offset_for_ref_frame.Length; i++)
                    info.offset_for_ref_frame[i] = br.ReadSE();
            }

            info.max_num_ref_frames = br.ReadUE();
            info.gaps_in_frame_num_value_allowed_flag = br.ReadBits(1);

            // Sizes arrive in macroblock units minus one; they are turned into pixels only after
            // the cropping and VUI fields have been read.
            int pic_width_in_mbs_minus1 = br.ReadUE();
            int pic_height_in_map_units_minus1 = br.ReadUE();
            info.frame_mbs_only_flag = br.ReadBits(1);
            // mb_adaptive_frame_field_flag exists only when field coding is possible; otherwise it
            // keeps its default 0.
            if (info.frame_mbs_only_flag == 0)
            {
                info.mb_adaptive_frame_field_flag = br.ReadBits(1);
            }
            info.direct_8x8_inference_flag = br.ReadBits(1);

            // cropping
            bool frame_cropping_flag = br.ReadBits(1) == 1;

            // Crop offsets default to 0, so a stream without cropping keeps the full
            // macroblock-aligned size.
            int frame_crop_left = 0, frame_crop_right = 0, frame_crop_top = 0, frame_crop_bottom = 0;
            if (frame_cropping_flag)
            {
                frame_crop_left = br.ReadUE();
                frame_crop_right = br.ReadUE();
                frame_crop_top = br.ReadUE();
                frame_crop_bottom = br.ReadUE();
            }

            // VUI
            bool vui_parameters_present_flag = br.ReadBits(1) == 1;
            if (vui_parameters_present_flag)
            {
                // ParseVui advances the same reader and writes aspect, colour, timing and
                // restriction fields directly into info.
                ParseVui(br, info);
            }

            // Calculate width and height in pixels
            int PicWidthInMbs = pic_width_in_mbs_minus1 + 1;
            int PicHeightInMapUnits = pic_height_in_map_units_minus1 + 1;

            // With frame_mbs_only_flag 0 the height is counted in field map units and is doubled,
            // so 34 map units become 68 macroblock rows.
            int FrameHeightInMbs = (2 - info.frame_mbs_only_flag) * PicHeightInMapUnits;

            // Crop offsets are in chroma sample units, so the step depends on chroma subsampling
            // and doubles vertically when frames may be field coded.
            int CropUnitX, CropUnitY;
            if (info.chroma_format_idc == 0)
            {
                CropUnitX = 1;
                CropUnitY = 2 - info.frame_mbs_only_flag;
            }
            else if (info.chroma_format_idc == 1)
            {
                // 4:2:0 halves chroma both ways: CropUnitX is 2, and CropUnitY is 2 for frame-only
                // streams or 4 when field coding is possible.
                CropUnitX = 2;
                CropUnitY = 2 * (2 - info.frame_mbs_only_flag);
            }
            else if (info.chroma_format_idc == 2)
            {
                CropUnitX = 2;
                CropUnitY = 2 - info.frame_mbs_only_flag;
            }
            else
            {
                // This branch covers chroma_format_idc 3 and any larger value.
                CropUnitX = 1;
                CropUnitY = 2 - info.frame_mbs_only_flag;
            }
            // Example for 1080p: pic_width_in_mbs_minus1 119 and pic_height_in_map_units_minus1 67
            // with frame_mbs_only_flag 1 give 120*16 = 1920 by 68*16 = 1088; frame_crop_bottom 4
            // times CropUnitY 2 removes 8 rows, leaving 1920x1080.
            int width = PicWidthInMbs * 16 - (frame_crop_left + frame_crop_right) * CropUnitX;
            int height = FrameHeightInMbs * 16 - (frame_crop_top + frame_crop_bottom) * CropUnitY;

            info.width = width;
            info.height = height;
            // Frame rate is time_scale over twice num_units_in_tick, e.g. 50 / (2 * 1) = 25.0;
            // missing timing info, or a zero or negative value from the 32-bit reads, gives 0.0.
            info.FrameRate = (info.time_scale > 0 && info.num_units_in_tick > 0)
                    ? info.time_scale / (2.0 * info.num_units_in_tick)
                    : 0.0;
            return info;
        }

        /// <summary>
        /// Parse PPS (Picture Parameter Set) from Base64 string
        /// </summary>
        public static PpsInfo ParsePpsBase64(string base64)
        {
            // Same preparation as the SPS path: decode Base64, strip emulation prevention bytes,
            // then read past the one-byte NAL header.
            byte[] nalBytes = Convert.FromBase64String(base64);
            byte[] rbsp = ToRbsp(nalBytes);
            BitReader br = new BitReader(rbsp);

            // NAL header (1 byte)
            int forbidden = br.ReadBits(1);
            int nal_ref_idc = br.ReadBits(2);
            int nal_unit_type = br.ReadBits(5);

            PpsInfo info = new PpsInfo();
            info.pic_parameter_set_id = br.ReadUE();
            info.seq_parameter_set_id = br.ReadUE();
            info.entropy_coding_mode_flag = br.ReadBits(1);
            info.bottom_field_pic_order_in_frame_present_flag = br.ReadBits(1);
            // slice_group_map_type is read only when more than one slice group exists; otherwise
            // it keeps 0.
            int num_slice_groups_minus1 = br.ReadUE();
            info.num_slice_groups_minus1 = num_slice_groups_minus1;
            if (num_slice_groups_minus1 > 0)
            {
                int slice_group_map_type = br.ReadUE();
                info.slice_group_map_type = slice_group_map_type;
            }

            info.num_ref_idx_l0_default_active_minus1 = br.ReadUE();
            info.num_ref_idx_l1_default_active_minus1 = br.ReadUE();
            info.weighted_pred_flag = br.ReadBits(1);
            info.weighted_bipred_idc = br.ReadBits(2);
            // These QP and chroma offset fields are signed Exp-Golomb values, so they can be
            // negative.
            info.pic_init_qp_minus26 = br.ReadSE();
            info.pic_init_qs_minus26 = br.ReadSE();
            info.chroma_qp_index_offset = br.ReadSE();
            info.deblocking_filter_control_present_flag = br.ReadBits(1);
            info.constrained_intra_pred_flag = br.ReadBits(1);
            info.redundant_pic_cnt_present_flag = br.ReadBits(1);

            // Any PPS bits after redundant_pic_cnt_present_flag are left unread.
            return info;
        }

        #region Helpers for SPS/PPS

        // Remove emulation prevention bytes (0x000003 -> 0x0000)
        private static byte[] ToRbsp(byte[] nal)
        {
            // allowed NAL start codes: 0x000001 or 0x00000001 will be present if reading raw bitstream,
            // but here we assume Base64 contains SPS/PPS NAL payload only (starting at NAL header).
            // We'll handle if start codes present.
            int start = 0;
            // A leading start code is stripped, with 00 00 01 skipping 3 bytes and 00 00 00 01
            // skipping 4; input shorter than 4 bytes is not checked for one.
            if (nal.Length >= 4 && nal[0] == 0x00 && nal[1] == 0x00)
            {
                if (nal[2] == 0x01) start = 3;
                else if (nal[2] == 0x00 && nal[3] == 0x01) start = 4;
            }

            var outBytes = new List<byte>(nal.Length);
            int zeroCount = 0;
            // zeroCount counts consecutive zero bytes already copied; a 0x03 that follows exactly
            // two of them is dropped.
            for (int i = start; i < nal.Length; i++)
            {
                byte b = nal[i];
                // Example: 00 00 03 01 becomes 00 00 01. Resetting zeroCount after the drop keeps
                // earlier zeros out of the next pair, so 00 00 03 00 00 03 yields 00 00 00 00.
                if (zeroCount == 2 && b == 0x03)
                {
                    zeroCount = 0;
                    continue;
                }
                outBytes.Add(b);
                if (b == 0x00) zeroCount++; else zeroCount = 0;
            }
            return outBytes.ToArray();
        }

        /// <summary>
        /// Reads the signed deltas and discards them; once nextScale is 0 the list holds no more.
        /// Only the reader's resulting position matters to the caller.
        /// </summary>
        private static void SkipScalingList(BitReader br, int sizeOfList)
        {
            int lastScale = 8;
            int nextScale = 8;
            // The loop always runs sizeOfList times, but bits are read only until nextScale
            // reaches 0.
            for (int j = 0; j < sizeOfList; j++)
            {
                if (nextScale != 0)
                {
                    int delta_scale = br.ReadSE();
                    // Adding 256 keeps the sum non-negative before the modulo, e.g. 8 + (-10) +
                    // 256 = 254; a result of 0 stops all further reads for this list.
                    nextScale = (lastScale + delta_scale + 256) % 256;
                }
                lastScale = (nextScale == 0) ? lastScale : nextScale;
            }
        }

        /// <summary>
        /// Reads the VUI fields in syntax order; fields that SpsInfo does not keep are still read
        /// so that later fields start at the right bit.
        /// </summary>
        private static void ParseVui(BitReader br, SpsInfo info)
        {
            bool aspect_ratio_info_present_flag = br.ReadBits(1) == 1;
            if (aspect_ratio_info_present_flag)
            {
                // Codes 1 to 16 map to fixed SAR pairs, 255 reads an explicit 16-bit width and
                // height, and any other code leaves the pair as 0:0.
                int aspect_ratio_idc = br.ReadBits(8);
                info.aspect_ratio_idc = aspect_ratio_idc;
                if (aspect_ratio_idc == 255) // Extended_SAR
                {
                    info.sarWidth = br.ReadBits(16);
                    info.sarHeight = br.ReadBits(16);
                }
                else
                {
                    // map known values to SAR
                    (info.sarWidth, info.sarHeight) = aspect_ratio_idc switch
                    {
                        1 => (1, 1),
                        2 => (12, 11),
                        3 => (10, 11),
                        4 => (16, 11),
                        5 => (40, 33),
                        6 => (24, 11),
                        7 => (20, 11),
                        8 => (32, 11),
                        9 => (80, 33),
                        10 => (18, 11),
                        11 => (15, 11),
                        12 => (64, 33),
                        13 => (160, 99),
                        14 => (4, 3),
                        15 => (3, 2),
                        16 => (2, 1),
                        _ => (0, 0)
                    };
                }
            }

            bool overscan_info_present_flag = br.ReadBits(1) == 1;
            // overscan_appropriate_flag is read and discarded.
            if (overscan_info_present_flag) br.ReadBits(1);

            bool video_signal_type_present_flag = br.ReadBits(1) == 1;
            if (video_signal_type_present_flag)
            {
                info.video_format = br.ReadBits(3);
                info.video_full_range_flag = br.ReadBits(1);
                bool colour_description_present_flag = br.ReadBits(1) == 1;
                if (colour_description_present_flag)
                {
                    info.colour_primaries = br.ReadBits(8);
                    info.transfer_characteristics = br.ReadBits(8);
                    info.matrix_coefficients = br.ReadBits(8);
                }
            }

            bool chroma_loc_info_present_flag = br.ReadBits(1) == 1;
            if (chroma_loc_info_present_flag)
            {
                info.chroma_sample_loc_type_top_field = br.ReadUE();
                info.chroma_sample_loc_type_bottom_field = br.ReadUE();
            }

            bool timing_info_present_flag = br.ReadBits(1) == 1;
            if (timing_info_present_flag)
            {
                // Both timing fields are 32-bit values stored in int; ParseSpsBase64 computes the
                // frame rate from them after this method returns.
                info.num_units_in_tick = br.ReadBits(32);
                info.time_scale = br.ReadBits(32);
                info.fixed_frame_rate_flag = br.ReadBits(1) == 1;
            }

            bool nal_hrd_parameters_present_flag = br.ReadBits(1) == 1;
            // HRD blocks carry nothing kept here but must be consumed in full; the NAL and VCL
            // blocks share one layout.
            if (nal_hrd_parameters_present_flag) SkipHrdParameters(br);

            bool vcl_hrd_parameters_present_flag = br.ReadBits(1) == 1;
            if (vcl_hrd_parameters_present_flag) SkipHrdParameters(br);

            // low_delay_hrd_flag exists only when at least one HRD block was present.
            if (nal_hrd_parameters_present_flag || vcl_hrd_parameters_present_flag)
                info.low_delay_hrd_flag = br.ReadBits(1);

            // pic_struct_present_flag is read only to advance to bitstream_restriction_flag.
            bool pic_struct_present_flag = br.ReadBits(1) == 1;

            bool bitstream_restriction_flag = br.ReadBits(1) == 1;
            if (bitstream_restriction_flag)
            {
                info.motion_vectors_over_pic_boundaries_flag = br.ReadBits(1);
                info.max_bytes_per_pic_denom = br.ReadUE();
                info.max_bits_per_mb_denom = br.ReadUE();
                info.log2_max_mv_length_horizontal = br.ReadUE();
                info.log2_max_mv_length_vertical = br.ReadUE();
                info.num_reorder_frames = br.ReadUE();
                info.max_dec_frame_buffering = br.ReadUE();
            }
        }

        /// <summary>
        /// Consumes one HRD parameter block and keeps none of it; the per-CPB loop runs
        /// cpb_cnt_minus1 + 1 times, e.g. twice for a value of 1.
        /// </summary>
        private static void SkipHrdParameters(BitReader br)
        {
            int cpb_cnt_minus1 = br.ReadUE();
            int bit_rate_scale = br.ReadBits(4);
            int cpb_size_scale = br.ReadBits(4);
            for (int i = 0; i <= cpb_cnt_minus1; i++)
            {
                br.ReadUE(); // bit_rate_value_minus1
                br.ReadUE(); // cpb_size_value_minus1
                br.ReadBits(1); // cbr_flag
            }
            int initial_cpb_removal_delay_length_minus1 = br.ReadBits(5);
            int cpb_removal_delay_length_minus1 = br.ReadBits(5);
            int dpb_output_delay_length_minus1 = br.ReadBits(5);
            int time_offset_length = br.ReadBits(5);
        }

        #endregion

        /// <summary>
        /// Filled by ParseSpsBase64; most names mirror syntax elements, while max_frame_num,
        /// max_pic_order_cnt_lsb, width, height and FrameRate are derived there, and fields of
        /// absent optional sections keep their defaults.
        /// </summary>
        public class SpsInfo
        {
            public int profile_idc;
            public int level_idc;
            public int constraint_set_flags;
            public int seq_parameter_set_id;
            /// <summary>
            /// Defaults to 1 (4:2:0), the same value set for profiles that do not send
            /// chroma_format_idc.
            /// </summary>
            public int chroma_format_idc = 1;
            public int separate_colour_plane_flag = 0;
            public int bit_depth_luma_minus8;
            public int bit_depth_chroma_minus8;
            public int qpprime_y_zero_transform_bypass_flag;
            public int log2_max_frame_num_minus4;
            public int max_frame_num;
            public int pic_order_cnt_type;
            public int log2_max_pic_order_cnt_lsb_minus4;
            public int max_pic_order_cnt_lsb;
            public int delta_pic_order_always_zero_flag;
            public int offset_for_non_ref_pic;
            public int offset_for_top_to_bottom_field;
            public int[] offset_for_ref_frame;
            public int max_num_ref_frames;
            public int gaps_in_frame_num_value_allowed_flag;
            public int frame_mbs_only_flag;
            public int mb_adaptive_frame_field_flag;
            public int direct_8x8_inference_flag;

            public int width;
            public int height;

            public int aspect_ratio_idc;
            public int sarWidth;
            public int sarHeight;

            public int video_format;
            public int video_full_range_flag;
            public int colour_primaries;
            public int transfer_characteristics;
            public int matrix_coefficients;
            public int chroma_sample_loc_type_top_field;
            public int chroma_sample_loc_type_bottom_field;

            public int num_units_in_tick;
            public int time_scale;
            public bool fixed_frame_rate_flag;

            public int low_delay_hrd_flag;

            public int motion_vectors_over_pic_boundaries_flag;
            public int max_bytes_per_pic_denom;
            public int max_bits_per_mb_denom;
            public int log2_max_mv_length_horizontal;
            public int log2_max_mv_length_vertical;
            public int num_reorder_frames;
            public int max_dec_frame_buffering;
            /// <summary>
            /// Frames per second, or 0.0 when timing info is absent or holds a zero or negative
            /// value.
            /// </summary>
            public double FrameRate;
        }

        /// <summary>
        /// Filled by ParsePpsBase64; slice_group_map_type is set only when num_slice_groups_minus1
        /// is greater than 0.
        /// </summary>
        public class PpsInfo
        {
            public int pic_parameter_set_id;
            public int seq_parameter_set_id;
            public int entropy_coding_mode_flag;
            public int bottom_field_pic_order_in_frame_present_flag;
            public int num_slice_groups_minus1;
            public int slice_group_map_type;
            public int num_ref_idx_l0_default_active_minus1;
            public int num_ref_idx_l1_default_active_minus1;
            public int weighted_pred_flag;
            public int weighted_bipred_idc;
            public int pic_init_qp_minus26;
            public int pic_init_qs_minus26;
            public int chroma_qp_index_offset;
            public int deblocking_filter_control_present_flag;
            public int constrained_intra_pred_flag;
            public int redundant_pic_cnt_present_flag;

            /// <summary>
            /// Summarises only four of the fields.
            /// </summary>
            public override string ToString()
            {
                return
                    $"PPS: pic_parameter_set_id={pic_parameter_set_id}, " +
                    $"seq_parameter_set_id={seq_parameter_set_id}, " +
                    $"entropy_coding_mode_flag={entropy_coding_mode_flag}, " +
                    $"deblocking_filter_control_present_flag={deblocking_filter_control_present_flag}";
            }
        }

    }
}
