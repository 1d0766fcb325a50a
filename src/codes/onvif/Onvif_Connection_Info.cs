using AForge.Vision.Motion;
using cctv7.codes.OPENGL;
using cctv7.codes.RTSP;
using NAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Encoding = System.Text.Encoding;
using GL = cctv7.codes.OPENGL.GL;



namespace cctv7.codes.onvif
{
    /// <summary>
    /// One instance per camera entry. Nearly all state is public fields that other code reads and
    /// writes directly, so the field defaults below are the starting configuration.
    /// </summary>
    public class Onvif_Connection_Info
    {
        
        /// <summary>
        /// Position of this instance in forminstance.onvif_conn_instance when it is built by
        /// onvif_address_ausave_combobox, which passes the list count just before adding. The same
        /// value is given to the Rtsp_Add_Connect created in the constructor.
        /// </summary>
        public int custom_state_index;

        // Motion 
        public string location_Name = "";
        /// <summary>
        /// Motion-detection tuning values; only those used below have their use traced in this
        /// class.
        /// </summary>
        public int sensed_ratio = 3;
        /// <summary>
        /// Sent as the shader uniform threshold_min by ComputeNow. A sampled pixel counts as
        /// changed only when its smallest per-channel difference, in normalized 0..1 units, is
        /// above this. With 8-bit textures one level is about 0.0039, so 0.003 counts any pixel
        /// whose three channels each moved at least one level.
        /// </summary>
        public float different_wish_min = 0.003f;
        /// <summary>
        /// Sent as threshold_max by ComputeNow, although the compiled shader source declares that
        /// uniform without reading it.
        /// </summary>
        public float different_wish_max = 1f;
        public int different_wish_min_int = 70;
        public int different_wish_max_int = 170000;
        public float _different_f = 10;
        /// <summary>
        /// Field initializers run before the constructor body, so these 30x30 values become the
        /// minimum blob size of both blob-counting detectors built there.
        /// </summary>
        public int blobminw = 30;
        public int blobminh = 30;
        public int _detector_type = 7;
        public int sensor_interval = 1000;
        public int fps = 1;
        public int stream_ps = 1;
        public readonly TimeSpan _frameInterval = TimeSpan.FromMilliseconds(70);

        ////

        public Form1 forminstance;
        /// <summary>
        /// Created in the constructor with the same form and index. prepare_onvif sets its
        /// rtsp_full_address and starts it once stream URIs are known.
        /// </summary>
        public RTSP.Rtsp_Add_Connect rtsp_instance;
        /// <summary>
        /// Filled by ExtractXAddrs. The key is the lowercased local name of each XAddr's parent
        /// element (for example "media" or "ptz") and the value is the lowercased endpoint URL.
        /// Entries are overwritten, never cleared, so services from an earlier response remain.
        /// </summary>
        public Dictionary<string, string> onvif_services = new Dictionary<string, string>();
        /// <summary>
        /// Rebuilt by onvif_get_profile_parsing on each GetProfiles reply. ptz_stop and ptz_tilt
        /// take the token of element 0, so they need at least one parsed profile.
        /// </summary>
        public List<ProfileSpec> onvif_list_profiles = new List<ProfileSpec>();

        /// <summary>
        /// Holds one entry per profile, in the same order as onvif_list_profiles, each being the
        /// stream URI with "user:pass@" inserted. prepare_onvif connects to entry 0.
        /// </summary>
        public List<string> rtsp_full_address_list;


        /// <summary>
        /// The address given to prepare_onvif or read from the config file. Saving joins these with
        /// commas and loading splits on commas, so an address containing a comma would come back as
        /// several entries.
        /// </summary>
        public string full_address;
        /// <summary>
        /// Path part of the media service URL, starting at "/onvif/". geturi posts to it. It stays
        /// at its previous value, "" at first, when the URL has no "/onvif/".
        /// </summary>
        public string mediapath = "";
        public string host;
        public int port;
        public string username;
        public string password;
        public string profileToken;

        /// <summary>
        /// When true, SendOnvifRequest logs each request, with every occurrence of the password
        /// replaced by "****", and logs the full raw response.
        /// </summary>
        public bool onvif_msg_log_checkBox1_buffer = true;
        public bool stream_luanched = false;
        public bool beep = false;

        public bool sensing_request_bool = false;


        public coreafactoryDetector AmotionDetector { get; set; }
        /// <summary>
        /// Six AForge detectors in a fixed order. Entries 0 to 2 use background modeling and 3 to 5
        /// use two-frame difference, each group with area highlighting, border highlighting and
        /// blob counting in that order. Reordering the list changes what any index refers to.
        /// </summary>
        public List<MotionDetector> AforgemotionDetector { get; set; }
        public bool _sensing_boost_bool = false;
        public int _sensing_boost_cnt = 0;

        public int sensed_position = 0;

        /// <summary>
        /// Red-dot count read back from the shader's counter buffer by ComputeNow. It is reset to 0
        /// before each dispatch, so a failed run leaves 0.
        /// </summary>
        public uint different = 0;
        /// <summary>
        /// Second counter word. The compiled shader never writes it, so after ComputeNow zeroes the
        /// buffer it reads back 0.
        /// </summary>
        public uint maxDiff = 0;
        /// <summary>
        /// Third counter word. The compiled shader stores the overlay image width there, so after a
        /// run this holds the width in pixels, not a frame count.
        /// </summary>
        public uint frameIndex = 0;

        public bool _need_sample_bmp = false;
        public Bitmap _sample_bmp = null;

        public bool _new_frame = false;

        /// <summary>
        /// Set to true by ComputeNow after a successful counter readback.
        /// </summary>
        public bool compute_copy_do_bool = false;// Created 하고 while 밖에서 반복되는 거
        /// <summary>
        /// Current frame texture, bound as sampler texA on unit 0. Its size sets the compute
        /// dispatch dimensions.
        /// </summary>
        public uint textureId = 0;
        public Point textureId_size = new Point();

        /// <summary>
        /// Previous frame texture, bound as sampler texB on unit 1 for the per-pixel comparison.
        /// </summary>
        public uint textureId_past = 0;
        public Point textureId_past_size = new Point();

        /// <summary>
        /// Overlay texture that the shader writes through image unit 2 in RGBA8. Changed pixels get
        /// half-transparent red and all others are fully transparent.
        /// </summary>
        public uint textureId_diff_overray = 0;
        public Point textureId_diff_overray_size = new Point();

        public uint textureId_sound_overray = 0;
        public Point textureId_sound_overray_size = new Point();

        public bool current_selected = false;
        public int overay_loca_loca = 0;

        public byte[] _sharedBuffer;
        public byte[] _shareddata_sound_overay;

        public volatile bool _is_shared_Buffer_Writing = false;
        public volatile bool _is_compute_bool = false;

        /// <summary>
        /// GL handles. A program value of 0 means none has been built, and ComputeNow uses that
        /// test to call init_shader_diff.
        /// </summary>
        public uint shader = 0;
        public uint program = 0;

        /// <summary>
        /// Only one timer exists at a time. onvif_on_progress stops and disposes the old one before
        /// creating the next.
        /// </summary>
        public System.Windows.Forms.Timer progressTimer;
        /// <summary>
        /// Cycles 0, 1, 2, 3, 0 on each progress tick.
        /// </summary>
        public int dotCount = 0;

        public bool diff_now_bool = false;
        public DateTime _lastFrameTimes = default(DateTime);

        public int saving_cnt = 0;
        public int lost_cnt = 0;
        

        public int selected_profiles_index = 0;

        
        /// <summary>
        /// Set to true after the digest GetProfiles request succeeds, and to false after the
        /// plain-text fallback succeeds. geturi, ptz_stop and ptz_tilt choose the digest envelope
        /// when it is true.
        /// </summary>
        public bool _onvifdigest = false;
        /// <summary>
        /// Re-entry guard for ComputeNow. It is set before the GL work and cleared in finally, so a
        /// second call during a run returns false.
        /// </summary>
        public bool compute_on_bool = false;

        public Draw_Text draw_text;

        /// <summary>
        /// Cap on Summary's length, set by init_AudioSummaryBuffer. While it is 0, Append enqueues
        /// and then immediately dequeues, so Summary stays empty.
        /// </summary>
        public int maxSummaryCount;
        public byte[] _pcmData;
        /// <summary>
        /// One (min, max) sample pair per block of _sound_overay_size.X samples, oldest first. It
        /// is trimmed from the front to maxSummaryCount.
        /// </summary>
        public Queue<(short min, short max)> Summary { get; set; } = new Queue<(short, short)>();

        /// <summary>
        /// PTZ service path from "/onvif/" onward. It is set by onvif_get_capability when a service
        /// key contains "ptz" and is posted to by ptz_stop and ptz_tilt.
        /// </summary>
        public string ptz_path = "";

        /// <summary>
        /// Status text drawn at the top of every DrawWaveformSummary bitmap.
        /// </summary>
        public string _datatext = "system preparing";
        public Font _datatext_font = new Font("Arial", 17, FontStyle.Bold);
        public Font _datatext_font_fps = new Font("Arial", 27, FontStyle.Bold);
        /// <summary>
        /// Switched between yellow and red on each DrawWaveformSummary call, so the text blinks
        /// across redraws.
        /// </summary>
        private System.Drawing.Color _color = System.Drawing.Color.White;

        /// <summary>
        /// Size of the sound overlay bitmap. Its X also sets how many samples Append folds into one
        /// summary entry.
        /// </summary>
        public Point _sound_overay_size = new Point(640, 480);

        /// <summary>
        /// Builds the RTSP helper, the text drawer and all motion detectors up front, so later code
        /// can index AforgemotionDetector without null checks. No network work happens here.
        /// </summary>
        public Onvif_Connection_Info(Form1 form1, int custom_state_index)
        {
            this.forminstance = form1;
            this.custom_state_index = custom_state_index;
            rtsp_instance = new Rtsp_Add_Connect(form1, custom_state_index);
            rtsp_full_address_list = new List<string>();
            draw_text = new Draw_Text(form1);

            // The order of these six Adds is the index contract described at AforgemotionDetector.
            var detectors = new List<AForge.Vision.Motion.MotionDetector>();
            detectors.Add(new AForge.Vision.Motion.MotionDetector(new AForge.Vision.Motion.SimpleBackgroundModelingDetector(), new AForge.Vision.Motion.MotionAreaHighlighting()));
            detectors.Add(new AForge.Vision.Motion.MotionDetector(new AForge.Vision.Motion.SimpleBackgroundModelingDetector(), new AForge.Vision.Motion.MotionBorderHighlighting()));
            detectors.Add(new AForge.Vision.Motion.MotionDetector(new AForge.Vision.Motion.SimpleBackgroundModelingDetector(), new AForge.Vision.Motion.BlobCountingObjectsProcessing(blobminw, blobminh)));
            detectors.Add(new AForge.Vision.Motion.MotionDetector(new AForge.Vision.Motion.TwoFramesDifferenceDetector(), new AForge.Vision.Motion.MotionAreaHighlighting()));
            detectors.Add(new AForge.Vision.Motion.MotionDetector(new AForge.Vision.Motion.TwoFramesDifferenceDetector(), new AForge.Vision.Motion.MotionBorderHighlighting()));
            detectors.Add(new AForge.Vision.Motion.MotionDetector(new AForge.Vision.Motion.TwoFramesDifferenceDetector(), new AForge.Vision.Motion.BlobCountingObjectsProcessing(blobminw, blobminh)));

            AmotionDetector = new coreafactoryDetector();

            AforgemotionDetector = detectors.ToList();

        }

        /// <summary>
        /// Starts a 500 ms WinForms timer. Because it is a Forms timer, ticks run on the UI thread
        /// that created it.
        /// </summary>
        public void onvif_on_progress()
        {
            // The timer of an earlier call that failed is stopped first.
            StopProgressAnimation();
            progressTimer = new System.Windows.Forms.Timer();
            progressTimer.Interval = 500;
            progressTimer.Tick += ProgressTimer_Tick;
            progressTimer.Start();
        }
        /// <summary>
        /// Success end of the progress animation. It runs ptz_button_enable, which plays a beep,
        /// and then stops the timer.
        /// </summary>
        public void onvif_end_progress()
        {
            ptz_button_enable();
            StopProgressAnimation();
        }
        /// <summary>
        /// Failure or return end of the progress animation. It calls ptz_button_disable, whose body
        /// is empty, and then stops the timer.
        /// </summary>
        public void onvif_return_progress()
        {
            ptz_button_disable();
            StopProgressAnimation();
        }

        /// <summary>
        /// Advances dotCount and wraps it after 3, so the star string built from it has 0 to 3
        /// characters.
        /// </summary>
        public void ProgressTimer_Tick(object sender, EventArgs e)
        {
            dotCount++;
            if (dotCount > 3) dotCount = 0;

            string dots = new string('★', dotCount);

        }

        /// <summary>
        /// The null check lets this run any number of times. Setting the field to null lets the
        /// next onvif_on_progress start fresh.
        /// </summary>
        public void StopProgressAnimation()
        {
            if (progressTimer != null)
            {
                progressTimer.Stop();
                progressTimer.Dispose();
                progressTimer = null;
            }
        }

        /// <summary>
        /// Runs the whole setup for one address: split credentials and endpoint, get capabilities,
        /// read the media path, get profiles (digest first, then plain text), get a stream URI per
        /// profile and start RTSP on the first. It returns true only when every profile produced a
        /// URI. Any exception, including a malformed address, is caught and turns into false.
        /// </summary>
        public async Task<bool> prepare_onvif(string fulladdr) // 한주소씩 ===========================  
        {
            onvif_on_progress();
            try
            {

                this.full_address = fulladdr;

                string token = fulladdr.Substring(fulladdr.IndexOf("//") + 2, fulladdr.IndexOf("@") - fulladdr.IndexOf("//") - 2);

                this.username = token.Split(":")[0].Trim();
                this.password = token.Split(":")[1].Trim();

                int _port;
                // Reads the port between the ":" after "@" and the next "/". For "h:8080/x" that
                // is 8080. An address without a port throws here and the method returns false. A
                // non-numeric port leaves success false and port 0, and the method later returns
                // false before any stream URI is requested.
                bool success = int.TryParse(fulladdr.Split("@")[1].Split(":")[1].Split("/")[0].ToString(), out _port);

                this.host = fulladdr.Split("@")[1].Split(":")[0].ToString();
                this.port = _port;

                // The password is masked in this log line. SendOnvifRequest masks it separately in
                // its own logging.
                forminstance.errorlog($" host : {host}  port : {port} username : {username} password : **** ");


                // onvif_get_capability returns true only when a PTZ service was found, so only
                // PTZ-capable cameras trigger a save of the address list here.
                if (await onvif_get_capability())
                {
                    onvif_address_ausave_combobox("save");
                }

                forminstance.errorlog("Service path received...  ");


                // Without a "media" service from GetCapabilities no profiles are requested and the
                // method returns false.
                if (onvif_services.ContainsKey("media"))
                {
                    int idx = onvif_services["media"].IndexOf("/onvif/", StringComparison.OrdinalIgnoreCase);
                    if (idx >= 0)
                    {
                        mediapath = onvif_services["media"].Substring(idx);

                    }

                    forminstance.errorlog(" media path found out... [" + mediapath + "]");
                    

                    // The digest attempt comes first. get_profile_digest reports true on any HTTP
                    // 200 OK reply, even if profile parsing inside it failed. When the reply is
                    // not 200 OK, the plain-text request runs, and _onvifdigest is cleared only if
                    // that request both succeeds and parses.
                    bool getprofile = await get_profile_digest(mediapath);

                    if (getprofile)
                    {
                        forminstance.errorlog(" get profile successed... ");
                        _onvifdigest = true;
                    }
                    else
                    {
                        forminstance.errorlog(" get profile failed... ");
                        forminstance.errorlog("\r\n\r\n press digest button. ");
                        var onvifsave = await SaveDefaultProfileToken(mediapath);
                        if (onvifsave)
                        {
                            _onvifdigest = false;
                        }
                    }                    

                    // success refers to the port parse above, not to the profile requests.
                    if (success)
                    {
                        
                        // Profiles are walked in parsed order. The first stream request without
                        // "200" and "OK" returns false, and URIs already added stay in
                        // rtsp_full_address_list until the next call clears it.
                        rtsp_full_address_list.Clear();
                        foreach (var profile in onvif_list_profiles)
                        {

                            string progiles_xmlstring = await geturi(profile.Token);
                            int prof_index = onvif_list_profiles.IndexOf(profile);

                            #region geturi

                            // A substring test on the whole lowercased reply, status line
                            // included. It matches "200" and "ok" anywhere in the text, not only
                            // in the status line.
                            if (progiles_xmlstring.ToLower().Contains("200") && progiles_xmlstring.ToLower().Contains("ok"))
                            {
                                
                                // GetValueBySplit returns null when "<tt:Uri>" is missing. The
                                // Replace below then throws, and the outer catch turns that into
                                // false.
                                string uri = GetValueBySplit(progiles_xmlstring, "<tt:Uri>", "</tt:Uri>");
                                onvif_list_profiles[prof_index].rtsp_uri_path = uri;

                                forminstance.errorlog($"[{profile.Token}] V:{profile.VideoEncoding}({profile.Width}x{profile.Height}), A:{profile.AudioEncoding}, uri:{uri}");
                                
                                string full_uri = uri.Replace("rtsp://", $"rtsp://{username}:{password}@");

                                rtsp_full_address_list.Add(full_uri);

                            }
                            else
                            {
                                forminstance.errorlog("false");
                                return false;
                            }

                            #endregion
                        }
                        // Only profile 0 is launched. With zero parsed profiles this indexing
                        // throws and the method returns false. An empty first URI skips the launch
                        // but still returns true.
                        if (onvif_list_profiles[0].rtsp_uri_path != "")
                        {
                            
                            // The progress animation ends before the RTSP connection starts, so
                            // its beep plays whether or not the stream later connects.
                            onvif_end_progress();
                            rtsp_instance.rtsp_full_address = rtsp_full_address_list[0];
                            rtsp_instance.Rtsp_Connect_Process_All();

                            forminstance.errorlog(" rtsp auto luanched ... ");
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {
                return false;
            }
        }


        public async Task<bool> onvif_get_capability()
        {
            try
            {

                // This first envelope has no security header and is replaced below before anything
                // is sent.
                string ONVIF_GETCAPABILITIES_XML =
@"<?xml version=""1.0"" encoding=""utf-8""?>\r\n
                        <Envelope xmlns=""http://www.w3.org/2003/05/soap-envelope"">\r\n
                        <Body>\r\n
                            <GetCapabilities xmlns=""http://www.onvif.org/ver10/device/wsdl"">\r\n
                            <Category>All</Category>\r\n
                            </GetCapabilities>\r\n
                        </Body>\r\n
                        </Envelope>";

                // Each call makes a fresh nonce and timestamp, so the digest is valid only for
                // this one envelope.
                var (passworddigest, nonce, created) = CreateDigest(password);
              
                ONVIF_GETCAPABILITIES_XML =
                    $@"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""
            xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd""
            xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
  <s:Header>
    <wsse:Security>
      <wsse:UsernameToken>
        <wsse:Username>{username}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest"">{passworddigest}</wsse:Password>
        <wsse:Nonce>{nonce}</wsse:Nonce>
        <wsu:Created>{created}</wsu:Created>
      </wsse:UsernameToken>
    </wsse:Security>
  </s:Header>
  <s:Body>
    <GetCapabilities xmlns=""http://www.onvif.org/ver10/device/wsdl"">
    <Category>All</Category>
    </GetCapabilities>
  </s:Body>
</s:Envelope>";

                // GetCapabilities always goes to the fixed device path, since the service paths
                // are not known yet.
                string output = await SendOnvifRequest("/onvif/device_service", ONVIF_GETCAPABILITIES_XML);

                // Only the side effect is used: onvif_services is filled in. The returned summary
                // text is ignored.
                ExtractXAddrs(output);

                // The dictionary is copied into a 2-column array so that a service's key can be
                // found again by position. If several keys contain "ptz", the last one in
                // enumeration order wins.
                string[,] categories = new string[onvif_services.Count, 2];
                int index = 0;
                int ptz_index = -1;

                foreach (var item in onvif_services)
                {
                    categories[index, 0] = item.Key; categories[index, 1] = item.Value;
                    if (categories[index, 0].ToString().ToLower().Contains("ptz"))
                    {
                        ptz_index = index;
                    }
                    forminstance.errorlog(categories[index, 0] + " : " + categories[index, 1]);
                    index++;
                }

                // True is returned only on this branch. A camera whose services parsed but include
                // no PTZ yields false, which prepare_onvif uses only to decide whether to save the
                // address list.
                if (ptz_index != -1)
                {
                    ptz_button_enable();
                    string ptz_target = categories[ptz_index, 0];

                    int idx = onvif_services[ptz_target].IndexOf("/onvif/", StringComparison.OrdinalIgnoreCase);
                    if (idx >= 0)
                    {
                        this.ptz_path = onvif_services[ptz_target].Substring(idx);
                    }

                    forminstance.errorlog($" {ptz_target} path found out... [{ptz_path}]");


                    return true;

                }
            }
            catch (Exception e)
            {
                forminstance.errorlog(e.ToString());
                return false;
            }

            return false;

        }

        /// <summary>
        /// Parses a GetCapabilities reply into onvif_services and returns one log line per XAddr.
        /// Parsing starts at "&lt;?xml" to skip the HTTP status line and headers. A reply without
        /// that declaration goes to LoadXml with its headers still attached, throws, and is logged
        /// together with the raw text. The map then keeps whatever it held before.
        /// </summary>
        public string ExtractXAddrs(string xmlResponse)
        {
            var sb = new StringBuilder();

            try
            {

                int xmlStartIndex = xmlResponse.IndexOf("<?xml", StringComparison.OrdinalIgnoreCase);
                if (xmlStartIndex >= 0)
                {
                    forminstance.errorlog($" index of xml start : {xmlStartIndex}  ");
                    xmlResponse = xmlResponse.Substring(xmlStartIndex);
                }

                var xDoc = new System.Xml.XmlDocument();
                xDoc.LoadXml(xmlResponse);

                var ns = new XmlNamespaceManager(xDoc.NameTable);
                ns.AddNamespace("tt", "http://www.onvif.org/ver10/schema");
                ns.AddNamespace("tds", "http://www.onvif.org/ver10/device/wsdl");
    
                // Selects every tt:XAddr element anywhere in the document, whatever service wraps
                // it.
                var nodes = xDoc.SelectNodes("//tt:XAddr", ns);

                foreach (XmlNode node in nodes)
                {
                    string addr = node.InnerText.ToLower();
                    // The parent element names the service, so for <tt:Media><tt:XAddr> the key is
                    // "media". prepare_onvif and onvif_create_portfolio rely on that exact
                    // lowercase key.
                    string service = node.ParentNode.LocalName.ToLower();

                    
                    sb.AppendLine($"{addr}  리즌 : {service}");

                    // Assignment through the indexer means a repeated service name keeps the last
                    // address seen.
                    onvif_services[service] = addr;
                }


            }
            catch (Exception s)
            {
                forminstance.errorlog(s.ToString());
                forminstance.errorlog(xmlResponse);
            }

            return sb.ToString();
        }


        /// <summary>
        /// Plain-text GetProfiles, used as the fallback after the digest attempt. Unlike
        /// get_profile_digest, it returns true only when the reply is 200 OK and the profiles also
        /// parse.
        /// </summary>
        public async Task<bool> SaveDefaultProfileToken(string getprofilepathmedia)
        {
            string GET_PROFILES_XML_DEFAULT =
$@"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""
            xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"">
  <s:Header>
    <wsse:Security>
      <wsse:UsernameToken>
        <wsse:Username>{username}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText"">{password}</wsse:Password>
      </wsse:UsernameToken>
    </wsse:Security>
  </s:Header>
  <s:Body>
    <GetProfiles xmlns=""http://www.onvif.org/ver10/media/wsdl""/>
  </s:Body>
</s:Envelope>
";

            string outputtxt = await SendOnvifRequest(getprofilepathmedia, GET_PROFILES_XML_DEFAULT);
            forminstance.errorlog(" \r\n\r\n xdocument parsing start.... \r\n\r\n");
            if (outputtxt.ToLower().Contains("200") && outputtxt.ToLower().Contains("ok"))
            {
                bool onvifsave = onvif_get_profile_parsing(outputtxt);
                if (onvifsave)
                {
                    forminstance.errorlog("profile parsing success...");
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        
        

        /// <summary>
        /// GetProfiles with a PasswordDigest token. It returns true for any 200 OK reply. Parse
        /// failure is only shown by the missing success log line, and onvif_list_profiles is then
        /// left cleared or partly filled.
        /// </summary>
        public async Task<bool> get_profile_digest(string getprofilepathmedia)
        {
            var (passworddigest, nonce, created) = CreateDigest(password);

            string GET_PROFILES_XML_DEFAULT =
$@"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""
            xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd""
            xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
  <s:Header>
    <wsse:Security>
      <wsse:UsernameToken>
        <wsse:Username>{username}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest"">{passworddigest}</wsse:Password>
        <wsse:Nonce>{nonce}</wsse:Nonce>
        <wsu:Created>{created}</wsu:Created>
      </wsse:UsernameToken>
    </wsse:Security>
  </s:Header>
  <s:Body>
    <GetProfiles xmlns=""http://www.onvif.org/ver10/media/wsdl""/>
  </s:Body>
</s:Envelope>";


            string outputtxt = await SendOnvifRequest(getprofilepathmedia, GET_PROFILES_XML_DEFAULT);

            if (outputtxt.ToLower().Contains("200") && outputtxt.ToLower().Contains("ok"))
            {
                bool onvifsave = onvif_get_profile_parsing(outputtxt);
                if (onvifsave)
                {
                    forminstance.errorlog(" profile parsing success ... ");
                }
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Splits the raw reply on the literal "&lt;trt:Profiles" and reads fields by text search,
        /// not by XML parsing, so it depends on the camera using the trt and tt prefixes. A reply
        /// with other prefixes yields zero profiles and still returns true. Element 0 of the split
        /// is the text before the first profile and is skipped.
        /// </summary>
        public bool onvif_get_profile_parsing(string xmlResponse)
        {
            try
            {

                if (onvif_list_profiles == null)
                {
                    onvif_list_profiles = new List<ProfileSpec>();
                }
                // The list is cleared before parsing, so a failure part-way through leaves only
                // the profiles parsed so far.
                onvif_list_profiles.Clear();

                string[] profiles = xmlResponse.Split(new string[] { "<trt:Profiles" }, StringSplitOptions.None);


                for (int i = 1; i < profiles.Length; i++)
                {
                    var part = profiles[i];
                    ProfileSpec p = new ProfileSpec();

                    // The first token=" after the split point is the Profiles element's own
                    // attribute, because the chunk starts inside that tag.
                    p.Token = GetValueBySplit(part, "token=\"", "\"");
                    p.Name = GetValueBySplit(part, "<tt:Name>", "</tt:Name>");

                    // 비디오 설정
                    string video = GetValueBySplit(part, "<tt:VideoEncoderConfiguration", "</tt:VideoEncoderConfiguration>");
                    // The search starts at the opening tag name, so the chunk includes its
                    // attributes. Encoding, Width and Height are then taken as the first matches
                    // inside it and stay as strings.
                    if (video != null)
                    {
                        p.VideoEncoding = GetValueBySplit(video, "<tt:Encoding>", "</tt:Encoding>");
                        p.Width = GetValueBySplit(video, "<tt:Width>", "</tt:Width>");
                        p.Height = GetValueBySplit(video, "<tt:Height>", "</tt:Height>");
                    }

                    // 오디오 설정
                    string audio = GetValueBySplit(part, "<tt:AudioEncoderConfiguration", "</tt:AudioEncoderConfiguration>");
                    if (audio != null)
                    {
                        p.AudioEncoding = GetValueBySplit(audio, "<tt:Encoding>", "</tt:Encoding>");
                    }

                    onvif_list_profiles.Add(p);
                }
            }
            catch (Exception e)
            {
                forminstance.errorlog(" profile parsing error : " + e.ToString());
                return false;
            }

            return true;
        }
        /// <summary>
        /// Requests the stream URI for one profile token at mediapath and returns the raw HTTP
        /// reply. It sends a plain-text password unless _onvifdigest is set, in which case the
        /// envelope is rebuilt with a fresh digest.
        /// </summary>
        public async Task<string> geturi(string profile)
        {
            #region ramdom
            string GETSTREAMURI_xml =
$@"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""
            xmlns:trt=""http://www.onvif.org/ver10/media/wsdl""
            xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"">
  <s:Header>
    <wsse:Security>
      <wsse:UsernameToken>
        <wsse:Username>{username}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText"">{password}</wsse:Password>
      </wsse:UsernameToken>
    </wsse:Security>
  </s:Header>
  <s:Body>
    <trt:GetStreamUri>
      <trt:StreamSetup>
        <trt:Stream xmlns:tt=""http://www.onvif.org/ver10/schema"">RTP-Unicast</trt:Stream>
        <trt:Transport xmlns:tt=""http://www.onvif.org/ver10/schema"">
          <tt:Protocol>RTSP</tt:Protocol>
        </trt:Transport>
      </trt:StreamSetup>
      <!-- 프로필 토큰 지정 -->
      <trt:ProfileToken>{profile}</trt:ProfileToken>
    </trt:GetStreamUri>
  </s:Body>
</s:Envelope>
";
            #endregion
            if (_onvifdigest)
            {
                var (passworddigest, nonce, created) = CreateDigest(password);

                #region complete
                GETSTREAMURI_xml =
    $@"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""
            xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd""
            xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
  <s:Header>
    <wsse:Security>
      <wsse:UsernameToken>
        <wsse:Username>{username}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest"">{passworddigest}</wsse:Password>
        <wsse:Nonce>{nonce}</wsse:Nonce>
        <wsu:Created>{created}</wsu:Created>
      </wsse:UsernameToken>
    </wsse:Security>
  </s:Header>
  <s:Body>
    <trt:GetStreamUri>
      <trt:StreamSetup>
        <trt:Stream xmlns:tt=""http://www.onvif.org/ver10/schema"">RTP-Unicast</trt:Stream>
        <trt:Transport xmlns:tt=""http://www.onvif.org/ver10/schema"">
          <tt:Protocol>RTSP</tt:Protocol>
        </trt:Transport>
      </trt:StreamSetup>
      <!-- 프로필 토큰 지정 -->
      <trt:ProfileToken>{profile}</trt:ProfileToken>
    </trt:GetStreamUri>
  </s:Body>
</s:Envelope>";
                #endregion
            }

            var output = await SendOnvifRequest(mediapath, GETSTREAMURI_xml);
            return output;
        }

        /// <summary>
        /// Returns the text between the first startDelim and the next endDelim. For example
        /// ("a&lt;x&gt;5&lt;/x&gt;", "&lt;x&gt;", "&lt;/x&gt;") gives "5". If endDelim never
        /// follows, it returns the rest of the string. It returns null when startDelim is absent or
        /// target is null, since the exception is caught.
        /// </summary>
        public string GetValueBySplit(string target, string startDelim, string endDelim)
        {
            try
            {
                var p1 = target.Split(new[] { startDelim }, StringSplitOptions.None);
                if (p1.Length < 2) return null;
                var p2 = p1[1].Split(new[] { endDelim }, StringSplitOptions.None);
                return p2[0];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sends a PTZ continuous move to the fixed path "/onvif/service" using the profileToken
        /// field, not the parsed profile list. The reply is discarded.
        /// </summary>
        public async Task ContinuousMove(float panSpeed, float tiltSpeed, float zoomSpeed)
        {
            #region RAMDOM
            string soap = $@"<?xml version=""1.0"" encoding=""utf-8""?>
<Envelope xmlns=""http://www.w3.org/2003/05/soap-envelope""
          xmlns:wsse=""http://docs.oasis-open.org/wss/..."" 
          xmlns:ptz=""http://www.onvif.org/ver20/ptz/wsdl"">
  <Header>
    <wsse:Security>
      <wsse:UsernameToken>
        <wsse:Username>{username}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/...#PasswordText"">{password}</wsse:Password>
      </wsse:UsernameToken>
    </wsse:Security>
  </Header>
  <Body>
    <ptz:ContinuousMove>
      <ptz:ProfileToken>{profileToken}</ptz:ProfileToken>
      <ptz:Velocity>
        <tt:PanTilt x=""{panSpeed}"" y=""{tiltSpeed}"" xmlns:tt=""http://www.onvif.org/ver10/schema""/>
        <tt:Zoom x=""{zoomSpeed}"" xmlns:tt=""http://www.onvif.org/ver10/schema""/>
      </ptz:Velocity>
    </ptz:ContinuousMove>
  </Body>
</Envelope>";
            #endregion
            string output = await SendOnvifRequest("/onvif/service", soap);
        }

        /// <summary>
        /// Opens a new TCP connection for each request and sends a hand-built HTTP/1.0 POST.
        /// HTTP/1.0 lets the camera close the connection after replying, and the read loop ends
        /// only on that close or on an error. Failures are not thrown: they come back as a string
        /// starting "error : ", which callers then test for "200" and "ok".
        /// </summary>
        public async Task<string> SendOnvifRequest(string path, string soapMessage)
        {
            try
            {

                using (var client = new TcpClient())
                {
                    await client.ConnectAsync(this.host, this.port);

                    using (var stream = client.GetStream())
                    {
                        // Content-Length counts UTF-8 bytes, not characters, so non-ASCII text in
                        // the envelope is still sized correctly.
                        string req =
                           $"POST {path} HTTP/1.0\r\n" +  
                            $"Host: {this.host}:{this.port}\r\n" +
                            "Content-Type: application/soap+xml; charset=utf-8\r\n" +
                            $"Content-Length: {Encoding.UTF8.GetByteCount(soapMessage)}\r\n" +
                            "\r\n" +
                            soapMessage;

                        if (onvif_msg_log_checkBox1_buffer)
                        {
                            forminstance.errorlog(" sent msg : " + (string.IsNullOrEmpty(password) ? req : req.Replace(password, "****")));
                        }


                        byte[] reqData = Encoding.UTF8.GetBytes(req);
                        await stream.WriteAsync(reqData, 0, reqData.Length);

                        byte[] buffer = new byte[8192];
                        var sb = new StringBuilder();
                        int bytesRead;
                        // The reply is read in 8192-byte chunks until ReadAsync returns 0, which
                        // happens when the peer closes the stream.
                        while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            sb.Append(Encoding.UTF8.GetString(buffer, 0, bytesRead));
                        }

                        if (onvif_msg_log_checkBox1_buffer)
                        {
                            forminstance.errorlog(" received msg :  " + sb.ToString() + " ");
                        }

                        return sb.ToString();
                    }
                }

            }
            catch (Exception e)
            {
                forminstance.errorlog(" __  " + e.ToString() + " ");
                return "error : " + e.ToString() + " ";
            }
        }

        /// <summary>
        /// Sends a CreateProfile request with no security header to the media path. It needs a
        /// "media" key in onvif_services, so it must follow a successful capability call. Being
        /// async void, its exceptions cannot be awaited or caught by the caller, and the reply is
        /// discarded.
        /// </summary>
        public async void onvif_create_portfolio()
        {
            string create_xml =
@"<?xml version=""1.0"" encoding=""utf-8""?>
	<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope"">
	<s:Body>
		<CreateProfile xmlns=""http://www.onvif.org/ver10/media/wsdl"">
		<Name>MyNewProfile</Name>
		<Token>MyNewProfileToken</Token>
		</CreateProfile>
	</s:Body>
	</s:Envelope>";

            string mediapathtgo = "";
            int idx = onvif_services["media"].IndexOf("/onvif/", StringComparison.OrdinalIgnoreCase);
            if (idx >= 0)
            {
                mediapathtgo = onvif_services["media"].Substring(idx);
            }
            forminstance.errorlog(" media path found out... [" + mediapathtgo + "]");


            var outputtxt = await SendOnvifRequest(mediapathtgo, create_xml);

        }

        /// <summary>
        /// Stops pan/tilt movement but not zoom, as the body flags state, on the first parsed
        /// profile at ptz_path. Without digest mode the envelope has no security header at all.
        /// </summary>
        public async void ptz_stop()
        {
            var ptzstop =
    $@"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""
            xmlns:tptz=""http://www.onvif.org/ver20/ptz/wsdl"">
  <s:Body>
    <tptz:Stop>
      <tptz:ProfileToken>" + onvif_list_profiles[0].Token + @"</tptz:ProfileToken>
      <tptz:PanTilt>true</tptz:PanTilt>
      <tptz:Zoom>false</tptz:Zoom>
    </tptz:Stop>
  </s:Body>
</s:Envelope>
";

            if (_onvifdigest)
            {
                var (passworddigest, nonce, created) = CreateDigest(password);

                ptzstop =
        $@"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""
            xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd""
            xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
  <s:Header>
    <wsse:Security>
      <wsse:UsernameToken>
        <wsse:Username>{username}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest"">{passworddigest}</wsse:Password>
        <wsse:Nonce>{nonce}</wsse:Nonce>
        <wsu:Created>{created}</wsu:Created>
      </wsse:UsernameToken>
    </wsse:Security>
  </s:Header>
  <s:Body>
    <tptz:Stop>
      <tptz:ProfileToken>{onvif_list_profiles[0].Token}</tptz:ProfileToken>
      <tptz:PanTilt>true</tptz:PanTilt>
      <tptz:Zoom>false</tptz:Zoom>
    </tptz:Stop>
  </s:Body>
</s:Envelope>";
            }

            var outputtxt = await SendOnvifRequest(this.ptz_path, ptzstop);

        }


        /// <summary>
        /// Starts continuous pan/tilt at velocity (x, y) in the generic velocity space, where
        /// speeds are normalized to -1..1, on the first parsed profile at ptz_path. Movement
        /// continues until ptz_stop is sent.
        /// </summary>
        public async void ptz_tilt(double x, double y)
        {
            var PTZ_TILT_UP_XML =
    $@"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""
            xmlns:tptz=""http://www.onvif.org/ver20/ptz/wsdl""
            xmlns:tt=""http://www.onvif.org/ver10/schema"">
  <s:Body>
    <tptz:ContinuousMove>
      <tptz:ProfileToken>{onvif_list_profiles[0].Token}</tptz:ProfileToken>
      <tptz:Velocity>
        <!-- y=양수 → 위로 틸트 -->
        <tt:PanTilt x=""{x}"" y=""{y}""
          space=""http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace""/>
      </tptz:Velocity>
    </tptz:ContinuousMove>
  </s:Body>
</s:Envelope>
";

            if (_onvifdigest)
            {
                var (passworddigest, nonce, created) = CreateDigest(password);

                PTZ_TILT_UP_XML =
        $@"<?xml version=""1.0"" encoding=""utf-8""?>
<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope""
            xmlns:wsse=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd""
            xmlns:wsu=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"">
  <s:Header>
    <wsse:Security>
      <wsse:UsernameToken>
        <wsse:Username>{username}</wsse:Username>
        <wsse:Password Type=""http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest"">{passworddigest}</wsse:Password>
        <wsse:Nonce>{nonce}</wsse:Nonce>
        <wsu:Created>{created}</wsu:Created>
      </wsse:UsernameToken>
    </wsse:Security>
  </s:Header>
  <s:Body>
    <tptz:ContinuousMove>
      <tptz:ProfileToken>{onvif_list_profiles[0].Token}</tptz:ProfileToken>
      <tptz:Velocity>
        <!-- y=양수 → 위로 틸트 -->
        <tt:PanTilt x=""{x}"" y=""{y}""
          space=""http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace""/>
      </tptz:Velocity>
    </tptz:ContinuousMove>
  </s:Body>
</s:Envelope>";
            }

            var outputtxt = await SendOnvifRequest(this.ptz_path, PTZ_TILT_UP_XML);
        }

        /// <summary>
        /// Plays beep 13 through the form's sound effect object. Any exception is logged instead of
        /// thrown.
        /// </summary>
        public async void ptz_button_enable()
        {
            try
            {
                forminstance.soundeffect.beep(13);
            }
            catch (Exception e)
            {
                forminstance.errorlog(e.ToString());
            }
        }

        public async void ptz_button_disable()
        {
        }


        /// <summary>
        /// Builds the WS-Security UsernameToken PasswordDigest, which is Base64(SHA1(nonce bytes +
        /// Created + password)). The 16-byte nonce becomes 24 Base64 characters and the 20-byte
        /// SHA1 digest becomes 28. Every call makes a new nonce, so each request must call this
        /// again.
        /// </summary>
        public static (string passwordDigest, string nonce, string created) CreateDigest(string password)
        {
            // 1) Nonce(16바이트) 생성 → Base64
            byte[] nonceBytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(nonceBytes);
            }
            string nonce = Convert.ToBase64String(nonceBytes);

            // 2) Created(UTC) → ISO8601
            string created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            // 반드시 UTC 시간( "Z" )임을 명시적으로 표시

            // 3) SHA1 해시 계산 input = Nonce + Created + Password
            //    - Created는 Base64로 바꾸지 않고, UTF8 바이트로만 이어붙임
            //    - Nonce는 실제 바이너리(16바이트) + Created + Password
            byte[] createdBytes = Encoding.UTF8.GetBytes(created);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);

            // nonceBytes + createdBytes + passwordBytes
            byte[] combined = new byte[nonceBytes.Length + createdBytes.Length + passwordBytes.Length];
            Buffer.BlockCopy(nonceBytes, 0, combined, 0, nonceBytes.Length);
            Buffer.BlockCopy(createdBytes, 0, combined, nonceBytes.Length, createdBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, combined, nonceBytes.Length + createdBytes.Length, passwordBytes.Length);

            using (var sha1 = SHA1.Create())
            {
                byte[] digestBytes = sha1.ComputeHash(combined);
                string passwordDigest = Convert.ToBase64String(digestBytes);
                return (passwordDigest, nonce, created);
            }
        }

        /// <summary>
        /// "load" clears the form's connection list and rebuilds it from the comma-separated config
        /// file, skipping empty entries and duplicates. "save" writes every instance's full_address
        /// followed by a comma. Any other behavior value does nothing.
        /// </summary>
        public async void onvif_address_ausave_combobox(string behavior)
        {
            string filePath = forminstance.executablePathlocal + @"\config_onvif_addr.cfg";


            if (behavior == "load" && File.Exists(filePath))
            {
                forminstance.onvif_conn_instance.Clear();

                string fileContent = File.ReadAllText(filePath);
                string[] keys = fileContent.Split(',');

                foreach (string key in keys)
                {
                    // The trailing comma that save writes produces an empty last entry, which this
                    // skips.
                    if (key == null || key == "") continue;

                    bool sameAddrExists = false;
                    for (int idx = 0; idx < forminstance.onvif_conn_instance.Count; idx++)
                    {
                        if (forminstance.onvif_conn_instance[idx].full_address == key)
                        {
                            sameAddrExists = true;
                            break;
                        }

                    }
                    if (!sameAddrExists)
                    {
                        // The new instance's index is the list count before Add, so
                        // custom_state_index matches its position.
                        int count = forminstance.onvif_conn_instance.Count;

                        forminstance.onvif_conn_instance.Add(new Onvif_Connection_Info(forminstance, count));

                        if (forminstance.onvif_conn_instance[count] != null)
                        {
                            forminstance.onvif_conn_instance[count].full_address = key;
                        }
                    }

                }// foreach in Splits
            } // file check


            if (behavior == "save")
            {
                string data = "";

                foreach (Onvif_Connection_Info conn in forminstance.onvif_conn_instance)
                {
                    // Every address, including the last, is followed by a comma, so one address
                    // saves as "addr,".
                    data += conn.full_address.ToString() + ",";
                }
                try
                {
                    File.WriteAllText(filePath, data);

                    forminstance.errorlog("파일에 내용이 성공적으로 저장되었습니다: " + filePath);
                }
                catch (Exception ex)
                {
                    forminstance.errorlog("파일 저장 중 오류 발생: " + ex.Message);
                }
            }
        }



        public async void soapluanch()
        {
        }

        /// <summary>
        /// Profile data kept as raw strings from the GetProfiles text. Width and Height are not
        /// converted to numbers. rtsp_uri_path is null until prepare_onvif stores a stream URI.
        /// </summary>
        public class ProfileSpec
        {
            public string Token;
            public string Name;
            public string VideoEncoding;
            public string Width;
            public string Height;
            public string AudioEncoding;
            public string rtsp_uri_path;
        }

        private string temp_old = @"
#version 430 core
layout(local_size_x = 16, local_size_y = 16) in;
layout( binding = 0) uniform sampler2D texA;
layout( binding = 1) uniform sampler2D texB;
layout( binding = 2) uniform writeonly image2D overlayTex;
layout(std430, binding = 3) buffer Counters
{
    uint redDotCount;
    uint maxDiff;
    uint frameIndex;
};
uniform float threshold_min;
uniform float threshold_max;
uniform int uCoord_x;
uniform int uCoord_y;
uniform int imageSize_x;
uniform int imageSize_y;

void main() {

    for (int y = 0; y < imageSize_y; ++y) {
        for (int x = 0; x < imageSize_x; ++x) {
            ivec2 coord = ivec2(x, y);
            vec4 a = texelFetch(texA, coord, 0);
            vec4 b = texelFetch(texB, coord, 0);

            float diff = min(min(abs(a.r - b.r), abs(a.g - b.g)), abs(a.b - b.b));
            float diffmax = max(max(abs(a.r - b.r), abs(a.g - b.g)), abs(a.b - b.b));

            if (diff > threshold_min && diffmax < threshold_max) {
                atomicAdd(redDotCount, 1);
                imageStore(overlayTex, coord, vec4(1.0, 0.0, 0.0, 0.5));
            } else {
                imageStore(overlayTex, coord, vec4(1.0, 1.0, 1.0, 0.0));
            }
        }
    }


    memoryBarrierShared();
    memoryBarrierBuffer();
    memoryBarrierImage();
    barrier();
    memoryBarrier();
}";

        public static string compute_diff_and_red_dot_2 = @"
#version 430 core
layout(local_size_x = 16, local_size_y = 16) in;

layout(binding = 0) uniform sampler2D texA;
layout(binding = 1) uniform sampler2D texB;
layout(binding = 2, rgba8) uniform writeonly image2D overlayTex;

layout(std430, binding = 3) buffer Counters {
    uint redDotCount;
    uint frameIndex;
};

uniform float threshold_min;
uniform float threshold_max;

void main() {
    ivec2 coord = ivec2(gl_GlobalInvocationID.xy);
    ivec2 imageSize = imageSize(overlayTex);

    if (coord.x >= imageSize.x || coord.y >= imageSize.y) return;

    uint totalPixels = imageSize.x * imageSize.y;
    uint checkPixels = totalPixels / 10;
    uint pixelIndex = coord.y * imageSize.x + coord.x;

    imageStore(overlayTex, coord, vec4(0.0, 0.0, 0.0, 0.0));

    if (((coord.x % 2 != 0) || (coord.y % 2 != 0)) &&
        !(gl_GlobalInvocationID.x == imageSize.x - 1 && gl_GlobalInvocationID.y == imageSize.y - 1)) {
        return;
    }

    if (pixelIndex < checkPixels) {
        vec4 a = texelFetch(texA, coord, 0);
        vec4 b = texelFetch(texB, coord, 0);

        float diff = min(min(abs(a.r - b.r), abs(a.g - b.g)), abs(a.b - b.b));

        if (diff > threshold_min) {
            atomicAdd(redDotCount, 1);
            imageStore(overlayTex, coord, vec4(1.0, 0.0, 0.0, 0.5));
        } else {
            imageStore(overlayTex, coord, vec4(0.0, 0.0, 0.0, 0.0));
        }
    }

    barrier();

    if (gl_GlobalInvocationID.x == imageSize.x - 1 &&
        gl_GlobalInvocationID.y == imageSize.y - 1) {
        if (redDotCount > checkPixels / 2) {
            for (int y = 0; y < imageSize.y; ++y) {
                for (int x = 0; x < imageSize.x; ++x) {
                    imageStore(overlayTex, ivec2(x, y), vec4(0.0, 0.0, 0.0, 0.0));
                }
            }
            return;
        }
    }

    if (pixelIndex >= checkPixels) {
        vec4 a = texelFetch(texA, coord, 0);
        vec4 b = texelFetch(texB, coord, 0);

        float diff = min(min(abs(a.r - b.r), abs(a.g - b.g)), abs(a.b - b.b));

        if (diff > threshold_min) {
            atomicAdd(redDotCount, 1);
            imageStore(overlayTex, coord, vec4(1.0, 0.0, 0.0, 0.5));
        } else {
            imageStore(overlayTex, coord, vec4(0.0, 0.0, 0.0, 0.0));
        }
    }
}

";

        /// <summary>
        /// The source compiled by CreateComputeShaderProgram. It runs one invocation per pixel in
        /// 16x16 groups. Pixels with an odd x or y are cleared and skipped, so one pixel in four is
        /// tested. A tested pixel counts only when its smallest channel difference is above
        /// threshold_min. For example, a=(0.5,0.5,0.5) and b=(0.51,0.6,0.6) give a minimum of 0.01,
        /// which exceeds 0.003, so the pixel turns red. At 640x480 at most 76,800 pixels can count.
        /// </summary>
        public static string compute_diff_and_red_dot = @"
#version 430 core
layout(local_size_x = 16, local_size_y = 16) in;

layout(binding = 0) uniform sampler2D texA;
layout(binding = 1) uniform sampler2D texB;
layout(binding = 2, rgba8) uniform writeonly image2D overlayTex;

layout(std430, binding = 3) buffer Counters
{
    uint redDotCount;
    uint maxDiff;
    uint frameIndex;
};

uniform float threshold_min;
uniform float threshold_max;

void main() {
    ivec2 coord = ivec2(gl_GlobalInvocationID.xy);
    ivec2 imageSize = imageSize(overlayTex);

    if (coord.x >= imageSize.x || coord.y >= imageSize.y) return;

    frameIndex = imageSize.x;

    uint totalPixels = imageSize.x * imageSize.y;
    uint checkPixels = totalPixels / 10;
    uint pixelIndex = coord.y * imageSize.x + coord.x;

    if ( (coord.x % 2 != 0) || (coord.y % 2 != 0) ) {
        imageStore(overlayTex, coord, vec4(0.0, 0.0, 0.0, 0.0));
        return;
    }

    vec4 a = texelFetch(texA, coord, 0);
    vec4 b = texelFetch(texB, coord, 0);

    float diff = min(min(abs(a.r - b.r), abs(a.g - b.g)), abs(a.b - b.b));

    if (diff > threshold_min) {
        atomicAdd(redDotCount, 1);
        imageStore(overlayTex, coord, vec4(1.0, 0.0, 0.0, 0.5));
    } else {
        imageStore(overlayTex, coord, vec4(0.0, 0.0, 0.0, 0.0));
    }

    memoryBarrierImage();
    memoryBarrier();

}
";

        public uint[] buffers = new uint[3];
        public float threshold = 0.1f;

        /// <summary>
        /// Compiles compute_diff_and_red_dot as a compute shader and links it into program. Compile
        /// or link errors are thrown, caught, logged, and the method returns whatever program holds
        /// at that point. It needs a current OpenGL context on the calling thread.
        /// </summary>
        public uint CreateComputeShaderProgram()
        {
            try
            {
                string[] shaderSource = new[] { compute_diff_and_red_dot };
                int[] lengths = new[] { compute_diff_and_red_dot.Length };

                forminstance.errorlog($"Compute Shader 소스 길이: {lengths[0]} \r\n");

                if (forminstance == null) { forminstance.errorlog("forminstance is null"); }

                if (string.IsNullOrEmpty(compute_diff_and_red_dot)) { forminstance.errorlog("compute_diff_and_red_dot is null or empty"); }

                if (GL.glShaderSource == null) { forminstance.errorlog("GL.ShaderSource delegate not loaded"); }

                shader = GL.glCreateShader(GL.COMPUTE_SHADER);
                if (shader == 0)
                {
                    forminstance.errorlog("Failed to create shader object.");
                }

                GL.glShaderSource(shader, shaderSource.Length, shaderSource, lengths);

                GL.glCompileShader(shader);
                uint status;
                GL.GetShaderiv(shader, GL.COMPILE_STATUS, out status);
                forminstance.errorlog($" status : {status} ");
                // A status of 1 is GL_TRUE. Anything else reads the info log and aborts before a
                // program is created.
                if (status != 1)
                {
                    StringBuilder infoLog = new StringBuilder(1024);
                    GL.glGetShaderInfoLog(shader, infoLog.Capacity, out _, infoLog);
                    forminstance.errorlog(" shader texts : \r\n " + infoLog.ToString() +" \r\n\r\n");
                    throw new Exception("Compute shader compile error: " + infoLog.ToString());
                }

                program = GL.glCreateProgram();
                GL.glAttachShader(program, shader);
                GL.glLinkProgram(program);

                GL.GetProgram(program, GL.LINK_STATUS, out status);
                if (status != 1)
                {
                    StringBuilder infoLog = new StringBuilder(1024);
                    GL.GetProgramInfoLog(program, infoLog.Capacity, out _, infoLog);
                    throw new Exception("Program link error: " + infoLog?.ToString());
                }
            }
            catch (Exception e)
            {
                forminstance.errorlog("Compute Shader 생성 오류: " + e.ToString() + " \r\n");
            }

            return program;
        }

        /// <summary>
        /// Builds the program and one SSBO of 12 bytes, which is 4 bytes times the three uints of
        /// the Counters block, starting at zero. The buffer is bound to binding 3 to match
        /// layout(binding = 3) in the shader.
        /// </summary>
        public bool init_shader_diff()
        {
            try
            {
                program = CreateComputeShaderProgram();
                GL.glGenBuffers(1, out ssbo);
                GL.glBindBuffer(GL.SHADER_STORAGE_BUFFER, ssbo);
                uint[] init = new uint[] { 0, 0, 0 };
                // The array is pinned so its address stays fixed while BufferData copies it. The
                // handle is freed right after, since GL keeps its own copy.
                GCHandle handle = GCHandle.Alloc(init, GCHandleType.Pinned);
                GL.BufferData(GL.SHADER_STORAGE_BUFFER, 4 * init.Length, handle.AddrOfPinnedObject(), 0x88EA);
                handle.Free();
                GL.glBindBufferBase(GL.SHADER_STORAGE_BUFFER, 3, ssbo);

                return true;
            }
            catch (Exception e)
            {
                forminstance.errorlog("Compute Shader 초기화 오류: " + e.ToString() + " \r\n");
                return false;
            }
        }


        public uint ssbo = 0;


        /// <summary>
        /// Runs one GPU difference pass for the connection at rtsp_index and reads its counters
        /// back into that instance. It returns false when that index is not the form's current one
        /// or a pass is already running, and true otherwise, even if the GL calls threw and were
        /// logged. This instance's program is bound, while uniforms and the SSBO come from the
        /// instance at rtsp_index; the two are the same when rtsp_index is this instance's own
        /// index.
        /// </summary>
        public bool ComputeNow(int rtsp_index)
        {

            if (program == 0)
            {
                forminstance.errorlog($"this.program {program} .. init program");
                init_shader_diff();
            }

            if (rtsp_index != forminstance.current_index)
            { // 현재 인덱스 영상이 아니면 컴퓨트 불필요 - 모드별로 구현 필수사항.
                forminstance.errorlog($"rtsp_index : {rtsp_index}, current_index : {forminstance.current_index}");
                return false;
            }

            if (compute_on_bool) {
                forminstance.errorlog($" returned compute idx : {rtsp_index} \r\n");
                return false; }

            compute_on_bool = true;

            try
            {

                GL.glUseProgram(program);
                var conn = forminstance.onvif_conn_instance[rtsp_index];

                uint id_a = conn.textureId;
                uint id_b = conn.textureId_past;
                uint id_ovray = conn.textureId_diff_overray;
                conn.different = 0;

                // texA and texB are samplers, read from texture units 0 and 1.
                GL.ActiveTexture(GL.GL_TEXTURE0);
                GL.glBindTexture(GL.GL_TEXTURE_2D, id_a);
                GL.ActiveTexture(GL.GL_TEXTURE0 + 1);
                GL.glBindTexture(GL.GL_TEXTURE_2D, id_b);
                // Image unit 2, write-only RGBA8, matches the shader's layout(binding = 2, rgba8)
                // overlay declaration.
                GL.glBindImageTexture(2, id_ovray, 0, false, 0, GL.WRITE_ONLY, GL.RGBA8);
                

                GL.glBindBufferBase(GL.SHADER_STORAGE_BUFFER, 3, conn.ssbo);

                // Reallocates the counter storage at 12 bytes, the size of the shader's three-uint
                // Counters block, zeroed for the shader's atomicAdd. A change to that block needs
                // this size and the readback changed with it.
                unsafe
                {
                    uint* zero = stackalloc uint[3] { 0, 0, 0 };
                    GL.BufferData(GL.SHADER_STORAGE_BUFFER, 12, (IntPtr)zero, 0x88EA);
                }
                // Uniform locations are looked up from the instance at rtsp_index while this
                // instance's program is active.
                GL.glUniform1f(GL.GetUniformLocation(conn.program, "threshold_min"), different_wish_min);
                GL.glUniform1f(GL.GetUniformLocation(conn.program, "threshold_max"), different_wish_max);

                // Integer division drops partial groups. A 1000-pixel width gives 62 groups,
                // covering 992 columns, so the last 8 columns are never tested. A size under 16
                // dispatches nothing.
                GL.glDispatchCompute((uint)conn.textureId_size.X / 16, (uint)conn.textureId_size.Y / 16, 1);
                // The barrier makes the shader's atomic counter writes visible before the buffer
                // is mapped for reading.
                GL.glMemoryBarrier(GL.ALL_BARRIER_BITS);

                GL.glBindBuffer(GL.SHADER_STORAGE_BUFFER, conn.ssbo);
                unsafe
                {
                    // The three words are read in the order of the Counters block: red-dot count,
                    // maxDiff, then frameIndex.
                    uint* counter = (uint*)GL.glMapBuffer(GL.SHADER_STORAGE_BUFFER, GL.READ_ONLY);
                    conn.different = *counter;
                    conn.maxDiff = counter[1];
                    conn.frameIndex = counter[2];
                    GL.glUnmapBuffer(GL.SHADER_STORAGE_BUFFER);
                }

                forminstance.errorlog($"rtsp_index : {rtsp_index} {program} _{conn.frameIndex}_ conn.maxDiff : {conn.maxDiff} conn.different : {conn.different} ");
                 conn.compute_copy_do_bool = true ;
            }
            catch (Exception e)
            {
                forminstance.errorlog("Compute Shader 실행 오류: " + e.ToString() + " \r\n");
            }
            finally
            {
                compute_on_bool = false;
            }
          

            return true;
        }

        /// <summary>
        /// Stores a reference to the caller's array, not a copy, for DrawWaveformSummary_pcm.
        /// windowSize is ignored.
        /// </summary>
        public void Append_tooshort(byte[] pcmData, int windowSize = 256)
        {

            _pcmData = pcmData;

        }

        /// <summary>
        /// While a call to Append is running, other calls see this set and return at once, dropping
        /// their data.
        /// </summary>
        bool _append_process = false;

        public void init_AudioSummaryBuffer(int maxCount = 2000)
        {
            maxSummaryCount = maxCount;
        }

        /// <summary>
        /// Folds 16-bit PCM into (min, max) pairs, one per block of _sound_overay_size.X samples.
        /// For 4096 bytes, 2048 samples with a width of 640 make blocks of 640, 640, 640 and 128,
        /// so four entries are added. pcmData must have an even length, because the block copy
        /// moves every byte into a short array half that size.
        /// </summary>
        public void Append(byte[] pcmData)
        {

            int samplesPerPixel = _sound_overay_size.X;

            if (_append_process) { return; }

            _append_process = true;

            var samples = new short[pcmData.Length / 2];
            Buffer.BlockCopy(pcmData, 0, samples, 0, pcmData.Length);

            int index = 0;
            while (index < samples.Length)
            {
                int blockEnd = Math.Min(index + samplesPerPixel, samples.Length);
                short min = short.MaxValue, max = short.MinValue;

                for (int i = index; i < blockEnd; i++)
                {
                    if (samples[i] < min) min = samples[i];
                    if (samples[i] > max) max = samples[i];
                }
                Summary.Enqueue((min, max));
                // The oldest entries are dropped so Summary never holds more than maxSummaryCount
                // pairs.
                if (Summary.Count > maxSummaryCount)
                    Summary.Dequeue();

                index += samplesPerPixel;

            }
            _append_process = false;
        }
        

        public void _Summary_Clear()
        {
            Summary.Clear();
        }
        bool shiny = false;
        /// <summary>
        /// Draws the status text, the form's paint fps when this connection's RTSP panel index is
        /// the last in the list, and the Summary waveform as vertical lines on a transparent
        /// bitmap. The text color alternates on each call.
        /// </summary>
        public async Task<Bitmap> DrawWaveformSummary()
        {
            int width = _sound_overay_size.X; //640
            int height = _sound_overay_size.Y; // 480

            if (shiny) { _color = System.Drawing.Color.Yellow; } else { _color = System.Drawing.Color.Red; }
            shiny = !shiny;

            bool find_greenorange =  rtsp_instance.rtsp_panel_current_idx == (forminstance.onvif_conn_instance.Count) - 1;

            Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);

                using var brush = new SolidBrush(_color);
                g.DrawString(_datatext, _datatext_font, brush, 0, 10);

                if (find_greenorange)
                {
                    g.DrawString(forminstance.onpaint_fps.ToString(), _datatext_font_fps, brush, 0, height-30);
                }
                
                using Pen pen = new Pen(Color.Lime, 1); // 초록색 Pen

                int midY = height / 2;

                // With no summary data the bitmap still carries the text, so callers always get an
                // image back.
                if (Summary.Count == 0) return bmp;

                // 전체 요약 데이터가 width보다 많으면 줄이기
                var displayData = Summary.ToArray();
                // Entries are skipped so they fit the width. With 2000 entries and width 640, step
                // is 3, giving up to 667 columns, and drawing stops at column 640.
                int step = Math.Max(1, displayData.Length / width);

                int x = 0;
                for (int i = 0; i < displayData.Length; i += step)
                {
                    var (min, max) = displayData[i];

                    // 진폭을 픽셀로 스케일 (-32768 ~ 32767 → 0 ~ height)
                    int yMin = midY - (min * midY / 32767);
                    // Maps amplitude to rows around the centre. With height 480, a max of 32767
                    // reaches row 0 and a min of -32768 reaches row 480, one past the last row.
                    int yMax = midY - (max * midY / 32767);

                    g.DrawLine(pen, x, yMin, x, yMax);
                    x++;
                    if (x >= width) break;
                }
            }

            return bmp;
        }

        /// <summary>
        /// Draws the raw buffer stored by Append_tooshort at a given size, using width columns of
        /// step samples each. Samples past width times step are ignored: 1000 samples at width 256
        /// give step 3, so only the first 768 are used. It returns null when no buffer has been
        /// stored yet.
        /// </summary>
        public async Task<Bitmap> DrawWaveformSummary_pcm(int width = 256, int height = 128)
        {
            if (_pcmData == null)
            {
                forminstance.errorlog("_pcmData = null  error : ");
                return null; 
            }
            var samples = new short[_pcmData.Length / 2];
            Buffer.BlockCopy(_pcmData, 0, samples, 0, _pcmData.Length);

            Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);

                Pen pen = new Pen(Color.Lime, 1);

                int midY = height / 2;
                // With fewer samples than width, step is 0 and every column's inner loop is empty.
                int step = samples.Length / width;

                for (int x = 0; x < width; x++)
                {
                    int start = x * step;
                    int end = Math.Min(start + step, samples.Length);

                    short min = short.MaxValue, max = short.MinValue;
                    for (int i = start; i < end; i++)
                    {
                        if (samples[i] < min) min = samples[i];
                        if (samples[i] > max) max = samples[i];
                    }

                    // An empty column keeps min at 32767 and max at -32768. With height 128 these
                    // map to rows 0 and 128, so the column is drawn as a full-height line.
                    int yMin = midY - (min * midY / 32767);
                    int yMax = midY - (max * midY / 32767);

                    g.DrawLine(pen, x, yMin, x, yMax);


                }
            }

            return bmp;
        }
    }
}
