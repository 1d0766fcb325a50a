using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using AForge.Vision.Motion;
using Gdip = System.Drawing;

namespace cctv7
{
    public partial class Form2 : Form, ILoggable
    {
        private async Task launchcctv(int deviceidx, int resolutionidx, string locationtxt, bool savebool, bool broadbool)
        {
            // Create a new instance of CustomState with the appropriate properties
            MotionDetector tempdetector = new MotionDetector(
             new TwoFramesDifferenceDetector(),
             new MotionAreaHighlighting());
            CustomState myState = new CustomState
            {
                ApictureBox = addcctvbase(),
                AmotionDetector = new coreafactoryDetector(),
                AforgemotionDetector = tempdetector,
                location = locationtxt,
                deviceindex = deviceidx,
                deviceResolutionIndex = resolutionidx,
                drawed = false,
                checkvideo = false,
                beep = false,
                save = savebool,
                broadcastbool = broadbool,
                adaptivecnt = 0,
                wishfps = 0,
                wishfpscnt = 0
            };

            // Add the newly created state to the list

            customStateList.Add(myState);
            myState.ApictureBox.Tag = locationtxt;
            selectedcameraresindex = resolutionidx;

            // The combobox entry is the picture box name. Later lookups by name take this entry to
            // be unique.
            CCTVLISTCOMBOBOX.Items.Add(customStateList[customStateList.Count - 1].ApictureBox.Name);

            if (customStateList.Count > 0)
            {
                CustomState lastState = customStateList[customStateList.Count - 1];
                if (lastState.ApictureBox != null)
                {
                    // Clicks on the tile select the camera and set the state used by the context
                    // menu items.
                    lastState.ApictureBox.MouseClick += new MouseEventHandler(cctv_MouseClick);

                    // deviceindex and deviceResolutionIndex index into the device and capability
                    // lists as they are now. An out-of-range value throws here, after the state is
                    // already in customStateList and the combobox.
                    FilterInfoCollection VideoCaptureDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                    lastState.VideoSource = new VideoCaptureDevice(VideoCaptureDevices[lastState.deviceindex].MonikerString);

                    lastState.VideoSource.VideoResolution = lastState.VideoSource.VideoCapabilities[lastState.deviceResolutionIndex];

                    // Keeps the largest snapshot size. The first entry seeds the choice, and a
                    // later entry replaces it if it is wider or taller. For example, 1280x720
                    // followed by 1024x768 switches to 1024x768 because its height is larger.
                    foreach (VideoCapabilities vc in lastState.VideoSource.SnapshotCapabilities)
                    {
                        
                        UpdateRichTextBox($"SnapshotCapabilities {vc.FrameSize.Width},{vc.FrameSize.Height}");
                                            
                        if(lastState.VideoSource.SnapshotResolution == null)
                        {
                            lastState.VideoSource.SnapshotResolution = vc;
                        }

                        if (vc.FrameSize.Width > lastState.VideoSource.SnapshotResolution.FrameSize.Width || vc.FrameSize.Height > lastState.VideoSource.SnapshotResolution.FrameSize.Height)
                        {
                            lastState.VideoSource.SnapshotResolution = vc;
                            
                        }
                    }
                
                    // Wraps each frame with this camera's state so the shared VideoSource_NewFrame
                    // handler knows which camera it came from. AForge raises NewFrame on its
                    // capture thread, not the UI thread.
                    lastState.VideoSource.NewFrame += (s, args) =>
                        {
                            var customArgs = new CustomNewFrameEventArgs(args.Frame, myState);

                            // Call your event handler and pass the customArgs
                            VideoSource_NewFrame(s, customArgs);
                        };

                    lastState.VideoSource.Start();
                }
            }
        }
        
        private async void cctv_MouseClick(object sender, MouseEventArgs e)
        {
            PictureBox pictureBox = sender as PictureBox;
            if (pictureBox != null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.Invoke((System.Windows.Forms.MethodInvoker)(() =>
                    {

                        richTextBox1.AppendText(pictureBox.Name + Environment.NewLine);
                        // Selects the combobox entry by name. Only the first state with a matching
                        // name supplies currentlocation.
                        CCTVLISTCOMBOBOX.SelectedIndex = CCTVLISTCOMBOBOX.Items.IndexOf(pictureBox.Name);

                        foreach (var state in customStateList)
                        {
                            if (state.ApictureBox.Name == pictureBox.Name)
                            {
                                currentlocation = state.location;
                                break;
                            }
                        }
                    }));
                }
                if (e.Button == MouseButtons.Right)
                {
                    this.Invoke((System.Windows.Forms.MethodInvoker)(() =>
                    {
                        CCTVLISTCOMBOBOX.SelectedIndex = CCTVLISTCOMBOBOX.Items.IndexOf(pictureBox.Name);
                    }));

                    // There is no break here, so if names repeat, the last matching state becomes
                    // contextstate.
                    foreach (var state in customStateList)
                    {
                        if (state.ApictureBox.Name == pictureBox.Name)
                        {
                            contextstate = state;
                            currentlocation = state.location;
                        }
                    }

                    // The menu is shown first and then moved to the mouse position on screen.
                    contextMenuStrip1.Show();

                    Gdip.Point pictureBoxScreenLocation = pictureBox.PointToScreen(Gdip.Point.Empty);
                    Gdip.Point mouseScreenLocation = pictureBox.PointToScreen(e.Location);
                    contextMenuStrip1.Left = mouseScreenLocation.X;
                    contextMenuStrip1.Top = mouseScreenLocation.Y;

                    UpdateRichTextBox($"{mouseScreenLocation.X},{mouseScreenLocation.Y},{contextstate}");

                }
            }

        }

        /// <summary>
        /// Advances checkinterval only for boosted cameras (wishfps != 0). timer1 handles the rest.
        /// </summary>
        private void boosttimer3_Tick(object sender, EventArgs e)
        {
            foreach (var state in customStateList)
            {
                if(state.wishfps != 0)
                {
                     state.checkinterval++;     
                }
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            foreach (var state in customStateList)
            {
                if (state.wishfps == 0)
                {
                    state.checkinterval++;
                }
            }
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            if (randomname.Checked)
            {
                changeformname();
            }

            for (int i = 0; i < customStateList.Count; i++)
            {
                // No frame counted since the previous tick means the camera stalled. count is
                // cleared at the end of the loop.



                if (customStateList[i].count == 0)
                {
                    // Counts consecutive ticks with no frames. Any frame resets it to 0.
                    customStateList[i].autorecoverycnt++;

                    // Equality means recovery runs once per stall, and again only after the
                    // counter wraps past 40.
                    if(customStateList[i].autorecoverycnt == 5)
                    {
                        if (devichk.Checked) recoveryprocess(customStateList[i]);
                    }

                    // Beeps on ticks 6 through 14 of a stall.
                    if(customStateList[i].autorecoverycnt > 5 && customStateList[i].autorecoverycnt < 15)
                    {
                        Console.Beep();
                    }

                    // After 41 empty ticks the counter restarts. A reboot happens only when
                    // errorrebootcheckBox1 is checked.
                    if (customStateList[i].autorecoverycnt > 40)
                    {
                        customStateList[i].autorecoverycnt = 0;
                        
                        

                        if (errorrebootcheckBox1.Checked)
                        {
                            UpdateRichTextBox("error count over 40 so reboot, rely on reboot checkbox.");
                            PerformReboot();
                        } else
                        {
                            UpdateRichTextBox("error count over 40 so reset to 0 but not reboot, rely on reboot checkbox.");
                        }
                        
                    }
                }
                else
                {
                    customStateList[i].autorecoverycnt = 0;    
                }

                // Values above 0 arm a countdown. Starting at 1, changeresolution runs on the 11th
                // tick, and the countdown is then disarmed at 0.
                if(customStateList[i].adaptivecnt > 0)
                {
                    customStateList[i].adaptivecnt++;
                    if(customStateList[i].adaptivecnt ==12)
                    {
                        customStateList[i].adaptivecnt = 0;
                        changeresolution(customStateList[i]);
                    }

                }

                // Values above 1 arm a countdown. Starting at 2 (set by boostfps), boostfps runs
                // again 5 ticks later. Reset to 1, the countdown stops.
                if (customStateList[i].wishfpscnt > 1)
                {
                   
                    customStateList[i].wishfpscnt++;
                    if (customStateList[i].wishfpscnt == 7)
                    {
                        customStateList[i].wishfpscnt = 1;
                        boostfps(customStateList[i]);
                    }
                }

                customStateList[i].count = 0;

                
            }

            // The time-lapse progress label advances once per tick while a time-lapse runs.
            if (TLrunningbool)
            {
                
                TLMOVCNT++;
                TLlabel5.Text = $"{TLMOVCNT}/{TLAIMCNT}";
            }

            cpuUsage = cpuCounter.NextValue();
        }

        private void boostfps(CustomState boostcustom)
        {
            // Turning the boost on sets 30 fps. If wishfpscnt was 0, it becomes 2, which arms the
            // timer2 countdown that calls boostfps again. Otherwise it becomes 1, which does not
            // arm it.
            if (boostcustom.wishfps == 0)
            {
                boostcustom.wishfps = 30;

                if (boostcustom.wishfpscnt == 0)
                {
                    boostcustom.wishfpscnt = 2;
                }
                else
                {
                    boostcustom.wishfpscnt = 1;
                }

                if (!boosttimer3.Enabled)
                {
                    // Windows Forms timers cannot fire every millisecond, so this runs as often as
                    // the timer resolution allows.
                    boosttimer3.Interval = 1;
                    boosttimer3.Start();
                }

                
                
            }
            else
            {
                // Turning the boost off leaves wishfpscnt at 1, so timer2 does not call boostfps
                // again.
                boostcustom.wishfpscnt = 1;
                boostcustom.wishfps = 0;

                
                
            }
        }

        private void boostfpsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // While not boosted, this toggles wishfpscnt between 0 and 1. A value of 1 does not
            // arm the timer2 countdown, which needs more than 1.
            if (contextstate.wishfps == 0)
            {
                if (contextstate.wishfpscnt == 1)
                {
                    contextstate.wishfpscnt = 0;
                }
                else if (contextstate.wishfpscnt == 0)
                {
                    contextstate.wishfpscnt = 1;
                    if (!boosttimer3.Enabled)
                    {
                        boosttimer3.Interval = 1;
                        boosttimer3.Start();
                    }
                }
            }
            else
            {
                // Clearing both values stops the boost and any pending countdown.
                contextstate.wishfps = 0;
                contextstate.wishfpscnt = 0;
            }
        }


        private async void testbuttonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            changeresolution(contextstate);
        }

        private void timeLapseSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TLcctvtxt.Text = contextstate.ApictureBox.Name;
            TLcctvtxt.BackColor = System.Drawing.Color.Purple;
        }

        private void openRecodedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Specify the path to the executable
            string executablePath = executablePathlocal + "\\cctvviewer.exe";

            string arguments = System.IO.Path.GetFullPath(currentlocation);

            // A failed Upgraderoutine call is logged, and the viewer still starts.
            try
            {
                Upgraderoutine("cctvviewer", true, currentlocation);
            }
            catch (Exception e1)
            {
                richTextBox1.AppendText("upgarde server online yet...");
            }


            

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(executablePath);
                // The quoted path is one argument, so spaces in the location do not split it.
                startInfo.Arguments = "\"" + EscapeArgument(currentlocation) + "\"";
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                UpdateRichTextBox("Error starting Form2 process: " + ex.Message);
            }
        }

        private void broadcastToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if (contextstate != null)
            {
                if (contextstate.broadcastbool)
                {
                    contextstate.broadcastbool = false;
                }
                else
                {
                    contextstate.broadcastbool = true;
                }
            }







        }

        private void beepSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contextstate != null)
            {
                if (contextstate.beep)
                {
                    contextstate.beep = false;
                }
                else
                {
                    contextstate.beep = true;
                }
            }


        }

        private void saveSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contextstate != null)
            {
                if (contextstate.save)
                {
                    contextstate.save = false;
                }
                else
                {
                    contextstate.save = true;
                }
            }

        }

        private void locationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (contextstate != null)
            {


                // The text box value is used as is, with no check on the path.
                contextstate.location = locationtextBox.Text;
            }
        }

        private async void resetCameraToolStripMenuItem_Click(object sender, EventArgs e)
        {
            recoveryprocess(contextstate);
        }

        private async void cameraDismissToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // contextstate is the camera last right-clicked. It is forgotten once dismissed, so
            // a second dismiss without another right click does nothing.
            CustomState dismissed = contextstate;
            contextstate = null;
            if (dismissed == null) return;
            UpdateRichTextBox($"state.ApictureBox.Name : {dismissed.ApictureBox.Name} \n" +
                              $"state.deviceindex : {dismissed.deviceindex} \n");

            // The video source is stopped and given two seconds before the picture box is
            // disposed, so late frames do not draw into a disposed control.
            await disposeVideoSources(dismissed.deviceindex);

            await Task.Delay(2000);

            // A dismiss chosen again on the same tile meanwhile finds it already removed.
            if (!customStateList.Contains(dismissed)) return;
            CCTVLISTCOMBOBOX.Items.RemoveAt(CCTVLISTCOMBOBOX.Items.IndexOf(dismissed.ApictureBox.Name));
            dismissed.ApictureBox.Dispose();

            customStateList.RemoveAt(customStateList.IndexOf(dismissed));
        }

        private async void HorizonFormtoolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // allowClose must be set before Close so the form actually closes. Hotkey id 1 is
            // released before the handle goes away.
            allowClose = true;
            UnregisterHotKey(this.Handle, 1);
            
            broadcasting = false;

            try
            {
                // Passing -1 disposes every video source. Picture boxes are disposed only after
                // the two-second wait.
                await disposeVideoSources(-1);

                await Task.Delay(2000);

                CCTVLISTCOMBOBOX.Items.Clear();

                foreach (var State in customStateList)
                {
                    State.ApictureBox.Dispose();
                }

                customStateList.Clear();
                // Timers stop after the list is cleared, so ticks that still run find no cameras.
                timer1.Stop();
                timer2.Stop();
                boosttimer3.Stop();

            }
            catch (SemaphoreFullException ex)
            {
                UpdateRichTextBox("disposeVideoSources Exceptions : " + ex.Message);
            }



            if (path != null)
            {
                await Task.Delay(40);
            }

            if (server != null)
            {
                server.Stop();
            }

            path = null;
            
            try
            {

            }
            catch (SemaphoreFullException ex)
            {
                UpdateRichTextBox("SemaphoreFullException: " + ex.Message);
            }


            Console.Beep();
            // The form is closed first and then Form1 is shown again.
            this.Close();
            _form1.ShowForm1();

        }

        private void mainpicresizebutton4_Click(object sender, EventArgs e)
        {
            try
            {
                // Non-numeric text makes int.Parse throw. The error is logged and the size stays
                // unchanged.
                pictureBox5.Width = int.Parse(mainpicwidthtxt.Text);
                pictureBox5.Height = int.Parse(mainpicheighttxt.Text);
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
            controlconfig.LoadControlConfig(this, "configcontv.txt");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
