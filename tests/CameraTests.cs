using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AForge.Video.DirectShow;
using AForge.Vision.Motion;
using Xunit;

namespace cctv7.Tests
{
    /// <summary>
    /// Every test here drives the form2 the FormTest base supplies; the constructor starts each
    /// test without earlier output.
    /// </summary>
    public class CameraTests : FormTest
    {
        public CameraTests()
        {
            // Folders left by earlier tests are removed so that Saved sees only files this test
            // wrote. The Exists check matters because Directory.Delete throws on a folder that is
            // not there.
            foreach (string folder in new[] { "rec", "share", "imagedetect" })
            {
                if (Directory.Exists(Path.Combine(Ui.Folder, folder)))
                    Directory.Delete(Path.Combine(Ui.Folder, folder), true);
            }
        }

        /// <summary>
        /// Each stored frame is scaled to 160x120, the first size the test cameras list, so frames
        /// match the running camera's size.
        /// </summary>
        private static Bitmap Frame(string camera, int index) =>
            new Bitmap(new Bitmap($"{Environment.GetEnvironmentVariable("CCTV_CAMERAS")}/{camera}/frame{index}.png"), new Size(160, 120));

        // Stops the camera so that the test hands VideoSource_NewFrame its frames itself.
        private void StopCamera(object state) =>
            Ui.Run(() => (System.Threading.Tasks.Task)Ui.Call(form2, "disposeVideoSources", Ui.Get<int>(state, "deviceindex"))).Wait();

        // One frame as the camera thread delivers it, then the UI work it posted.
        private void Deliver(object state, Bitmap frame)
        {
            // The nested args type is built by reflection; its constructor takes the frame first,
            // then the camera state.
            object args = Activator.CreateInstance(typeof(Form2).GetNestedType("CustomNewFrameEventArgs"), frame, state);
            ((System.Threading.Tasks.Task)Ui.Call(form2, "VideoSource_NewFrame", null, args)).Wait();
            // This empty call runs on the UI thread after whatever the handler posted there, so
            // the tile reads that follow see the update.
            Ui.Run(() => { });
        }

        // The frame that is detected: every third one.
        private void DeliverDetected(object state, Bitmap frame)
        {
            // The counter is set to 2 so the frame delivered next is the third and therefore
            // detected. With the counter at 0, the first two deliveries leave the tile empty.
            Ui.Set(state, "fps", 2);
            Deliver(state, frame);
        }

        /// <summary>
        /// The image is cloned on the UI thread, so later frames cannot dispose or replace the copy
        /// being compared. The result is null while the tile holds no image.
        /// </summary>
        private Bitmap Tile(object state) => Ui.Run(() => (Bitmap)Ui.Get<PictureBox>(state, "ApictureBox").Image?.Clone());

        private static byte[] Pixels(Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                // Both bitmaps are saved as BMP with the same header, so equal arrays mean equal
                // size and equal pixels.
                bitmap.Save(memory, ImageFormat.Bmp);
                return memory.ToArray();
            }
        }

        private void AssertLabel(object state, Bitmap frame, string label)
        {
            // The expected tile is DrawTextToFit on the same frame and label at 320x240, so the
            // test checks both the label and the scaling.
            Bitmap expected = Ui.Run(() => (Bitmap)Ui.Call(form2, "DrawTextToFit", frame, label, new Size(320, 240)));
            Assert.Equal(Pixels(expected), Pixels(Tile(state)));
        }

        // Reads the size of each image the tile holds for some seconds, as its paint does; returns how often it held one.
        private static int Shown(PictureBox tile, int seconds)
        {
            int shown = 0;
            // Polls every 10 ms. Width on a disposed image throws ArgumentException, so a tile
            // that ever holds a released picture fails the test here.
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(10))
                shown += Ui.Run(() => tile.Image?.Width > 0 ? 1 : 0);
            return shown;
        }

        /// <summary>
        /// A folder not yet created counts as holding no files, because GetFiles throws on a
        /// missing directory.
        /// </summary>
        private static string[] Saved(string folder, string pattern) =>
            Directory.Exists(Path.Combine(Ui.Folder, folder)) ? Directory.GetFiles(Path.Combine(Ui.Folder, folder), pattern) : new string[0];

        [Fact]
        public void CamerasAreListedOnEachDropDownAndAnEmptyFolderIsLogged()
        {
            // The list is cleared first, so the count of 2 comes from the drop-down handler alone:
            // one item for each of cam1_moving and cam2_still.
            Ui.Run(() => Control<ComboBox>("comboBox1").Items.Clear());
            Ui.Raise(form2, "comboBox1_DropDown");
            Assert.Equal(2, Ui.Run(() => Control<ComboBox>("comboBox1").Items.Count));

            string cameras = Environment.GetEnvironmentVariable("CCTV_CAMERAS");
            string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cctv-no-cameras")).FullName;
            Environment.SetEnvironmentVariable("CCTV_CAMERAS", empty);
            try
            {
                Ui.Raise(form2, "comboBox1_DropDown");
                Assert.Contains("No video devices found.", Ui.Text(form2));
                Assert.Equal(0, Ui.Run(() => Control<ComboBox>("comboBox1").Items.Count));
            }
            finally
            {
                // This is restored in finally so that later tests still find the cameras when an
                // assertion above fails.
                Environment.SetEnvironmentVariable("CCTV_CAMERAS", cameras);
            }
        }

        [Fact]
        public void ChoosingACameraListsItsResolutions()
        {
            Ui.Run(() => Control<ComboBox>("comboBox1").SelectedIndex = 1);
            Assert.Equal(new[] { "160x120", "80x60" }, Ui.Run(() => Control<ComboBox>("comboBox2").Items.Cast<string>().ToArray()));
        }

        [Fact]
        public void ChoosingAResolutionAddsTheCameraOnce()
        {
            // Resolution index 1 is the 80-wide size, as the VideoSource check below confirms.
            object state = Ui.AddCamera(form2, 1, 1);
            PictureBox tile = Ui.Get<PictureBox>(state, "ApictureBox");
            Assert.Equal("cctv1", Ui.Run(() => tile.Name));
            // The tag holds the destination folders, each ending in a backslash and joined by %.
            Assert.Equal(@"rec\%share\", Ui.Run(() => tile.Tag));
            Assert.Equal(new object[] { "cctv1" }, Ui.Run(() => Control<ComboBox>("CCTVLISTCOMBOBOX").Items.Cast<object>().ToArray()));
            Assert.Equal(1, Ui.Get<int>(form2, "selectedcameraresindex"));
            Assert.True(Ui.WaitFor(() => tile.Image != null));
            Assert.Equal(80, Ui.Get<VideoCaptureDevice>(state, "VideoSource").VideoResolution.FrameSize.Width);

            // Choosing the same camera again through the combo boxes must not add a second state.
            // The wait gives the selection handlers time to act before the count is read.
            Ui.Run(() => Control<ComboBox>("comboBox1").Items.AddRange(new object[] { "cam1_moving", "cam2_still" }));
            Ui.Run(() => Control<ComboBox>("comboBox1").SelectedIndex = 1);
            Ui.Run(() => Control<ComboBox>("comboBox2").SelectedIndex = 0);
            Thread.Sleep(300);
            Assert.Equal(1, Ui.Run(() => Ui.Get<IList>(form2, "customStateList").Count));

            // A second camera takes the next number in its tile name.
            object second = Ui.AddCamera(form2, 0, 0);
            Assert.Equal("cctv2", Ui.Run(() => Ui.Get<PictureBox>(second, "ApictureBox").Name));
        }

        [Fact]
        public void FramesFollowTheChosenResolutionAndFrameRate()
        {
            // The device values reach the form's controls from its own thread.
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                object state = Ui.AddCamera(form2, 0, 0);
                var source = Ui.Get<VideoCaptureDevice>(state, "VideoSource");
                Assert.True(Ui.WaitFor(() => Control<TextBox>("orgWidth").Text == "160" && source.DesiredFrameRate == 10));
                // Changing only the form's index field is enough for the device size and the text
                // boxes to follow.
                Ui.Set(form2, "selectedcameraresindex", 1);
                Assert.True(Ui.WaitFor(() => Control<TextBox>("orgWidth").Text == "80" && Control<TextBox>("orgHeight").Text == "60"));
                Ui.Run(() => Control<TextBox>("wishfpstxt").Text = "5");
                Assert.True(Ui.WaitFor(() => source.DesiredFrameRate == 5));
                // orgfpstxt keeps the device's own rate; only DesiredFrameRate follows wishfpstxt.
                Assert.Equal("30", Ui.Run(() => Control<TextBox>("orgfpstxt").Text));
            }
            finally
            {
                // This static setting is reset in finally so it does not leak into other tests.
                System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
            }
        }

        [Theory]
        [InlineData(0, "detect motion RBGCompare 17")]
        [InlineData(1, "detect motion 17.5")]
        [InlineData(2, "detect motion 29.05")]
        [InlineData(3, "no motion 0")]
        public void EachSensorModeLabelsTheTile(int mode, string label)
        {
            object state = Ui.AddCamera(form2, 0, 0);
            // The camera is stopped first so that only the frames below reach the handler and the
            // detectors.
            StopCamera(state);
            // Fresh detectors make the first frame delivered here the reference, not a frame from
            // the live camera.
            Ui.Set(state, "AforgemotionDetector", new MotionDetector(new TwoFramesDifferenceDetector(), new MotionAreaHighlighting()));
            Ui.Set(state, "AmotionDetector", new coreafactoryDetector());
            Check("sensorcheck", true);
            Ui.Run(() => Control<ComboBox>("sensorcomboBox4").SelectedIndex = mode);

            DeliverDetected(state, Frame("cam1_moving", 0));
            // The first detected frame has nothing to compare against, so every mode labels it "no
            // motion 0".
            AssertLabel(state, Frame("cam1_moving", 0), "no motion 0");
            DeliverDetected(state, Frame("cam1_moving", 1));
            AssertLabel(state, Frame("cam1_moving", 1), label);
        }

        [Fact]
        public void AForgeModeKeepsItsReferenceFrameWhileNothingMoves()
        {
            object state = Ui.AddCamera(form2, 0, 0);
            StopCamera(state);
            Ui.Set(state, "AforgemotionDetector", new MotionDetector(new TwoFramesDifferenceDetector(), new MotionAreaHighlighting()));
            Check("sensorcheck", true);
            // A skip value of 20 is what puts 17 % below it and 25 % in its band of ten.
            Ui.Run(() => Control<TextBox>("updatebackgroundskiptxtbox").Text = "20");

            DeliverDetected(state, Frame("cam1_moving", 0));
            // After the first frame, intensity updating is skipped, so frame 0 stays the reference
            // for the next frames.
            Assert.True(Ui.Get<MotionDetector>(state, "AforgemotionDetector").SkipIntensityUpdating);
            DeliverDetected(state, Frame("cam1_moving", 0));
            // Still compared with frame 0: 17 % moved, at or below the skip value, so updating resumes.
            DeliverDetected(state, Frame("cam1_moving", 1));
            AssertLabel(state, Frame("cam1_moving", 1), "detect motion RBGCompare 17");
            Assert.False(Ui.Get<MotionDetector>(state, "AforgemotionDetector").SkipIntensityUpdating);
            // Frame 4 against frame 0 is 25 %, in the skip value's band of ten: shown without a label.
            DeliverDetected(state, Frame("cam1_moving", 4));
            AssertLabel(state, Frame("cam1_moving", 4), "");
        }

        [Fact]
        public void OnlyEveryThirdFrameIsDrawnAndTheFrameLimitDropsTheRest()
        {
            object state = Ui.AddCamera(form2, 1, 0);
            StopCamera(state);
            // timer2 is stopped so that only the explicit tick further down acts on the
            // frame-limit state.
            Ui.Run(() => Control<System.Windows.Forms.Timer>("timer2").Stop());
            // Starting from 0, the first two frames are not drawn and the third is.
            Ui.Set(state, "fps", 0);
            Deliver(state, Frame("cam2_still", 0));
            Assert.Null(Tile(state));
            Deliver(state, Frame("cam2_still", 0));
            Deliver(state, Frame("cam2_still", 0));
            Assert.NotNull(Tile(state));
            // The next frame clears the tile and releases the picture it held.
            Image drawn = Ui.Run(() => Ui.Get<PictureBox>(state, "ApictureBox").Image);
            Deliver(state, Frame("cam2_still", 0));
            Assert.Throws<ArgumentException>(() => drawn.Width);
            // With saving on, a frame that leaves the tile cleared has nothing to save.
            Check("settingcheck", true);
            Check("sensorcheck", true);
            Check("savepicturecheck", true);
            Deliver(state, Frame("cam2_still", 0));
            Assert.Empty(Saved("rec", "*"));
            // The counter is reset so the frame-limit check below starts from zero.
            Ui.Set(state, "fps", 0);

            // With a limit of one frame, the counter stops at 1 after two deliveries, so the
            // second frame is dropped before it is counted.
            Check("fpssettingcheck", true);
            Ui.Run(() => Control<TextBox>("fpscounttxt").Text = "1");
            Ui.Raise(form2, "timer2_Tick");
            Deliver(state, Frame("cam2_still", 0));
            Deliver(state, Frame("cam2_still", 0));
            Assert.Equal(1, Ui.Get<int>(state, "fps"));
        }

        [Theory]
        [InlineData("0")]
        [InlineData("5")]
        public void TheRunningCameraIsStillDrawnUnderTheFrameLimit(string limit)
        {
            PictureBox tile = Ui.Get<PictureBox>(Ui.AddCamera(form2, 1, 0), "ApictureBox");
            Type("fpscounttxt", limit);
            Check("fpssettingcheck", true);
            // The ticks let the timer apply the limit before the tile is watched. Even a limit of
            // 0 must not leave the running camera undrawn.
            Ticks(2);
            Assert.True(Shown(tile, 3) > 0);
        }

        [Fact]
        public void TheDateStampIsDrawnOnTheTile()
        {
            object state = Ui.AddCamera(form2, 1, 0);
            StopCamera(state);
            Check("addnowdatecheck", true);
            DeliverDetected(state, Frame("cam2_still", 0));
            Bitmap stamped = Tile(state);
            Bitmap plain = Ui.Run(() => (Bitmap)Ui.Call(form2, "DrawTextToFit", Frame("cam2_still", 0), "", new Size(320, 240)));
            // The date changes over time, so the test only checks that the stamp altered the
            // pixels.
            Assert.NotEqual(Pixels(plain), Pixels(stamped));
        }

        [Fact]
        public void PicturesAreSavedIntoEachDestinationOfTheTileWhichStaysPaintable()
        {
            Check("settingcheck", true);
            Check("sensorcheck", true);
            Check("savepicturecheck", true);
            // Every image the tile holds while pictures are saved can still be painted.
            Shown(Ui.Get<PictureBox>(Ui.AddCamera(form2, 0, 0), "ApictureBox"), 3);
            string day = DateTime.Now.ToString("yyyyMMdd");
            // Pictures go into a folder per day under each destination of the tile.
            Assert.True(Ui.WaitFor(() => Saved(Path.Combine("rec", day), "*.bmp").Any() && Saved(Path.Combine("share", day), "*.bmp").Any()));
            string saved = Saved(Path.Combine("rec", day), "*.bmp").First();
            // The tag's backslashes become underscores in the name: rec\%share\ gives rec_%share_.
            Assert.StartsWith("0 000rec_%share_ ", Path.GetFileName(saved));
            using (var picture = new Bitmap(saved))
                Assert.Equal(new Size(320, 240), picture.Size);
        }

        [Fact]
        public void PicturesAreForwardedAndFacesKeptWhenAsked()
        {
            Check("settingcheck", true);
            Check("sensorcheck", true);
            Check("drawfaceCheckbox", true);
            // The setting of 10 shows up as the "010 " prefix the waits below look for.
            Ui.Run(() => Control<TextBox>("settingmillsectxt").Text = "10");
            Ui.AddCamera(form2, 0, 0);
            Assert.True(Ui.WaitFor(() => Saved("share", "010 *.bmp").Any() && Saved("rec", "010 *.bmp").Any()));
            Assert.True(Ui.WaitFor(() => Saved("imagedetect", "*face_detected.bmp").Any()));

            // The forwarded picture is one of its own: the caller disposes the one it passed.
            Bitmap passed = Frame("cam1_moving", 0);
            Bitmap forwarded = ((System.Threading.Tasks.Task<Bitmap>)Ui.Call(form2, "DetectFace2", passed)).Result;
            passed.Dispose();
            // The width is read after the passed bitmap was disposed, so 160 comes from the
            // forwarded copy.
            Assert.Equal(160, forwarded.Width);
        }
    }
}
