using System;
using System.Collections;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using Xunit;

namespace cctv7.Tests
{
    /// <summary>
    /// Every test adds device 0 at resolution 0, which becomes cctv1.
    /// </summary>
    public class TileTests : FormTest
    {
        private readonly object state;
        private readonly PictureBox tile;

        public TileTests()
        {
            state = Ui.AddCamera(form2, 0, 0);
            tile = Ui.Get<PictureBox>(state, "ApictureBox");
        }

        /// <summary>
        /// The field is re-read on each use, so it sees whatever device object the camera holds at
        /// that moment.
        /// </summary>
        private VideoCaptureDevice Source => Ui.Get<VideoCaptureDevice>(state, "VideoSource");

        private void Click(MouseButtons button) =>
            Ui.Run(() => Ui.Call(form2, "cctv_MouseClick", tile, new MouseEventArgs(button, 1, 5, 5, 0)));

        private void Menu(string item)
        {
            // The right click sets contextstate, the camera that the menu item handlers act on.
            Click(MouseButtons.Right);
            Ui.Raise(form2, item + "_Click");
        }

        [Fact]
        public void LeftClickSelectsTheCameraAndRightClickOpensItsMenu()
        {
            // The selection is cleared first, so the left click has to set it.
            Ui.Run(() => Control<ComboBox>("CCTVLISTCOMBOBOX").SelectedIndex = -1);
            Click(MouseButtons.Left);
            Assert.Equal("cctv1", Ui.Run(() => Control<ComboBox>("CCTVLISTCOMBOBOX").SelectedItem));
            Assert.Equal(@"rec\%share\", Ui.Get<string>(form2, "currentlocation"));

            Click(MouseButtons.Right);
            Assert.Same(state, Ui.Get(form2, "contextstate"));
            Assert.True(Ui.Run(() => Control<ContextMenuStrip>("contextMenuStrip1").Visible));
            Ui.Run(() => Control<ContextMenuStrip>("contextMenuStrip1").Close());
        }

        [Fact]
        public void ResetAndTestRestartTheCamera()
        {
            Menu("resetCameraToolStripMenuItem");
            Assert.True(Ui.WaitFor(() => Ui.Text(form2).Contains("cctv1 camera restarted") && Source.IsRunning));

            Menu("testbuttonToolStripMenuItem");
            // The test item toggles between the snapshot resolution and the first capability,
            // 160x120.
            Assert.True(Ui.WaitFor(() => Source.VideoResolution == Source.SnapshotResolution && Source.IsRunning));
            Menu("testbuttonToolStripMenuItem");
            Assert.True(Ui.WaitFor(() => Source.VideoResolution == Source.VideoCapabilities[0] && Ui.Text(form2).Contains("cctv1 resolution 160x120")));
        }

        [Fact]
        public void DismissStopsTheCameraAndRemovesItsTile()
        {
            Menu("cameraDismissToolStripMenuItem");
            Assert.True(Ui.WaitFor(() => Ui.Get<IList>(form2, "customStateList").Count == 0));
            Assert.False(Source.IsRunning);
            Assert.True(tile.IsDisposed);
            Assert.Equal(0, Ui.Run(() => Control<ComboBox>("CCTVLISTCOMBOBOX").Items.Count));

            // The dismissed camera is forgotten: a second dismiss without another right click
            // does nothing (before, it removed index -1 and threw).
            Ui.Raise(form2, "cameraDismissToolStripMenuItem_Click");
            // The pause gives a stray second dismiss time to act. "state.deviceindex" must appear
            // only once, from the first dismiss.
            System.Threading.Thread.Sleep(500);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Ui.Text(form2), "state.deviceindex"));
        }

        [Fact]
        public void BoostStartsTheBoostTimerAndTimer2BoostsAgain()
        {
            Menu("boostfpsToolStripMenuItem");
            Assert.Equal(1, Ui.Get<int>(state, "wishfpscnt"));
            Assert.True(Ui.Run(() => Control<System.Windows.Forms.Timer>("boosttimer3").Enabled));

            Ui.Run(() => Ui.Call(form2, "boostfps", state));
            Assert.Equal(30, Ui.Get<int>(state, "wishfps"));
            Ui.Set(state, "wishfpscnt", 6);
            Ui.Raise(form2, "timer2_Tick");
            // The countdown ended: boostfps ran again and turned the boost off.
            Assert.Equal(0, Ui.Get<int>(state, "wishfps"));

            Menu("boostfpsToolStripMenuItem");
            Assert.Equal(0, Ui.Get<int>(state, "wishfpscnt"));
        }

        [Fact]
        public void MenuSetsTimeLapseLocationAndToggles()
        {
            Menu("timeLapseSetToolStripMenuItem");
            Assert.Equal("cctv1", Ui.Run(() => Control<TextBox>("TLcctvtxt").Text));

            Type("locationtextBox", @"other\");
            Menu("locationToolStripMenuItem");
            Assert.Equal(@"other\", Ui.Get<string>(state, "location"));

            Menu("beepSetToolStripMenuItem");
            Menu("saveSetToolStripMenuItem");
            Menu("broadcastToolStripMenuItem");
            // Each item flips its flag: beep starts false, save true, broadcast false.
            Assert.True(Ui.Get<bool>(state, "beep"));
            Assert.False(Ui.Get<bool>(state, "save"));
            Assert.True(Ui.Get<bool>(state, "broadcastbool"));
            Menu("broadcastToolStripMenuItem");
            Assert.False(Ui.Get<bool>(state, "broadcastbool"));
        }

        [Theory]
        [InlineData("HorizonFormtoolStripMenuItem1")]
        [InlineData("close box")]
        public void HorizonFormStopsEverythingAndShowsForm1(string how)
        {
            if (how == "close box")
                Ui.Run(() => form2.Close());
            else
                Menu(how);
            Assert.True(Ui.WaitFor(() => form2.IsDisposed && form1.Visible));
            Assert.False(Source.IsRunning);
            Assert.True(tile.IsDisposed);
        }

        // timer2's tick as the timer raises it, the given number of times.
        private void Tick(int count)
        {
            for (int i = 0; i < count; i++)
                Ui.Raise(form2, "timer2_Tick");
        }

        // Stops the camera once it has sent a frame; the next tick clears the frames counted before.
        private void Stall()
        {
            Assert.True(Ui.WaitFor(() => Ui.Get<int>(state, "count") > 0));
            // The task is waited on from the test thread, leaving the UI thread free to run.
            Ui.Run(() => (Task)Ui.Call(form2, "disposeVideoSources", 0)).Wait();
            Tick(1);
        }

        [Fact]
        public void Timer2RestartsOnlyAStalledCameraAndRebootsOnlyWhenAsked()
        {
            // With devichk on and the camera running, six real ticks must not trigger a restart.
            Check("devichk", true);
            Ticks(6);
            Assert.DoesNotContain("camera restarted", Ui.Text(form2));
            Assert.Equal(0, Ui.Get<int>(state, "autorecoverycnt"));

            // The real timer is stopped so that each Tick call is the only tick.
            Ui.Run(() => Control<System.Windows.Forms.Timer>("timer2").Stop());
            Stall();
            // The restart comes on the fifth tick after the stall, not before.
            Tick(4);
            Assert.DoesNotContain("camera restarted", Ui.Text(form2));
            Tick(1);
            Assert.True(Ui.WaitFor(() => Ui.Text(form2).Contains("cctv1 camera restarted") && Source.IsRunning));

            Check("devichk", false);
            Stall();
            // With devichk off, errors count up instead. The 41st tick passes 40 and, without the
            // reboot flag, resets the count to 0.
            Tick(40);
            Assert.DoesNotContain("error count over 40", Ui.Text(form2));
            Tick(1);
            Assert.Contains("reset to 0 but not reboot", Ui.Text(form2));
            Assert.Equal(0, Ui.Get<int>(state, "autorecoverycnt"));

            Check("errorrebootcheckBox1", true);
            // Checking the box wrote autofix001. With the other two files present, the next 41
            // ticks from the reset count lead to a reboot.
            System.IO.File.WriteAllText(System.IO.Path.Combine(Ui.Folder, "config001"), "");
            System.IO.File.WriteAllText(System.IO.Path.Combine(Ui.Folder, "cctvset001"), "");
            Tick(41);
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains("shutdown /r /f /t 0")));
        }

        [Fact]
        public void MainPictureTakesTheTypedSizeAndBadTextIsLogged()
        {
            Type("mainpicwidthtxt", "120");
            Type("mainpicheighttxt", "90");
            Ui.Raise(form2, "mainpicresizebutton4_Click");
            // Mono's X11 driver reports the new height once the server has answered.
            Assert.True(Ui.WaitFor(() => Control<PictureBox>("pictureBox5").Size == new Size(120, 90)));

            Type("mainpicwidthtxt", "wide");
            Ui.Raise(form2, "mainpicresizebutton4_Click");
            Assert.Contains("FormatException", Ui.Text(form2));
            // A bad width leaves the previous size in place.
            Assert.Equal(new Size(120, 90), Ui.Run(() => Control<PictureBox>("pictureBox5").Size));
        }
    }
}
