using System.Drawing;
using Xunit;

namespace cctv7.Tests
{
    public class DetectorTests
    {
        /// <summary>
        /// Red, green and blue are set equal, so any channel or grey measure gives the level
        /// itself.
        /// </summary>
        private static Bitmap Grey(params int[] levels)
        {
            var bitmap = new Bitmap(levels.Length, 1);
            for (int x = 0; x < levels.Length; x++)
                bitmap.SetPixel(x, 0, Color.FromArgb(levels[x], levels[x], levels[x]));
            return bitmap;
        }

        [Fact]
        public void SmdCountsPixelsChangedByMoreThanTheThresholdSinceThePreviousFrame()
        {
            var detector = new coreafactoryDetector();
            // The result is a percentage of pixels. In the next frame, two of four pixels change
            // by more than 15, which gives 50. The first frame has nothing to compare against and
            // gives 0.
            Assert.Equal(0, detector.ProcessFrameSMD(Grey(100, 100, 100, 100), 15));
            // 15 is not more than the threshold; 16 and 50 are.
            Assert.Equal(50, detector.ProcessFrameSMD(Grey(115, 116, 150, 100), 15));
            // Compared with the frame just before, not the first one.
            Assert.Equal(0, detector.ProcessFrameSMD(Grey(115, 116, 150, 100), 15));
        }

        [Fact]
        public void FormatIsTheMeanGreyDifferenceFromThePreviousFrame()
        {
            var detector = new coreafactoryDetector();
            Assert.Equal(0, detector.ProcessFrameMAE(Grey(0, 0, 0, 0), 1));
            // The mean of |100-0|, 0, 0 and 0 is 100/4 = 25. Going back to all zeros differs by
            // the same amount.
            Assert.Equal(25, detector.ProcessFrameMAE(Grey(100, 0, 0, 0), 1));
            Assert.Equal(25, detector.ProcessFrameMAE(Grey(0, 0, 0, 0), 1));
            // Every second pixel: 100 and 0 of the two sampled.
            Assert.Equal(50, detector.ProcessFrameMAE(Grey(100, 255, 0, 255), 2));
        }

        [Fact]
        public void RgbCompareTurnsFalseAfterFiveLowFramesInARow()
        {
            var detector = new coreafactoryDetector();
            // Five low frames in a row still return true; the sixth returns false. A bright frame
            // brings it back to true.
            Assert.True(detector.RGBCompare(Grey(0, 0)));
            for (int i = 0; i < 4; i++)
                Assert.True(detector.RGBCompare(Grey(0, 0)));
            Assert.False(detector.RGBCompare(Grey(0, 0)));
            Assert.True(detector.RGBCompare(Grey(200, 200)));
            Assert.True(detector.RGBCompare(Grey(200, 200)));
        }
    }
}
