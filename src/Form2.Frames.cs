using AForge.Video;
using AForge.Video.DirectShow;
using AForge.Vision.Motion;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using static System.Net.WebRequestMethods;
using Timer = System.Windows.Forms.Timer;

namespace cctv7
{
    public partial class Form2 : Form, ILoggable
    {
        
        private static List<nint> hiddenWindowHandles = new List<nint>();

        public class Settings
        {
            public System.Drawing.Point Location { get; set; }
            public System.Drawing.Size Size { get; set; }
        }

        public class WindowNameGetter
        {
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            private static extern int GetWindowText(nint hWnd, System.Text.StringBuilder lpString, int nMaxCount);
            [DllImport("user32.dll", SetLastError = true)]
            private static extern int GetWindowTextLength(nint hWnd);

            /// <summary>
            /// Returns an empty string when the window has no title text or the length call fails.
            /// </summary>
            public static string RetrieveWindowTitle(nint hWnd)
            {
                int titleLength = GetWindowTextLength(hWnd);

                if (titleLength == 0)
                    return String.Empty;

                // One extra slot is reserved for the terminating null, which GetWindowText counts
                // in nMaxCount.
                var title = new System.Text.StringBuilder(titleLength + 1);

                GetWindowText(hWnd, title, title.Capacity);
                return title.ToString();
            }
        }
        /// <summary>
        /// Event args that pair a frame with the per-camera state object, so one handler can serve
        /// every camera.
        /// </summary>
        public class CustomNewFrameEventArgs : EventArgs
        {
            public Bitmap Frame { get; }
            public object UserState { get; }

            public CustomNewFrameEventArgs(Bitmap frame, object userState)
            {
                Frame = frame;
                UserState = userState;
            }
        }

        /// <summary>
        /// Per-camera state: the capture device, its display box, the detectors, and the counters
        /// used for frame limiting and drawing.
        /// </summary>
        private class CustomState
        {
            public VideoCaptureDevice VideoSource { get; set; }
            public PictureBox ApictureBox { get; set; }
            public MotionDetector AforgemotionDetector { get; set; }

            public coreafactoryDetector AmotionDetector { get; set; }



            public float detection { get; set; }
            public string location { get; set; }
            public int deviceindex { get; set; }
            public int deviceResolutionIndex { get; set; }
            public bool drawed { get; set; }
            public bool checkvideo { get; set; }
            public int checktimer { get; set; }
            public int checkinterval { get; set; }
            public int timerint { get; set; }
            public int count { get; set; }
            public int fps { get; set; }
            public int wishfps { get; set; }
            public int wishfpscnt { get; set; }

            public int autorecoverycnt { get; set; }
            public int piccnt { get; set; }
            public bool beep { get; set; }
            public bool save { get; set; }
            public bool broadcastbool { get; set; }
            public int adaptivecnt { get; set; }





        }

        #region video form2
        private async Task VideoSource_NewFrame(object sender, CustomNewFrameEventArgs args)
        {

            for (int i = 0; i < customStateList.Count(); i++)
            {
                var index = i;
               
                // The camera state is found by reference equality with the UserState passed in the
                // event args. A frame with no matching state does nothing.
                if (args.UserState == customStateList[index])
                {
                    // Every frame is counted for timer2, which clears count each second, so the
                    // frame limit passes the first N frames of each second, where N is the
                    // frame-limit text, and drops the rest. timerint also clears count every 1000
                    // frames under the limit. A limit of 0 turns the filter off. int.Parse
                    // throws on non-numeric text, and this code sits outside any try.
                    customStateList[index].count++;
                    if (fpssettingcheck.Checked & !frameLimit.checkstopwatch)
                    {
                        customStateList[index].timerint++;
                        if (customStateList[index].timerint == 1000)
                        {

                            customStateList[index].count = 0;
                            customStateList[index].timerint = 0;

                        }

                        if (int.Parse(fpscounttxt.Text) != 0)
                            if (customStateList[index].count > int.Parse(fpscounttxt.Text))
                            {

                                return;
                            }
                    }

                    // The check box is read through Invoke because this handler can run off the UI
                    // thread. Invoke blocks until the UI thread has run the delegate.
                    bool sensorbool = false;
                    this.Invoke(new Action(() =>
                    {
                        sensorbool = sensorcheck.Checked;
                    }));
                    // Only one setting changes per frame: a resolution change wins, and a
                    // frame-rate change waits for a later frame whose resolution already matches.
                    // selectedcameraresindex must be a valid index into VideoCapabilities.
                    if (customStateList[index].deviceResolutionIndex != selectedcameraresindex || customStateList[index].VideoSource.DesiredFrameRate != wishfps)
                    {

                        if (customStateList[index].deviceResolutionIndex != selectedcameraresindex)
                        {
                            customStateList[index].VideoSource.VideoResolution = customStateList[index].VideoSource.VideoCapabilities[selectedcameraresindex];

                            customStateList[index].deviceResolutionIndex = selectedcameraresindex;

                        }

                        else if (customStateList[index].VideoSource.DesiredFrameRate != wishfps)
                        {
                            customStateList[index].VideoSource.DesiredFrameRate = wishfps;
                        }

                        // The controls are refreshed from the device so the form shows the values
                        // now in effect, on the UI thread that owns them.
                        this.Invoke(new Action(() =>
                        {
                            brightness.Value = customStateList[index].VideoSource.Brightness;
                            contrast.Value = customStateList[index].VideoSource.Contrast;
                            orgfpstxt.Text = customStateList[index].VideoSource.VideoResolution.FrameRate.ToString();
                            orgWidth.Text = customStateList[index].VideoSource.VideoResolution.FrameSize.Width.ToString();
                            orgHeight.Text = customStateList[index].VideoSource.VideoResolution.FrameSize.Height.ToString();
                        }));
                        customStateList[index].drawed = false;
                        customStateList[index].wishfpscnt = 0;
                        customStateList[index].wishfps = 0;
                    }
                    else if (settingcheck.Checked & !customStateList[index].drawed)
                    {
                        if (args.Frame != null)
                        {
                            Bitmap tempbmp;
                            Bitmap tempbmp2;

                            // Two copies are taken so the detector gets an unmarked frame
                            // (tempbmp2) while tempbmp receives the overlay text and is displayed.
                            tempbmp = (Bitmap)args.Frame.Clone();
                            tempbmp2 = (Bitmap)args.Frame.Clone();
                           
                            float detection = 0;
                            string detectiontemp;
#pragma warning disable CA1416 // Validate platform compatibility


                            try
                            {

                               

                                detectiontemp = "";
                                if (sensorbool)
                                {
                                    int diffThreshold = 0;
                                    // The detector runs inside Invoke on the UI thread, so the
                                    // combo-box index and the threshold text are read there. Mode
                                    // 3 leaves detection at 0.
                                    this.Invoke(new Action(() =>
                                    {
                                        diffThreshold = int.Parse(sensorbasedifftxt.Text);

                                        if (sensorcomboBox4.SelectedIndex == 0)//aforge
                                        {
                                            detection = customStateList[index].AforgemotionDetector.ProcessFrame(tempbmp2);
                                        }
                                        else if (sensorcomboBox4.SelectedIndex == 1)//diff
                                        {
                                            detection = customStateList[index].AmotionDetector.ProcessFrameSMD(tempbmp2, diffThreshold);
                                        }
                                        else if (sensorcomboBox4.SelectedIndex == 2)//MAE
                                        {
                                            detection = customStateList[index].AmotionDetector.ProcessFrameMAE(tempbmp2, 1);
                                        }
                                        else if (sensorcomboBox4.SelectedIndex == 3)//affactedpixelper
                                        {

                                        }
                                    }));
                                }
                               
                               
#pragma warning restore CA1416 // Validate platform compatibility

                                if (sensorbool)
                                {
                                    if (sensorcomboBox4.SelectedIndex == 0)//aforge
                                    {
                                        // AForge reports a fraction of the frame, so it is scaled
                                        // to percent before comparing it with the integer
                                        // threshold. Example: 0.07 becomes 7, which passes a
                                        // threshold of 5. RGBCompare then serves as a second check
                                        // before motion is reported.
                                        if (detection * 100f > int.Parse(motionthresholdtxt.Text))
                                        {
                                          
                                            var rgbchanged = customStateList[index].AmotionDetector.RGBCompare(tempbmp2);
                                            if (rgbchanged)
                                            {
                                                detectiontemp = "detect motion RBGCompare " + (int)(detection * 100f);
                                            }
                                            else
                                            {
                                                detectiontemp = "detect motion,but low no motion low 5 times " + (int)(detection * 100f);
                                            }
                                        }
                                        else detectiontemp = "no motion " + (int)(detection * 100f);

                                    }
                                    else if (sensorcomboBox4.SelectedIndex == 1)//diff
                                    {
                                        if (detection != 0)
                                        {
                                            detectiontemp = "detect motion " + detection;
                                        }
                                        else detectiontemp = "no motion " + detection;

                                    }
                                    else if (sensorcomboBox4.SelectedIndex == 2)//MAE
                                    {
                                        if (detection != 0)
                                        {
                                            detectiontemp = "detect motion " + detection;
                                        }
                                        else detectiontemp = "no motion " + detection;

                                    }
                                    else if (sensorcomboBox4.SelectedIndex == 3)
                                    {
                                        if (detection > 0)
                                        {

                                            detectiontemp = "detect motion " + detection;
                                        }
                                        else detectiontemp = "no motion " + detection;


                                    }
                                    else
                                    {
                                        // Both sides are scaled by 100, so this is the same as
                                        // detection > detectionthreshold. This branch compares
                                        // tempbmp rather than tempbmp2.
                                        if (detection * 100f > detectionthreshold * 100f)
                                        {

                                            var rgbchanged = customStateList[index].AmotionDetector.RGBCompare(tempbmp);
                                            if (rgbchanged)
                                            {
                                                detectiontemp = "detect motion " + (int)(detection * 100f);
                                            }
                                            else
                                            {
                                                detectiontemp = "detect motion,but low no motion low 5 times " + (int)(detection * 100f);
                                            }
                                        }
                                        else detectiontemp = "no motion " + (int)(detection * 100f);
                                    }
                                }
                             



                                // BeginInvoke only posts the update and does not wait, so the box
                                // may change after this handler moves on.
                                // The replaced picture and the drawn copy are released there.
                                customStateList[index].ApictureBox.BeginInvoke(() =>
                                {
                                    ShowOnTile(customStateList[index].ApictureBox, DrawTextToFit(tempbmp, detectiontemp, customStateList[index].ApictureBox.Size));
                                    tempbmp.Dispose();

                                });

                            }
                            catch (Exception ed)
                            { Debug.WriteLine(ed.Message); }

                            tempbmp2.Dispose();
                            await Task.Delay(checkdelay);
                        }

                    }
                    else
                    {
                        if (args.Frame != null)
                        {
                            try
                            {

                                string? selval = "";
                                string detectionstring = "";

                                customStateList[index].fps ++;
                                // Only every third frame is detected and drawn, and the other
                                // frames clear the picture box at the else below. The counter
                                // returns to 0 only when the posted UI callback runs. Frames that
                                // arrive before then see 4, 5, … and take the clearing branch.
                                if (customStateList[index].fps == 3)
                                {

                                    Bitmap tempbmp;
                                    Bitmap tempbmp2;

                                    // tempbmp gets the date and camera text; tempbmp2 stays clean
                                    // for the motion detectors.
                                    tempbmp = (Bitmap)args.Frame.Clone();
                                    tempbmp2 = (Bitmap)args.Frame.Clone();

                                    float detection = 0;
                                    string detectiontemp;

                                    

                            // The camera name defaults to the first list item and is replaced by
                            // the selected item when there is one. With an empty list only the
                            // date is drawn. DateTime.Now.ToString follows the current culture.
                            if (addnowdatecheck.Checked)
                            {
                               
                                        this.Invoke(new Action(() =>
                                        {
                                            if (CCTVLISTCOMBOBOX.Items.Count > 0)
                                            {
                                                if (CCTVLISTCOMBOBOX.Items[0] != null)
                                                    selval = CCTVLISTCOMBOBOX.Items[0].ToString();

                                                if (CCTVLISTCOMBOBOX.SelectedIndex != -1)
                                                {
                                                    if (CCTVLISTCOMBOBOX.Items[CCTVLISTCOMBOBOX.SelectedIndex] != null)
                                                        selval = CCTVLISTCOMBOBOX.Items[CCTVLISTCOMBOBOX.SelectedIndex].ToString();
                                               
                                                }
                                            }
                                        }));
                                // The check box only swaps whether the date or the camera name
                                // comes first.
                                if (reversedatecheckbox.Checked)
                                    DrawText(tempbmp, DateTime.Now.ToString().Trim() + ' ' + selval, 0, 0);
                                 else DrawText(tempbmp, selval + ' ' + DateTime.Now.ToString().Trim(), 0, 0);
                            }


                                     
                                    

                                    if (sensorcheck.Checked)
                                    {
                                        // The threshold is parsed as an integer and then widened
                                        // to float for ProcessFrameSMD.
                                        float diffThreshold = int.Parse(sensorbasedifftxt.Text);

                                        if (sensorcomboBox4.SelectedIndex == 0)//aforge
                                        {
                                            detection = customStateList[index].AforgemotionDetector.ProcessFrame(tempbmp2);
                                        }
                                        else if (sensorcomboBox4.SelectedIndex == 1)//diff
                                        {
                                            detection = customStateList[index].AmotionDetector.ProcessFrameSMD(tempbmp2, diffThreshold);
                                        }
                                        else if (sensorcomboBox4.SelectedIndex == 2)//MAE
                                        {
                                            detection = customStateList[index].AmotionDetector.ProcessFrameMAE(tempbmp2,1);
                                        }
                                        else if (sensorcomboBox4.SelectedIndex == 3)//affactedpixel
                                        {

                                        }
                                        else
                                        {
                                            // Any other index, including -1 when nothing is
                                            // selected, falls back to the AForge detector.
                                            detection = customStateList[index].AforgemotionDetector.ProcessFrame(tempbmp2);
                                        }
                                    }
                                    
                                    Debug.WriteLine("detection" + detection.ToString()+(int) (detection * 100f) + "/" + updatebackgroundskiptxtbox.Text);
                                    // Integer division by 10 sorts the percentage into bands of
                                    // ten. When the detection falls in the same band as the
                                    // update-skip value, no branch runs and the frame is shown
                                    // without a label. Example: skip 35 and detection 0.37 give 3
                                    // == 3, so no label; detection 0.42 gives 4 != 3, so it is
                                    // labelled.
                                    if ((int)(detection * 100f) / 10 != int.Parse(updatebackgroundskiptxtbox.Text) / 10)
                                    {
                                        if (sensorcheck.Checked)
                                        {
                                            if (sensorcomboBox4.SelectedIndex == 0)//aforge
                                            {
                                                if (detection * 100f > int.Parse(motionthresholdtxt.Text))
                                                {
                                                    // Background intensity updating is switched back on
                                                    // only while the motion percentage is at or below
                                                    // the skip value. Below the motion threshold it is
                                                    // switched off at 409. Example: threshold 5, skip 35
                                                    // and detection 0.20 give 20 > 5 and 35 >= 20, so
                                                    // updating resumes; at 0.50 the flag stays
                                                    // unchanged.
                                                    if (int.Parse(updatebackgroundskiptxtbox.Text) >= (int)(detection * 100f))
                                                        customStateList[index].AforgemotionDetector.SkipIntensityUpdating=false;

                                                    var rgbchanged = customStateList[index].AmotionDetector.RGBCompare(tempbmp2);
                                                    if (rgbchanged)
                                                    {
                                                        detectionstring = "detect motion RBGCompare " + (int)(detection * 100f);
                                                    }
                                                    else
                                                    {
                                                        detectionstring = "detect motion,but low no motion not differ = " + (int)(detection * 100f);
                                                    }
                                                }
                                                else { detectionstring = "no motion " + (int)(detection * 100f);
                                                    customStateList[index].AforgemotionDetector.SkipIntensityUpdating = true;
                                                }

                                            }
                                            else if (sensorcomboBox4.SelectedIndex == 1)//diff
                                            {
                                                // Diff and MAE compare the raw detector value with
                                                // the threshold, while the AForge mode and mode 3
                                                // compare detection * 100. The same threshold text
                                                // therefore has different units depending on the
                                                // selected mode.
                                                if (detection > int.Parse(motionthresholdtxt.Text))
                                                {
                                                    detectionstring = "detect motion " + detection;
                                                }
                                                else detectionstring = "no motion " + detection;

                                            }
                                            else if (sensorcomboBox4.SelectedIndex == 2)//MAE
                                            {
                                                if (detection > int.Parse(motionthresholdtxt.Text))
                                                {
                                                    detectionstring = "detect motion " + detection;
                                                }
                                                else detectionstring = "no motion " + detection;

                                            }
                                            else if (sensorcomboBox4.SelectedIndex == 3)//affactedpixel
                                            {
                                                if (detection * 100f > int.Parse(motionthresholdtxt.Text))
                                                {
                                                    detectionstring = "detect motion " + detection;
                                                }
                                                else detectionstring = "no motion " + detection;

                                            }
                                            else
                                            {
                                                if (detection * 100f > int.Parse(motionthresholdtxt.Text))
                                                {

                                                    var rgbchanged = customStateList[index].AmotionDetector.RGBCompare(tempbmp);
                                                    if (rgbchanged)
                                                    {
                                                        detectionstring = "detect motion " + (int)(detection * 100f);
                                                    }
                                                    else
                                                    {
                                                        detectionstring = "detect motion,but low no motion low 5 times " + (int)(detection * 100f);
                                                    }
                                                }
                                                else detectionstring = "no motion " + (int)(detection * 100f);
                                            }
                                        }
                                       
                                    }




                                    // The detectors are done with the clean copy; the replaced
                                    // picture and the drawn copy are released on the UI thread.
                                    tempbmp2.Dispose();
                                    customStateList[index].ApictureBox.BeginInvoke(() =>
                                    {
                                        ShowOnTile(customStateList[index].ApictureBox, DrawTextToFit(tempbmp, detectionstring, customStateList[index].ApictureBox.Size));
                                        tempbmp.Dispose();
                                        customStateList[index].fps = 0;

                                    });
                                }

                                else { customStateList[index].ApictureBox.BeginInvoke(() => ShowOnTile(customStateList[index].ApictureBox, null)); }
                                
                            }
                            catch (Exception ed)
                            { Debug.WriteLine(ed.Message); }

                            await Task.Delay(checkdelay);
                        }

                    }



                    // Saving and forwarding depend only on the two check boxes, not on whether
                    // motion was detected. They use whatever image the picture box holds at this
                    // point.
                    if (settingcheck.Checked & sensorcheck.Checked)
                    {

                        if (customStateList[index].ApictureBox.Tag is not null)
                        {
                            // The picture-box Tag holds destinations separated by '%', and at
                            // least two parts are required. Each part is used as a folder prefix
                            // for saving and as a send target.
                            string[]? destinations = customStateList[index].ApictureBox.Tag.ToString().Split('%');

                            if (destinations is not null && destinations.Length >= 2)
                            {

                                if (savepicturecheck.Checked)
                                    for (int j = 0; j < destinations.Length; j++)
                                    {
                                        // A fresh clone is made for each destination, on the UI
                                        // thread that sets and releases the box image, and disposed
                                        // after SavePicture is awaited, so SavePicture must be
                                        // finished with the bitmap when it returns. A cleared box
                                        // has nothing to save.
                                        var bmp = (Bitmap)customStateList[index].ApictureBox.Invoke(new Func<Image>(() => (Image)customStateList[index].ApictureBox.Image?.Clone()));
                                        if (bmp == null) break;
                                        // A dated subfolder is added per destination. The file
                                        // name joins the camera index, the three delay fields, the
                                        // location and a timestamp down to milliseconds.
                                        await SavePicture(destinations[j] + DateTime.Now.ToString("yyyyMMdd") + "\\", index.ToString()+" "+ addhourtextbox.Text + addmintextbox.Text+ localdelaytextbox.Text + customStateList[index].location + " " + DateTime.Now.ToString("yyyyMMdd__HH mm ss fff") + ".bmp", bmp);
                                        bmp.Dispose();
                                    }


                                // The box image is assigned through BeginInvoke, so here it can
                                // still be null or hold an earlier frame.
                                if (customStateList[index].ApictureBox.Image is not null)
                                {
                   // cctvindex defaults to 0 and follows the selection when one exists.
                   // Items[cctvindex] below needs at least one item in the list.
                   int cctvindex = 0; if (CCTVLISTCOMBOBOX.Items.Count > 0)
                                        if (CCTVLISTCOMBOBOX.Items[0] != null)
                                            cctvindex = 0;

                                        if (CCTVLISTCOMBOBOX.SelectedIndex != -1)
                                        {
                                            if (CCTVLISTCOMBOBOX.Items[CCTVLISTCOMBOBOX.SelectedIndex] != null)
                                                cctvindex = CCTVLISTCOMBOBOX.SelectedIndex;
                                        }
                                    // The image Tag carries the capture time and the camera name,
                                    // separated by '%'.
                                    customStateList[index].ApictureBox.Image.Tag = DateTime.Now.ToString() + "%" + CCTVLISTCOMBOBOX.Items[cctvindex].ToString();
                                    Debug.WriteLine("BEBEBE");
                                   
                                    // A value of 0 turns forwarding off. The same text is passed
                                    // as an integer argument and is also appended to the name
                                    // string.
                                    if (int.Parse(settingmillsectxt.Text) != 0)

                                        await Task.Run(async () =>
                                        {

                                            try
                                            {
                                                Bitmap bmp = null;
                                                for (int j = 0; j < destinations.Length; j++)
                                                {
                                                    // The clone is taken on the UI thread when called
                                                    // from elsewhere, because the box image is set
                                                    // there.
                                                    bmp = customStateList[index].ApictureBox.InvokeRequired ? (Bitmap)customStateList[index].ApictureBox.Invoke(new Func<Image>(() => (Image)customStateList[index].ApictureBox.Image.Clone())) : (Bitmap)customStateList[index].ApictureBox.Image.Clone();
                                                    
                                                    
                                                    if (bmp != null)
                                                    {
                                                        // With face drawing on, sending runs in a
                                                        // continuation after DetectFace2 and is not awaited.
                                                        // The picture is saved to the relative folder
                                                        // "imagedetect", which depends on the current
                                                        // directory.
                                                        if (drawfaceCheckbox.Checked) {

                                                            var sendTarget = destinations[j];
                                                            DetectFace2(bmp).ContinueWith(task => { 
                                                            SendPicture(task.Result, index.ToString() + settingmillsectxt.Text, Convert.ToInt32(settingmillsectxt.Text), sendTarget).ContinueWith(sent => task.Result.Dispose());
                                                            }); await SavePicture(@"imagedetect" + "\\", index.ToString() + " " + addhourtextbox.Text + addmintextbox.Text + localdelaytextbox.Text + customStateList[index].location+" " + DateTime.Now.ToString("yyyyMMdd__HH mm ss fff") + "face_detected.bmp", bmp);
                                                        }
                                                        else
                                                        {
                                                       
                                                            await SendPicture(bmp, index.ToString() + settingmillsectxt.Text, Convert.ToInt32(settingmillsectxt.Text), destinations[j]).ConfigureAwait(false);
                                                            
                                                        }

                                        }
                                                    // Each destination's clone is released once it is sent.
                                                    bmp?.Dispose();

                                    }
                                            }
                                            catch (Exception ce) { Debug.WriteLine(ce.StackTrace + " " + ce.Message); }

                                        }).ConfigureAwait(false);

                                    // The picture is taken out of the tile on the UI thread before it
                                    // is released, so the tile never paints a disposed image.
                                    customStateList[index].ApictureBox.BeginInvoke(() => ShowOnTile(customStateList[index].ApictureBox, null));
                                }
                            }
                        }
                    }
                    // Marks this camera's frame as drawn. break stops the search because each
                    // state appears once.
                    customStateList[index].drawed = true;
                    break;
                }



            }


        }


        #endregion


    }
}
