/*
 * Turns SDP session-description text into one flat SdpInfo of video and audio stream settings, and
 * reads interleaved channel numbers (and an audio SSRC) from RTSP Transport header text. Parse
 * walks the lines once through an if/else-if chain where the first matching branch wins, so branch
 * order decides which stream a line belongs to. State read earlier in the walk steers later lines:
 * AudioPayloadType, once known, routes fmtp lines to video or audio, and the media flag decides
 * which control lines are kept. Each Setup_Parse method returns a fresh SdpInfo holding only its
 * channel fields, separate from the Parse result.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace cctv7.codes.RTSP
{
    public class SdpInfo
    {
        public string Server { get; set; }
        public string Tool { get; set; }

        // Video stream infos
        public string VideoCodec { get; set; }
        /// <summary>
        /// Holds the payload number from the fourth token of the m=video line; stays 0 if that line
        /// has fewer than four tokens.
        /// </summary>
        public int VideoPayloadType { get; set; }
        /// <summary>
        /// Holds the second token of the m=video line, which in SDP is the port.
        /// </summary>
        public int VideoChannels { get; set; }
        public string ProfileLevelId { get; set; }
        public string SpropParameterSets { get; set; }
        public int PacketizationMode { get; set; }

        // Audio stream infos
        public string AudioCodec { get; set; }
        public int AudioPayloadType { get; set; }
        public int AudioSampleRate { get; set; }
        /// <summary>
        /// Starts as the second token of m=audio (the port) and is replaced by the channel count
        /// when an audio rtpmap line matches.
        /// </summary>
        public int AudioChannels { get; set; }
        public string AudioConfig { get; set; }
        public string Audiocpresent { get; set; }
        public int AudioconfigPresent { get; set; }
        public string AudioProfileLevelId { get; set; }
        public string Audiossrc { get; set; }
        /// <summary>
        /// Payload number taken from the audio fmtp line, or 0 if it could not be parsed.
        /// </summary>
        public int audio_codec_type_num { get; set; }

        public string sproppps { get; set; }
        public string spropsps { get; set; }
        public string spropvps { get; set; }
        public string framerate { get; set; }


        /// <summary>
        /// Stays null if no a=control line occurs; otherwise lists only the media-level control
        /// values, in SDP order.
        /// </summary>
        public List<String> control { get; set; }

        /// <summary>
        /// Builds a multi-line summary with \r\n breaks; Server, VideoChannels, control, Audiossrc
        /// and the channel fields are not included.
        /// </summary>
        public override string ToString()
        {
            string strval = "Tool: " + Tool + " \r\n" +
                            "Video Codec: " + VideoCodec + ", PayloadType=" + VideoPayloadType +
                                ", ProfileLevelId=" + ProfileLevelId + ", SPS/PPS=" + SpropParameterSets + " \r\n" +
                                "Pps=" + sproppps + ", spropsps=" + spropsps + ", spropvps=" + spropvps + " framrate=" + framerate + " \r\n" +
                            "PacketizationMode: " + PacketizationMode + " \r\n" +
                            "Audio Codec: " + AudioCodec + ", PayloadType=" + AudioPayloadType +
                                ", SampleRate=" + AudioSampleRate + ", Channels=" + AudioChannels + ", Config=" + AudioConfig + " \r\n" +
                            "AudioProfileLevelId: " + AudioProfileLevelId + ", AudioconfigPresent: " + AudioconfigPresent + ", Audiocpresent: " + Audiocpresent + "  \r\n" +
                            "audio_codec_type_num: " + audio_codec_type_num + " \r\n";
            return strval;
        }

        public static SdpInfo Parse(string sdpText)
        {
            SdpInfo sdpObj = new SdpInfo();
            // "\r\n" is listed before "\n" so a CRLF ending is removed whole with no stray '\r';
            // RemoveEmptyEntries drops blank lines.
            string[] lines = sdpText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            //a=h264ProfileLevelID:000042
            //Packetization Mode (RFC3984).Must be between 0 and 2.
            //          0 = Single Nal mode. A single NAL unit per RFC3984 packet.
            //          1 = Non Interleaved mode.Multiple NAL unit packets per RFC3984.
            //          2 = Interleaved mode.Multiple NAL unit packets per RFC3984 are interleaved.

            // Control lines before the first m= line belong to the session, not to a media section.
            bool media = false;
            foreach (string line in lines)
            {
                // Checked apart from the chain below and never reset, so after the first m= line
                // every later control line counts as media-level.
                if (line.StartsWith("m="))
                    media = true;
                // From here on only the first matching branch runs for a line.
                if (line.StartsWith("server:"))
                {
                    sdpObj.Server = line.Substring("server:".Length);
                }
                else if (line.StartsWith("a=tool:"))
                {
                    sdpObj.Tool = line.Substring("a=tool:".Length);
                }
                else if (line.StartsWith("m=video"))
                {
                    var parts = line.Split(' ');
                    sdpObj.VideoChannels = int.Parse(parts[1]);
                    if (parts.Length >= 4)
                    {
                        sdpObj.VideoPayloadType = int.Parse(parts[3]);
                    }
                }
                // Video RTP map: a=rtpmap:99 H264/90000 --- H265 / 90000 AD1205Q1 / H.265
                else if (line.StartsWith("a=rtpmap:") && line.Contains("H264"))
                {
                    // Any rtpmap line that contains H264 or H265 lands in these two branches
                    // before the audio rtpmap branch; the payload number is not compared with
                    // VideoPayloadType.
                    sdpObj.VideoCodec = "H264";
                }
                else if (line.StartsWith("a=rtpmap:") && line.Contains("H265"))
                {
                    sdpObj.VideoCodec = "H265";
                }
                else if (line.StartsWith("a=fmtp:") && (line.Contains("profile-level-id") || line.Contains("profile-id")) && !line.Contains("config=") && !line.StartsWith($"a=fmtp:{sdpObj.AudioPayloadType} "))
                {
                    // e.g. a=fmtp:99 packetization-mode=1;profile-level-id=42e01f;sprop-parameter-sets=...
                    string attrVal = line.Substring(line.IndexOf(' ') + 1);
                    // Reaching this branch needs no "config=" and a payload number other than the
                    // audio one known so far; AudioPayloadType is still 0 until m=audio or an
                    // audio rtpmap line has been read.
                    var paramSplit = attrVal.Split(';');
                    foreach (string keyVal in paramSplit)
                    {
                        // The limit of 2 keeps '=' padding inside base64 values:
                        // "sprop-parameter-sets=Z0IAKeKQ,aM48gA==" gives key
                        // "sprop-parameter-sets" and value "Z0IAKeKQ,aM48gA==".
                        var kvParts = keyVal.Split(new[] { '=' }, 2);

                        if (kvParts.Length == 2)
                        {
                            string key = kvParts[0].Trim();
                            string val = kvParts[1].Trim();

                            switch (key)
                            {
                                case "profile-level-id":
                                    // When several video fmtp lines match, each key keeps the last
                                    // value read.
                                    sdpObj.ProfileLevelId = val;
                                    break;
                                case "profile-id":
                                    sdpObj.ProfileLevelId = val;
                                    break;
                                case "packetization-mode":
                                    // A non-numeric value makes int.Parse throw, which ends the
                                    // whole Parse call.
                                    sdpObj.PacketizationMode = int.Parse(val);
                                    break;
                                case "sprop-parameter-sets":
                                    sdpObj.SpropParameterSets = val;
                                    break;
                                case "sprop-pps":
                                    sdpObj.sproppps = val;
                                    break;
                                case "sprop-sps":
                                    sdpObj.spropsps = val;
                                    break;
                                case "sprop-vps":
                                    sdpObj.spropvps = val;
                                    break;
                            }
                        }
                    }
                }
                // Audio
                else if (line.StartsWith("m=audio"))
                {
                    var parts = line.Split(' ');
                    //m = audio 30014 RTP/AVP 96
                    sdpObj.AudioChannels = int.Parse(parts[1]);
                    if (parts.Length >= 4)
                    {
                        // This payload number is later compared against the start of fmtp lines to
                        // tell audio from video.
                        sdpObj.AudioPayloadType = int.Parse(parts[3]);
                    }
                }
                else if (line.StartsWith("a=rtpmap:"))
                {
                    // e.g. a=rtpmap:96 MP4A-LATM/48000/2 OR a=rtpmap:97 MPEG4-GENERIC/12000/1
                    var match = System.Text.RegularExpressions.Regex.Match(line, @"a=rtpmap:(\d+)\s+(PCMU|PCMA|MP4A-LATM|MPEG4-GENERIC)/(\d+)(?:/(\d+))?");
                    // PCMA = 8 kHz, 1 channel (a-law).
                    if (match.Success)
                    {
                        // Only PCMU, PCMA, MP4A-LATM and MPEG4-GENERIC match; other rtpmap lines
                        // leave the audio fields unchanged.
                        int payloadType = int.Parse(match.Groups[1].Value);
                        string codec = match.Groups[2].Value;
                        int sampleRate = int.Parse(match.Groups[3].Value);

                        sdpObj.AudioPayloadType = payloadType;
                        sdpObj.AudioCodec = codec;
                        sdpObj.AudioSampleRate = sampleRate;
                        // The trailing channel count, 1 when absent, replaces the value from m=audio,
                        // so "a=rtpmap:96 MP4A-LATM/48000/2" gives payload 96, rate 48000 and
                        // channels 2.
                        sdpObj.AudioChannels = match.Groups[4].Success ? int.Parse(match.Groups[4].Value) : 1;
                    }
                }
                else if (line.StartsWith("a=fmtp:") && (line.Contains("profile-level-id") || line.Contains("profile-id")) && (line.Contains("config=") || line.StartsWith($"a=fmtp:{sdpObj.AudioPayloadType} "))) // Sample Doorbell: a=fmtp:97 profile-level-id=1; mode=AAC-hbr; sizelength=13; indexlength=3; indexdeltalength=3
                {
                    // e.g. a=fmtp:96 streamtype=5;profile-level-id=1;mode=AAC-hbr;sizelength=13;indexlength=3;indexdeltalength=3;config=1110fff15080804
                    // e.g a=fmtp:97 profile-level-id=0xAC;config=0270
                    var fmtpParts = line.Split(' ');
                    // For "a=fmtp:97 profile-level-id=0xAC;config=0270", fmtpParts[0] is
                    // "a=fmtp:97", the text after ':' is "97" and codec_type_num becomes 97; a
                    // failed TryParse gives 0.
                    int.TryParse(fmtpParts[0].Split(':')[1], out int codec_type_num);
                    sdpObj.audio_codec_type_num = codec_type_num;
                    // Everything after the payload number is scanned, so parameters separated by
                    // "; " with spaces are all read.
                    var paramSplit = line.Substring(line.IndexOf(' ') + 1).Split(';');

                    foreach (string keyVal in paramSplit)
                    {
                        // Audio fmtp lines without profile-level-id or profile-id never reach this
                        // branch, so their parameters are not read.
                        var kvParts = keyVal.Split(new[] { '=' }, 2);

                        if (kvParts.Length == 2)
                        {
                            string key = kvParts[0].Trim();
                            string val = kvParts[1].Trim();

                            switch (key)
                            {
                                case "profile-level-id":
                                    // Values stay text as written, so "profile-level-id=0xAC"
                                    // stores "0xAC" and "config=0270" stores "0270"; a
                                    // "profile-id" key is not stored for audio.
                                    sdpObj.AudioProfileLevelId = val;
                                    break;
                                case "cpresent":
                                    sdpObj.Audiocpresent = val;
                                    break;
                                case "config":
                                    sdpObj.AudioConfig = val;
                                    break;

                            }
                        }
                    }
                }
                else if (line.StartsWith("a=framerate:"))
                {
                    var Parts = line.Split(':');
                    // "a=framerate:25" gives "25"; kept as text so "29.97" keeps its decimals,
                    // though only the part up to a further ':' is taken.
                    sdpObj.framerate = Parts[1].Trim();
                }
                else if (line.StartsWith("a=control:"))
                {
                    // Created on the first a=control line even at session level, so a session-only
                    // control leaves an empty list rather than null.
                    if (sdpObj.control == null) { sdpObj.control = new List<string>(); }

                    // Entries keep SDP order, so the index matches the order of the media
                    // sections. The whole value is kept, so an absolute URL stays whole.
                    if (media)
                        sdpObj.control.Add(line.Substring("a=control:".Length).Trim());
                    // a=control:trackID=0
                    // a = control: trackID = 3
                    // raspberry : a=control:trackID=1 a=control:trackID=2
                }
            }

            return sdpObj;
        }

        /// <summary>
        /// Filled only by Setup_Parse_Video_Interleaved; Parse leaves both at 0.
        /// </summary>
        public int Video_rtpchannel_adder { get; set; }
        public int Video_rtcpchannel_adder { get; set; }

        public static SdpInfo Setup_Parse_Video_Interleaved(string sdpText)
        {
            // The sdpText argument here is RTSP response text, searched for a Transport header,
            // not an SDP body.
            SdpInfo setupObj = new SdpInfo();
            string[] lines = sdpText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                if (line.StartsWith("Transport:"))
                {
                    // For "Transport: RTP/AVP/TCP;unicast;interleaved=0-1" this yields the items
                    // "Transport: RTP/AVP/TCP", "unicast" and "interleaved=0-1".
                    var ParameterData = line.Split(';');

                    foreach (string item in ParameterData)
                    {
                        // Case-insensitive substring test, so any item containing "inter" is read
                        // as the channel pair.
                        if (item.ToLower().Contains("inter"))
                        {
                            // Expects "name=a-b": "interleaved=0-1" gives RTP channel 0 and RTCP
                            // channel 1; a value without '-' makes channels[1] throw.
                            string[] channels = item.Split('=')[1].Split('-');
                            setupObj.Video_rtpchannel_adder = int.Parse(channels[0]);
                            setupObj.Video_rtcpchannel_adder = int.Parse(channels[1]);
                        }
                    }
                }
            }
            // Only the two video channel fields are set; with no Transport line (matched
            // case-sensitively) both stay 0.
            return setupObj;
        }

        /// <summary>
        /// Filled only by Setup_Parse_Audio_Interleaved.
        /// </summary>
        public int Audio_rtpchannel_adder { get; set; }
        public int Audio_rtcpchannel_adder { get; set; }

        public static SdpInfo Setup_Parse_Audio_Interleaved(string sdpText)
        {
            SdpInfo setupObj = new SdpInfo();
            string[] lines = sdpText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                if (line.StartsWith("Transport:"))
                {
                    var ParameterData = line.Split(';');

                    foreach (string item in ParameterData)
                    {
                        if (item.ToLower().Contains("inter"))
                        {
                            // Same "a-b" rule as the video parser: "interleaved=2-3" gives RTP 2
                            // and RTCP 3.
                            string[] channels = item.Split('=')[1].Split('-');
                            setupObj.Audio_rtpchannel_adder = int.Parse(channels[0]);
                            setupObj.Audio_rtcpchannel_adder = int.Parse(channels[1]);
                        }
                        else if (item.ToLower().Contains("ssrc"))
                        {
                            // Kept as the text after '=', trimmed, with no number conversion:
                            // "ssrc=1A2B3C4D" stores "1A2B3C4D"; an item that also contains
                            // "inter" is taken by the branch above instead.
                            setupObj.Audiossrc = item.Split('=')[1].Trim();
                        }
                    }
                }
            }

            // Holds only the audio channel fields and Audiossrc; the caller combines them with the
            // Parse result as needed.
            return setupObj;
        }


    }
}
