using cctv7;
using AForge.Video;
using AForge.Video.DirectShow;
using AForge.Vision.Motion;
using FFmpeg.AutoGen;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System.Diagnostics;
using System.Runtime;

namespace cctv7
{
    public partial class Form2 : Form, ILoggable
    {
        async Task luanchcctv(int deviceidx, int resolutionidx, string locationtxt, bool savebool, bool broadbool)
        {
            var tempdetector = new MotionDetector(new TwoFramesDifferenceDetector(), new MotionAreaHighlighting());
            var myState = new CustomState
            {
                ApictureBox = addcctvbase(),
                AmotionDetector = new coreafactoryDetector(),
                AforgemotionDetector = tempdetector,
                location = locationtxt,
                deviceindex = deviceidx,
                deviceResoulutionIndex = resolutionidx,
                drawed = false,
                checkvideo = false,
                beep = false,
                save = savebool,
                broadcastbool = broadbool,
                adaptivecnt = 0,
                wishfps = 0,
                wishfpscnt = 0

            };

            customStateList.Add(myState);
            // The combobox lists cameras by picture box name, and the click and dismiss handlers
            // look items up by that name.
            CCTVLISTCOMBOBOX.Items.Add(customStateList[customStateList.Count - 1].ApictureBox.Name);
            if (customStateList.Count > 0)
            {
                var lastState = customStateList[customStateList.Count - 1];
                if (lastState.ApictureBox != null)
                {
                    lastState.ApictureBox.MouseClick += new MouseEventHandler(cctv_MouseClick);
                    var tempvideodevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                    // deviceindex and deviceResoulutionIndex must be valid indexes into the device
                    // and capability lists as they are enumerated now. Otherwise indexing throws.
                    lastState.VideoSource = new VideoCaptureDevice(tempvideodevices[lastState.deviceindex].MonikerString);
                    lastState.VideoSource.VideoResolution = lastState.VideoSource.VideoCapabilities[lastState.deviceResoulutionIndex];
                    // This picks the largest snapshot size. The first capability seeds the choice,
                    // and a later one replaces it if it is either wider or taller.
                    foreach (var tempcapabilities in lastState.VideoSource.SnapshotCapabilities)
                    {
                        UpdateRichTextBox($"SnapshotCapabilities {tempcapabilities.FrameSize.Width},{tempcapabilities.FrameSize.Height}");
                        if (lastState.VideoSource.SnapshotResolution == null) { lastState.VideoSource.SnapshotResolution = tempcapabilities; }
                        if (tempcapabilities.FrameSize.Width > lastState.VideoSource.SnapshotResolution.FrameSize.Width || tempcapabilities.FrameSize.Height > lastState.VideoSource.SnapshotResolution.FrameSize.Height)
                        {
                            lastState.VideoSource.SnapshotResolution = tempcapabilities;
                        }
                    }

                    // Each frame is wrapped with this camera's state, so the shared handler knows
                    // which camera it came from. The handler is attached before Start so no early
                    // frame is lost.
                    lastState.VideoSource.NewFrame += new NewFrameEventHandler((s, args) => { var g = new CustomNewFrameEventArgs(args.Frame, myState); VideoSource_NewFrame(s, g); });
                    lastState.VideoSource.Start();
                }
            }
        }
        private async void cctv_MouseClick(object? sender, MouseEventArgs e)
        {
            if (sender is PictureBox pictureBox)
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        richTextBox1.AppendText(pictureBox.Name + Environment.NewLine);
                        CCTVLISTCOMBOBOX.SelectedIndex = CCTVLISTCOMBOBOX.Items.IndexOf(pictureBox.Name);
                        foreach (var temp in customStateList) { if (temp.ApictureBox.Name == pictureBox.Name) { currentlocation = temp.location; break; } }
                    }));
                }
                if (e.Button == MouseButtons.Right)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        CCTVLISTCOMBOBOX.SelectedIndex = CCTVLISTCOMBOBOX.Items.IndexOf(pictureBox.Name);
                    }));
                    // Unlike the left-click loop, this has no break, so if two boxes share a name
                    // the last match becomes contextstring.
                    foreach (var temp in customStateList) { if (temp.ApictureBox.Name == pictureBox.Name) { contextstring = temp; currentlocation = temp.location; } }
                    contextMenuStrip1.Show();
                    Point pictureBoxScreenLocation = pictureBox.PointToScreen(Point.Empty);
                    Point mouseScreenLocation = pictureBox.PointToScreen(e.Location);
                    // The menu is moved to the cursor's screen position after it is shown.
                    contextMenuStrip1.Left = mouseScreenLocation.X;
                    contextMenuStrip1.Top = mouseScreenLocation.Y;
                    UpdateRichTextBox($"{mouseScreenLocation.X},{mouseScreenLocation.Y},{contextstring}");
                }
            }

        }
        /// <summary>
        /// This timer and timer1 split the cameras by boost state, so each camera's checkinterval
        /// is advanced by exactly one of them.
        /// </summary>
        private void boosttimer3_Tick(object sender, EventArgs e)
        {
            foreach (var temp in customStateList)
            {
                if (temp.wishfps != 0) { temp.checkinterval++; }
            }
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            foreach (var temp in customStateList) { if (temp.wishfps == 0) temp.checkinterval++; }
        }
        private void timer2_Tick(object sender, EventArgs e)
        {
            if (randomname.Checked) { changeformname(); }
            foreach (var detectinfo in customStateList)
            {
                // count holds the frames received since the previous tick, so fps is per tick
                // interval. It is cleared at the end of the loop.
                detectinfo.fps = detectinfo.count;
                // autorecoverycnt counts consecutive ticks with no frames, and any tick with a
                // frame resets it. Recovery runs only on tick 5, beeps sound on ticks 6 to 14, and
                // the count wraps after 40. After a wrap without a reboot, the same cycle repeats.
                if (detectinfo.fps == 0)
                {
                    detectinfo.autorecoverycnt++;
                    if (detectinfo.autorecoverycnt == 5)
                    {
                        if (devichk.Checked) { recoveryprocess(detectinfo); }
                    }
                    if (detectinfo.autorecoverycnt > 5 && detectinfo.autorecoverycnt < 15) { Console.Beep(); }
                    if (detectinfo.autorecoverycnt > 40)
                    {
                        detectinfo.autorecoverycnt = 0;
                        if (errorrebootcheckBox1.Checked)
                        {
                            UpdateRichTextBox("error count over 40 so reboot, rely on reboot checkbox.");
                            PerformReboot();
                        }
                        else { UpdateRichTextBox("error count over 40 so reset to 0 but not reboot, rely on reboot checkbox."); }
                    }
                }
                else { detectinfo.autorecoverycnt = 0; }
                // A nonzero adaptivecnt marks a pending resolution change. Starting at 1,
                // changeresolution runs on the eleventh tick after that, when the count hits 12.
                if (detectinfo.adaptivecnt > 0)
                {
                    detectinfo.adaptivecnt++;
                    if (detectinfo.adaptivecnt == 12) { detectinfo.adaptivecnt = 0; changeresolution(detectinfo); }
                }

                // wishfpscnt counts only from 2 upward. Starting at 2, it reaches 7 after five
                // ticks, then parks at 1 and toggles the boost through boostfps. A value of 1
                // means the count is parked: it stays at 1 and never advances here.
                if (detectinfo.wishfpscnt > 1)
                {
                    detectinfo.wishfpscnt++;
                    if (detectinfo.wishfpscnt == 7)
                    { detectinfo.wishfpscnt = 1; boostfps(detectinfo); }
                }

                detectinfo.count = 0;
            }

            if (TLrunningbool) { TLMOVCNT++; TLlabel5.Text = $"{TLMOVCNT}/{TLAIMCNT}"; }
            cpuUsage = cpuCounter.NextValue();
        }
        private void boostfps(CustomState boostcustom)
        {
            if (boostcustom.wishfps == 0)
            {
                boostcustom.wishfps = 30;
                // Starting from wishfpscnt 0 sets it to 2, so timer2 ends the boost five ticks
                // later. Otherwise it parks at 1, and the boost of 30 stays on until it is toggled
                // again.
                if (boostcustom.wishfpscnt == 0) { boostcustom.wishfpscnt = 2; } else { boostcustom.wishfpscnt = 1; }
                // The interval is in milliseconds. The timer is started only if it is not already
                // running, so an active boost on another camera keeps its timing.
                if (!boosttimer3.Enabled)
                { boosttimer3.Interval = 1; boosttimer3.Start(); }
            }
            else { boostcustom.wishfpscnt = 1; boostcustom.wishfps = 0; }
        }
        private void boostfpsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // While no boost is active, the menu flips wishfpscnt between 0 and 1. While a boost
            // is active, the menu clears both fields and ends it.
            if (contextstring.wishfps == 0)
            {
                if (contextstring.wishfpscnt == 1) { contextstring.wishfpscnt = 0; }
                else if (contextstring.wishfpscnt == 0)
                {
                    contextstring.wishfpscnt = 1;
                    if (!boosttimer3.Enabled) { boosttimer3.Interval = 1; boosttimer3.Start(); }
                }
            }
            else { contextstring.wishfps = 0; contextstring.wishfpscnt = 0; }
        }
        private async void testbuttonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            changeresolution(contextstring);
        }
        private void timeLapseSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TLcctvtxt.Text = contextstring.ApictureBox.Name;
            TLcctvtxt.BackColor = System.Drawing.Color.Purple;
        }
        private void openRecodedToolStripMenuItem_Click(object sender, EventArgs e)
        {

            string cctv7exePath = (executablePathlocal + "\\cctvviewer.exe");
            string filename = Path.GetFullPath(currentlocation);
            bool reloadbool = false;
            try
            {
                // A failed upgrade check is only logged, and the viewer is launched anyway.
                reloadbool = Upgraderoutine(@"cctvviewer", true, currentlocation);
            }
            catch (Exception ex)
            {
                richTextBox1.AppendText("upgarde server online yet...");
            }
            try
            {
                // 프로그램 시작
                var startInfo = new ProcessStartInfo(cctv7exePath);
                // ArgumentList passes the location as one argument, so the path is quoted for the
                // viewer even if it contains spaces.
                startInfo.ArgumentList.Add(currentlocation);
                Process process = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                UpdateRichTextBox("Error starting Form2 process: " + ex.Message);
            }
        }
        private void broadcastToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contextstring != null) { if (contextstring.broadcastbool) { contextstring.broadcastbool = false; } else { contextstring.broadcastbool = true; } }
        }

        private void beepSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contextstring != null) { if (contextstring.beep) { contextstring.beep = false; } else { contextstring.beep = true; } }
        }

        private void saveSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contextstring != null) { if (contextstring.save) { contextstring.save = false; } else { contextstring.save = true; } }
        }

        private void locationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contextstring != null)
            {
                contextstring.location = locationtextBox.Text;
            }

        }

        private async void resetCameraToolStripMenuItem_Click(object sender, EventArgs e)
        {
            recoveryprocess(contextstring);
        }
        private async void cameraDismissToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateRichTextBox($"state.ApictureBox.Name : {contextstring.ApictureBox.Name} \n" +
                                $"state.deviceindex : {contextstring.deviceindex} \n");
            await disposeVideoSources(contextstring.deviceindex);
            await Task.Delay(2 * 1000);
            // The combobox item is found by the picture box name. If it is missing, IndexOf
            // returns -1 and RemoveAt throws.
            CCTVLISTCOMBOBOX.Items.RemoveAt(CCTVLISTCOMBOBOX.Items.IndexOf(contextstring.ApictureBox.Name));

            contextstring.ApictureBox.Dispose();
            customStateList.RemoveAt(customStateList.IndexOf(contextstring));
        }

        private async void HorizonFormtoolStripMenuItem1_Click(object sender, EventArgs e)
        {
            allowClose = true;
            UnregisterHotKey(Handle, 1);
            boadcastbool = false;
            try
            {
                // ConfigureAwait(true) resumes on the UI thread, which the control and timer calls
                // below require.
                await disposeVideoSources(-1).ConfigureAwait(true);
                await Task.Delay(2 * 1000);
                CCTVLISTCOMBOBOX.Items.Clear();
                foreach (var temp in customStateList) { temp.ApictureBox.Dispose(); }
                customStateList.Clear();
                timer1.Stop();
                timer2.Stop();
                boosttimer3.Stop();
            }
            catch (SemaphoreFullException ex)
            { UpdateRichTextBox("disposeVideoSources Exceptions : " + ex.Message); }
            if (path != null) { await Task.Delay(40); }
            if (server != null) { server.Stop(); }
            path = null;

            Console.Beep();
            this.Close();
            _form1.ShowForm1();

        }
        private void mainpicresizebutton4_Click(object sender, EventArgs e)
        {
            try
            {
                pictureBox5.Width = int.Parse(mainpicwidthtxt.Text.ToString());
                // If either text is not an integer, Parse throws and the error is logged. The
                // width may already have changed when the height fails.
                pictureBox5.Height = int.Parse(mainpicheighttxt.Text.ToString());
            }
            catch (Exception ex)
            {
                UpdateRichTextBox(ex.ToString());
            }
        }

        private void button4_Click(object sender, EventArgs e)
        {
            controlconfig.SaveControlConfig(this, "configcontv.txt");
        }

        private void button5_Click(object sender, EventArgs e)
        {
            controlconfig.LoadControlConfig(this, "configcontv");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
