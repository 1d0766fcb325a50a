using AForge.Video.DirectShow;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using static cctv7.Form1;

namespace cctv7
{
    public partial class Form2 : Form, ILoggable
    {
        private async Task TLSensing(FrameStateEventArgs args)//오픈피알 센싱
        {
            dynamic state = args.UserState;
            if (state.checktimer == state.checkinterval)
            { 
                return; 
            }
            int index = 0;
            try
            {
                // The drawed flag stops a second frame of the same feed from starting while an
                // earlier one is still being processed.
                if (state.drawed)
                {
                    return;
                }
                state.drawed = true;
                index = this.customStateList.IndexOf(state);
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                state.checktimer = state.checkinterval;
                state.count++;
                MemoryStream mstmp = new MemoryStream();
                Bitmap tempbmp;
                Bitmap tempbmp2;
                tempbmp = (Bitmap)args.Frame.Clone();
                // This second copy keeps no overlay and is what the main preview shows on motion.
                tempbmp2 = (Bitmap)args.Frame.Clone();
                tempbmp = informationdraw(tempbmp, state.VideoSource, index);//기능에서 감지여부까지 체크
                if (this.piczoomready == true)
                {
                    tempbmp2 = ScaleImageToFitPictureBox(tempbmp2);
                }
                try
                {
                    // The JPEG bytes are used for the size checks and for saving. If encoding
                    // fails, the stream stays short and the broadcast and save steps are skipped.
                    tempbmp.Save(mstmp, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                catch (Exception ex)
                {
                    UpdateRichTextBox(ex.ToString());
                }
                float detection = 0;
                bool sensorbool = false;
                this.Invoke((MethodInvoker)(() =>
                {
                    sensorbool = this.sensor(tempbmp, this.customStateList[index].VideoResolution);
                }));
                //동작감지
                if (sensorbool)
                {
                    int diffThreshold = 0;
                    this.Invoke((MethodInvoker)(() =>
                    {
                        detection = this.Sensedsaving(this.customStateList[index].VideoResolution, diffThreshold);
                    }));
                    this.customStateList[index].detection = detection;
                }
                //동작감지
                String beepstr = this.customStateList[index].beep == true ? "beep" : "";
                String savestr = this.customStateList[index].save == true ? ": save" : "";
                String fpsstr = this.customStateList[index].wishfpscnt > 0 ? ": boost_fps" : "";
                String brdstr = this.customStateList[index].broadcastbool == true ? ": broadcast" : "";
                String detectiontemp = this.customStateList[index].location + " : " + detection.ToString() + " : \r\n" + beepstr + " " + savestr + " " + brdstr + " " + fpsstr;
                this.customStateList[index].ApictureBox.Invoke((MethodInvoker)(() =>
                {
                    this.customStateList[index].ApictureBox.BackColor = Color.FromArgb(180, 227, 0, 27);
                    this.customStateList[index].numlabel.Text = detectiontemp;
                }));
                string selval = "";
                this.Invoke((MethodInvoker)(() =>
                {
                    selval = this.selectPictureBox();
                }));
                //본체 라이브에서 적용
                if (selval == state.ApictureBox.Name && this.previewcheckMain.Checked == true && this.sensedpreviewcheckbox.Checked == false)
                {
                    mainpicrreload(tempbmp);
                }
              
                if (mstmp.Length > 100 && this.broadcasting==true)
                {
                    this.Broadcast(tempbmp, index);
                }

                // Text that is not a number sets no upper limit.
                int diffValue = int.TryParse(this.difflimittxt.Text, out int limit) ? limit : int.MaxValue;
                // The size of detection has to exceed sensevalue and stay below the upper limit.
                // With sensevalue 5 and difflimit 50, 12 and -12 pass, 60 and -60 fail.
                if ((detection > this.sensevalue || -1 * detection > this.sensevalue) && diffValue > Math.Abs(detection))
                {
                    if (selval == state.ApictureBox.Name && this.sensedpreviewcheckbox.Checked == true && this.previewcheckMain.Checked == true)
                    {//동작감지일때
                        mainpicrreload(tempbmp2);
                    }
                    if (mstmp.Length > 1000)
                    {
                        if (this.checkbeep.Checked || state.beep)
                        {
                            Console.Beep();
                        }
                        if (this.checksave.Checked == true && this.SensedsavingBool == true && (sensorbool || state.save))
                        {
                            bool saveresult = await Sensedsaving(mstmp, state.location, state);
                        }
                    }
                    if (this.AdaptiveResolutioncheckBox.Checked == true)//실시간으로 변경해서 쓰는거
                    {
                        if (state.VideoSource.VideoResolution != state.VideoSource.SnapshotResolution)
                        {
                            this.changeresolution(state);
                            state.adaptivecnt++;
                        }
                    }
                    // At 1 the feed gets one boost and moves to 2, and from then on it cycles
                    // between 2 and 3. At 0 it is never touched here.
                    if (state.wishfpscnt == 1)
                    {
                        //부스트 fps
                        this.boostfps(state);
                        state.wishfpscnt++;
                    }
                    else if (state.wishfpscnt == 2)
                    {
                        state.wishfpscnt++;
                    }
                    else if (state.wishfpscnt > 2)
                    {
                        state.wishfpscnt = 2;
                    }
                }
                // TL켜졌으면
                if (this.TLrunningbool && this.TLcctvtxt.Text == state.ApictureBox.Name)
                {
                    // TL에 신호보냄
                    if (this.TLAIMCNT <= this.TLMOVCNT)
                    {
                        // Resetting TLMOVCNT to 0 restarts the count toward TLAIMCNT.
                        this.TLMOVCNT = 0;
                        bool tlresult = await Sensedsaving(mstmp, this.executablePathlocal + "\\" + this.TLfoldertxt.Text, state);
                    }
                }

                stopwatch.Stop();
                // This time includes any awaited saves.
                this.Elapsedtime = (int)(stopwatch.Elapsed.TotalMilliseconds);
                stopwatch.Reset();
            }
            catch (Exception ex)
            {
                UpdateRichTextBox(ex.ToString()); // 예외 발생 시 메시지 표시
            }
            // Clearing drawed sits after the catch so a failed frame still releases the feed, but
            // the early returns above skip it.
            state.drawed = false;
        }
    }
}
