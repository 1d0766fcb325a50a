/*
 * Processes each camera frame event for one camera state. It skips frames while the state's check
 * timer equals its interval, or while an earlier frame for the same state is still being handled.
 * Otherwise it draws an overlay on a copy of the frame, encodes it as JPEG and runs motion sensing
 * on the UI thread. The sensed value drives the picture box text, main preview refresh,
 * broadcasting, beeps, saving, adaptive resolution and FPS boosting, plus a timelapse save. The
 * state object from the event is also an entry of customStateList, so changes to either are seen
 * by both. Processing time is stored in Elapsedtime.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace cctv7
{
    public partial class Form2 : System.Windows.Forms.Form, ILoggable

    {
        /// <summary>
        /// This is async void, so callers do not wait for it. While the awaited saves run, drawed
        /// stays true, and frames for this state that arrive meanwhile are dropped.
        /// </summary>
        private async void TimerCam(object sender, CamFrameEventArgs args)
        {
            dynamic state = args.UserState;

            if (state.checktimer == state.checkinterval)
            {
            }
            else
            {
                int index = 0;
                string selval = "";

                try
                {


                    MemoryStream ms = null;
                    {
                        if (state.drawed)
                        {
                            return;
                        }
                        state.drawed = true;



                        // UI updates below go through the list entry at this index rather than
                        // through the dynamic state.
                        index = customStateList.IndexOf(state);
                        Stopwatch stopwatch = new Stopwatch();
                        stopwatch.Start();
                        state.checktimer = state.checkinterval;
                        state.count++;
                        {
                            ms = new MemoryStream();

                            Bitmap tempbmp, tempbmp2;
                            // Two clones are made. tempbmp gets the overlay and is saved,
                            // broadcast and shown in the normal preview. tempbmp2 has no overlay,
                            // is scaled when zoom is ready, and is shown only in sensed-preview
                            // mode.
                            tempbmp = (Bitmap)args.Frame.Clone();
                            tempbmp2 = (Bitmap)args.Frame.Clone();

                            {
                                tempbmp = informationdraw(tempbmp, state.VideoSource, index);
                            }
                            Rectangle selrect = selectedRectangle;


                            if (piczoomready)
                            {
                                tempbmp2 = ScaleImageToFitPictureBox(tempbmp2);
                            }




                            try
                            {
                                // The JPEG bytes in ms are what the saves write, and ms.Length
                                // gates broadcasting (over 100) and beep or save (over 1000). A
                                // failed encode leaves ms short, so those steps are skipped.
                                tempbmp.Save(ms, ImageFormat.Jpeg);
                            }
                            catch (Exception ex)
                            {
                                UpdateRichTextBox(ex.ToString());
                            }
                            float detection = 0f;
                            bool sensorbool = false;
                            // Sensor runs on the UI thread and writes detection through ref.
                            // Invoke blocks until it returns, so the captured locals are filled
                            // before they are read.
                            this.Invoke(new MethodInvoker(() =>
                            {

                                sensorbool = Sensor(tempbmp, this.VideoSource, ref detection, index);


                            }));
                            if (sensorbool)
                            {
                                int diffThreshold = 0;
                                this.Invoke(new MethodInvoker(() =>
                                {
                                    customStateList[index].detection = DiffChecker();



                                }));
                                // This overwrites the DiffChecker result, so the list entry ends
                                // up holding the value Sensor wrote.
                                customStateList[index].detection = detection;
                            }
                            {
                                string beep = customStateList[index].beep ? "beep" : "";
                                string saving = customStateList[index].save ? ": save" : "";
                                string boostfps = customStateList[index].wishfpscnt > 0 ? ": boost_fps" : "";
                                string broadcast = customStateList[index].broadcastbool ? ": broadcast" : "";
                                // For example, location "Door", detection 12.5, beep and save on
                                // gives "Door : 12.5 : " then a line break, then "beep : save"
                                // followed by two spaces.
                                string detectiontemp = customStateList[index].location + " : " + detection + " : " + "\r\n" + beep + " " + saving + " " + broadcast + " " + boostfps;
                                this.customStateList[index].ApictureBox.Invoke(new MethodInvoker(() =>
                                {

                                    this.customStateList[index].ApictureBox.detectioninfo = detectiontemp;
                                }));
                            }
                            {

                                // selval is the name of the picture box chosen for the main
                                // preview, read on the UI thread.
                                selval = "";
                                this.Invoke(new MethodInvoker(() =>
                                {
                                    selval = this.selectPictureBox();


                                    // This refresh happens regardless of the preview checkboxes.
                                    // The check below can refresh the same picture box a second
                                    // time.
                                    if (selval == customStateList[index].ApictureBox.Name)
                                    {
                                        mainpicrreload(tempbmp);
                                    }



                                }));

                                if (selval == state.ApictureBox.Name && previewcheckMain.Checked && !sensedpreviewcheckbox.Checked)
                                {
                                    mainpicrreload(tempbmp);
                                }

                                if (ms.Length > 100)
                                {
                                    if (broadcasting)
                                    {
                                        Broadcast(tempbmp, index);
                                    }
                                }
                                // An empty or non-numeric difflimit text sets no upper limit.
                                int difflimit = int.TryParse(difflimittxt.Text, out int limit) ? limit : int.MaxValue;
                                // Motion counts in either direction: the size of detection must
                                // exceed sensevalue. It must also stay below the difflimit text,
                                // which rejects oversized values in either direction.
                                if ((detection > sensevalue || detection * -1 > sensevalue)
                                    && difflimit > Math.Abs(detection))
                                {
                                    // In sensed-preview mode the main preview changes only on
                                    // motion, and it shows the frame without the overlay.
                                    if (selval == state.ApictureBox.Name && sensedpreviewcheckbox.Checked && previewcheckMain.Checked)
                                    {
                                        mainpicrreload(tempbmp2);
                                    }

                                    if (ms.Length > 1000)
                                    {
                                        if (checkbeep.Checked || state.beep)
                                        {
                                            Console.Beep();
                                        }

                                        // Saving needs the save checkbox, SensedsavingBool, and
                                        // either a true Sensor result or the state's own save
                                        // flag.
                                        if (checksave.Checked && SensedsavingBool && (sensorbool || state.save))
                                        {
                                            bool result = await Sensedsaving(this, ms, state.location, state);
                                        }
                                    }

                                    if (AdaptiveResolutioncheckBox.Checked)
                                    {
                                        // changeresolution runs only while the video resolution
                                        // differs from the snapshot resolution. adaptivecnt counts
                                        // these calls.
                                        if (state.VideoSource.VideoResolution != state.VideoSource.SnapshotResolution)
                                        {
                                            changeresolution(state);
                                            {
                                                state.adaptivecnt++;
                                            }
                                        }
                                    }

                                    // Only the value 1 triggers boostfps. After that, detections
                                    // move the count 1→2→3→2→3 and so on, so the boost is not
                                    // repeated. A count of 0 is left alone.
                                    if (state.wishfpscnt == 1)
                                    {

                                        boostfps(state);

                                        state.wishfpscnt++;

                                    }
                                    else
                                    {
                                        if (state.wishfpscnt == 2)
                                        {

                                            {
                                                state.wishfpscnt++;
                                            }
                                        }
                                        else if (state.wishfpscnt > 2)
                                        {
                                            state.wishfpscnt = 2;
                                        }
                                    }
                                }

                            }



                            if (
                                ((TLrunningbool
                                    && TLcctvtxt.Text == state.ApictureBox.Name)
                                )
                            )
                            {
                                // When the target count is reached the move count restarts at 0
                                // and the JPEG is saved under the timelapse folder. For example,
                                // TLAIMCNT 10 with TLMOVCNT 10 saves and resets.
                                if (TLAIMCNT <= TLMOVCNT)
                                {

                                    TLMOVCNT = 0;

                                    bool result = await Sensedsaving(this, ms, (executablePathlocal + "\\" + TLfoldertxt.Text), state);



                                }
                            }

                        }

                        stopwatch.Stop();
                        // The time covers the awaited saves, because the stopwatch stops after
                        // them. Skipped frames leave Elapsedtime unchanged.
                        Elapsedtime = (int)(stopwatch.Elapsed.TotalMilliseconds);
                        stopwatch.Reset();

                    }

                }
                catch (Exception ex)
                {

                    UpdateRichTextBox(ex.ToString());

                }

                // This runs after normal completion and after a logged exception, so the next
                // frame for this state can be processed.
                state.drawed = (false);


            }
        }


    }



}
