// Stand-in for AForge.Vision.Motion: a two-frame difference detector whose changed pixels are
// highlighted on the frame.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Vision.Motion
{
    public class TwoFramesDifferenceDetector
    {
        private byte[] reference;

        private const int DifferenceThreshold = 15;

        internal bool[] MotionMask { get; private set; }

        // Fraction of pixels whose grey level differs from the reference frame by more than the
        // threshold; the first frame only becomes the reference.
        internal float ProcessFrame(byte[] grey, bool keepReference)
        {
            if (reference == null || reference.Length != grey.Length)
            {
                reference = grey;
                MotionMask = new bool[grey.Length];
                return 0;
            }
            // This stub applies no noise suppression, unlike AForge, whose detector by default
            // erodes the difference image before counting.
            int changed = 0;
            for (int i = 0; i < grey.Length; i++)
            {
                MotionMask[i] = Math.Abs(grey[i] - reference[i]) > DifferenceThreshold;
                if (MotionMask[i])
                    changed++;
            }
            if (!keepReference)
                reference = grey;
            return (float)changed / grey.Length;
        }
    }

    public class MotionAreaHighlighting
    {
        internal void ProcessFrame(Bitmap frame, bool[] mask)
        {
            var data = frame.LockBits(new Rectangle(Point.Empty, frame.Size), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            var bytes = new byte[data.Stride * frame.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            for (int y = 0; y < frame.Height; y++)
                for (int x = (y % 2); x < frame.Width; x += 2)
                    if (mask[y * frame.Width + x])
                    {
                        int p = y * data.Stride + x * 3;
                        bytes[p] = 0;
                        bytes[p + 1] = 0;
                        bytes[p + 2] = 255;
                    }
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            frame.UnlockBits(data);
        }
    }

    public class MotionDetector
    {
        private readonly TwoFramesDifferenceDetector detector;
        private readonly MotionAreaHighlighting processing;

        public MotionDetector(TwoFramesDifferenceDetector detector, MotionAreaHighlighting processing)
        {
            this.detector = detector;
            this.processing = processing;
        }

        // While set, the reference frame is kept instead of being replaced by each new frame.
        public bool SkipIntensityUpdating { get; set; }

        public float ProcessFrame(Bitmap frame)
        {
            var data = frame.LockBits(new Rectangle(Point.Empty, frame.Size), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            var bytes = new byte[data.Stride * frame.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            frame.UnlockBits(data);
            var grey = new byte[frame.Width * frame.Height];
            for (int y = 0; y < frame.Height; y++)
                for (int x = 0; x < frame.Width; x++)
                {
                    int p = y * data.Stride + x * 3;
                    grey[y * frame.Width + x] = (byte)((bytes[p] * 114 + bytes[p + 1] * 587 + bytes[p + 2] * 299) / 1000);
                }
            float motion = detector.ProcessFrame(grey, SkipIntensityUpdating);
            if (motion > 0)
                processing?.ProcessFrame(frame, detector.MotionMask);
            return motion;
        }
    }
}
