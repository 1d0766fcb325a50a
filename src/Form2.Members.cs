using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using FaceDetection;

namespace cctv7
{
    public partial class Form2 : Form, ILoggable
    {
        /// <summary>
        /// Values for SetWindowDisplayAffinity: WDA_NONE lets the window be captured as usual, and
        /// WDA_MONITOR shows its content only on the monitor and keeps it out of screen captures.
        /// </summary>
        private const uint WDA_NONE = 0;
        private const uint WDA_MONITOR = 1;

        private List<CustomState> customStateList = new List<CustomState>();
        private CustomState contextstate;
        private string currentlocation;
        private string executablePathlocal;
        private int TLAIMCNT;
        private int TLMOVCNT;
        private bool TLrunningbool;
        private float sensevalue = 0.003f;
        private int wishfps = 10;
        private int Elapsedtime;
        private bool capture = true;
        private bool broadcasting;
        private int selectedcameraresindex;
        private int checkdelay;
        private float detectionthreshold;
        private PerformanceCounter cpuCounter;
        private float cpuUsage;
        private bool allowClose;
        private string path;
        private TcpListener server;
        private Form1 _form1;
        private FrameLimit frameLimit = new FrameLimit();

        private class FrameLimit
        {
            public bool checkstopwatch { get; set; }
        }

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("user32.dll")]
        private static extern bool SetWindowDisplayAffinity(IntPtr hWnd, uint dwAffinity);

        /// <summary>
        /// The "_Total" instance of the counter covers all processors together.
        /// </summary>
        public Form2(Form1 form1)
        {
            InitializeComponent();
            _form1 = form1;
            cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
        }

        /// <summary>
        /// The camera list is filled before the saved settings are loaded.
        /// </summary>
        private async void Form2_Load(object sender, EventArgs e)
        {
            await CamGetList(comboBox1);
            LoadSettings();
        }

        /// <summary>
        /// The list is rebuilt each time the drop-down opens, so cameras attached later also
        /// appear.
        /// </summary>
        private async void comboBox1_DropDown(object sender, EventArgs e)
        {
            await CamGetList(comboBox1);
        }

        private async void emailcheckbtn_Click(object sender, EventArgs e)
        {
            await emailcheckfunc();
        }

        /// <summary>
        /// Unless allowClose is set, closing is cancelled and the request goes to the menu handler,
        /// so the form is kept.
        /// </summary>
        private void Form2_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!allowClose)
            {
                e.Cancel = true;
                HorizonFormtoolStripMenuItem1_Click(sender, e);
            }
        }

        /// <summary>
        /// Callable from any thread: off the UI thread it calls itself again through Invoke, which
        /// waits until the text is appended.
        /// </summary>
        public void UpdateRichTextBox(string text)
        {
            if (richTextBox1.InvokeRequired)
            {
                richTextBox1.Invoke(new Action(() => UpdateRichTextBox(text)));
                return;
            }
            richTextBox1.AppendText(text + Environment.NewLine);
        }

        /// <summary>
        /// Takes the lowest free "cctvN" name, so with cctv1 and cctv3 present the new tile is
        /// cctv2. Tiles go three per row in steps of 330 by 250 pixels; with 4 states the tile sits
        /// at (340, 260).
        /// </summary>
        private PictureBox addcctvbase()
        {
            int number = 1;
            while (GetPictureBoxByName("cctv" + number) != null)
                number++;
            PictureBox pictureBox = new PictureBox
            {
                Name = "cctv" + number,
                Size = new Size(320, 240),
                Location = new Point(10 + customStateList.Count % 3 * 330, 10 + customStateList.Count / 3 * 250),
                SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = Color.Black
            };
            Controls.Add(pictureBox);
            return pictureBox;
        }

        /// <summary>
        /// A deviceindex of -1 stops every source. The list is built on the calling thread, and
        /// only the stopping runs on the pool.
        /// </summary>
        private Task disposeVideoSources(int deviceindex)
        {
            List<VideoCaptureDevice> sources = customStateList
                .Where(state => deviceindex == -1 || state.deviceindex == deviceindex)
                .Select(state => state.VideoSource).Where(source => source != null).ToList();
            return Task.Run(() =>
            {
                foreach (VideoCaptureDevice source in sources)
                {
                    source.SignalToStop();
                    source.WaitForStop();
                }
            });
        }

        /// <summary>
        /// change runs only after the source has fully stopped, and the source is then started
        /// again.
        /// </summary>
        private async Task restartVideoSource(VideoCaptureDevice source, Action change)
        {
            source.SignalToStop();
            await Task.Run(source.WaitForStop);
            change();
            source.Start();
        }

        private async Task recoveryprocess(CustomState state)
        {
            await restartVideoSource(state.VideoSource, () => { });
            UpdateRichTextBox($"{state.ApictureBox.Name} camera restarted");
        }

        /// <summary>
        /// Toggles the resolution: from SnapshotResolution it goes to the capability at
        /// deviceResolutionIndex, and from any other resolution it goes to SnapshotResolution.
        /// </summary>
        private async Task changeresolution(CustomState state)
        {
            VideoCaptureDevice source = state.VideoSource;
            await restartVideoSource(source, () => source.VideoResolution = source.VideoResolution == source.SnapshotResolution
                ? source.VideoCapabilities[state.deviceResolutionIndex]
                : source.SnapshotResolution);
            UpdateRichTextBox($"{state.ApictureBox.Name} resolution {source.VideoResolution.FrameSize.Width}x{source.VideoResolution.FrameSize.Height}");
        }

        private void DrawText(Bitmap bitmap, string text, int x, int y)
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
                graphics.DrawString(text, font, Brushes.Yellow, x, y);
        }

        /// <summary>Puts the picture (or none) in the tile and releases the one it showed; UI thread only.</summary>
        private static void ShowOnTile(PictureBox tile, Image picture)
        {
            Image shown = tile.Image;
            tile.Image = picture;
            shown?.Dispose();
        }

        /// <summary>
        /// The text starts 20 pixels above the bottom edge; for a height of 240 it is drawn at y
        /// 220.
        /// </summary>
        private Bitmap DrawTextToFit(Bitmap bitmap, string text, Size size)
        {
            Bitmap fitted = new Bitmap(bitmap, size);
            DrawText(fitted, text, 0, size.Height - 20);
            return fitted;
        }

        /// <summary>
        /// The folder is joined directly to the file name, so it has to end with a separator.
        /// </summary>
        private Task SavePicture(string folder, string file, Bitmap bitmap)
        {
            folder = folder.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(folder);
            // The name may hold a location with path characters; they cannot stand in a file name.
            bitmap.Save(folder + Regex.Replace(file, @"[\\/:*?""<>|]", "_"), ImageFormat.Bmp);
            return Task.CompletedTask;
        }

        private async Task SendPicture(Bitmap bitmap, string name, int millis, string target)
        {
            await Task.Delay(millis);
            // The time uses no colons, so it is valid in a file name. The milliseconds keep two
            // saves within one second apart.
            await SavePicture(target, name + " " + DateTime.Now.ToString("yyyyMMdd__HH mm ss fff") + ".bmp", bitmap);
        }

        private Task<Bitmap> DetectFace2(Bitmap bitmap)
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                foreach (Rectangle face in FaceDetector.DetectFaces(bitmap))
                    graphics.DrawRectangle(Pens.Red, face);
            }
            // A copy of its own: the caller saves and disposes the bitmap it passed while the
            // continuation still uses the result.
            return Task.FromResult(new Bitmap(bitmap));
        }

        private void serverstartfunction()
        {
            // int.Parse throws on port text that is not a number, and then the listener is never
            // started.
            server = new TcpListener(IPAddress.Any, int.Parse(listeningporttxt.Text));
            server.Start();
            broadcasting = true;
            UpdateRichTextBox("broadcast server listening on port " + listeningporttxt.Text);
            // Serves one client at a time. Each connection gets one pass over the broadcasting
            // tiles and is then closed. The broadcasting flag is checked only between connections.
            Task.Run(async () =>
            {
                while (broadcasting)
                {
                    try
                    {
                        using (TcpClient client = await server.AcceptTcpClientAsync())
                        using (NetworkStream stream = client.GetStream())
                        {
                            foreach (CustomState state in customStateList.Where(state => state.broadcastbool).ToList())
                            {
                                // The tile image is encoded on the UI thread, which owns the
                                // PictureBox.
                                byte[] jpeg = (byte[])Invoke(new Func<byte[]>(() =>
                                {
                                    if (state.ApictureBox.Image == null)
                                        return new byte[0];
                                    using (MemoryStream memory = new MemoryStream())
                                    {
                                        state.ApictureBox.Image.Save(memory, ImageFormat.Jpeg);
                                        return memory.ToArray();
                                    }
                                }));
                                if (jpeg.Length == 0)
                                    continue;
                                // Each frame is a 4-byte length in machine byte order followed by
                                // the JPEG bytes. Tiles with no image send nothing.
                                stream.Write(BitConverter.GetBytes(jpeg.Length), 0, 4);
                                stream.Write(jpeg, 0, jpeg.Length);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UpdateRichTextBox("broadcast : " + ex.Message);
                    }
                }
            });
        }

        private void portpermission(string port)
        {
            try
            {
                // The rule is named "cctv" plus the port. The "runas" verb asks for elevation, and
                // that verb needs UseShellExecute. If the elevation is declined, the failure ends
                // up in the catch.
                ProcessStartInfo psi = new ProcessStartInfo("netsh", $"advfirewall firewall add rule name=\"cctv{port}\" dir=in action=allow protocol=TCP localport={port}");
                psi.Verb = "runas";
                psi.UseShellExecute = true;
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                UpdateRichTextBox("port permission failed : " + ex.Message);
            }
        }

        private string getrootedpath(string drive, string path)
        {
            // A path that is not rooted gets the drive prefixed, so "D" and "rec" give "D:\rec".
            return Path.IsPathRooted(path) ? path : drive + ":\\" + path;
        }

        private void changeformname()
        {
            // Each call gives the window a new random title.
            Text = Path.GetRandomFileName();
        }

        private void EnableScreenCapture()
        {
            if (!SetWindowDisplayAffinity(Handle, WDA_NONE))
                UpdateRichTextBox("EnableScreenCapture failed");
        }

        private void DisableScreenCapture()
        {
            if (!SetWindowDisplayAffinity(Handle, WDA_MONITOR))
                UpdateRichTextBox("DisableScreenCapture failed");
        }
    }
}
