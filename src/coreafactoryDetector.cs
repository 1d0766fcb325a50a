using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace cctv7
{
    /// <summary>
    /// Motion detector behind the sensor modes of VideoSource_NewFrame. Each method compares the
    /// frame with the one it saw before, which it keeps for itself.
    /// </summary>
    public class coreafactoryDetector
    {
        // Mean RGB difference below which a frame counts as unchanged for RGBCompare.
        private const double lowRgbDifference = 2.0;

        private byte[] smdPrevious;
        private byte[] formatPrevious;
        private byte[] rgbPrevious;
        private int lowCount;

        /// <summary>
        /// Percentage (0-100) of pixels whose grey level changed by more than the threshold.
        /// </summary>
        public float ProcessFrameSMD(Bitmap frame, float threshold)
        {
            byte[] grey = Grey(frame);
            byte[] previous = Keep(ref smdPrevious, grey);
            if (previous == null)
                return 0;
            int changed = 0;
            for (int i = 0; i < grey.Length; i++)
            {
                if (Math.Abs(grey[i] - previous[i]) > threshold)
                    changed++;
            }
            return changed * 100f / grey.Length;
        }

        /// <summary>
        /// Mean absolute grey difference (0-255), over every step-th pixel.
        /// </summary>
        public float ProcessFrameMAE(Bitmap frame, int step)
        {
            byte[] grey = Grey(frame);
            byte[] previous = Keep(ref formatPrevious, grey);
            if (previous == null)
                return 0;
            long sum = 0;
            int count = 0;
            for (int i = 0; i < grey.Length; i += Math.Max(1, step))
            {
                sum += Math.Abs(grey[i] - previous[i]);
                count++;
            }
            return (float)sum / count;
        }

        /// <summary>
        /// False once the mean RGB difference has stayed low five frames in a row, else true.
        /// </summary>
        public bool RGBCompare(Bitmap frame)
        {
            byte[] rgb = Rgb(frame);
            byte[] previous = Keep(ref rgbPrevious, rgb);
            if (previous == null)
                return true;
            long sum = 0;
            for (int i = 0; i < rgb.Length; i++)
                sum += Math.Abs(rgb[i] - previous[i]);
            if ((double)sum / rgb.Length < lowRgbDifference)
                lowCount++;
            else
                lowCount = 0;
            return lowCount < 5;
        }

        // Keeps this frame for the method's next call and gives the one it saw before, or null when
        // there is none of the same size.
        private static byte[] Keep(ref byte[] kept, byte[] frame)
        {
            byte[] previous = kept;
            kept = frame;
            return previous != null && previous.Length == frame.Length ? previous : null;
        }

        private static byte[] Rgb(Bitmap frame)
        {
            BitmapData data = frame.LockBits(new Rectangle(Point.Empty, frame.Size), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            byte[] rgb = new byte[frame.Width * frame.Height * 3];
            for (int y = 0; y < frame.Height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, rgb, y * frame.Width * 3, frame.Width * 3);
            frame.UnlockBits(data);
            return rgb;
        }

        private static byte[] Grey(Bitmap frame)
        {
            byte[] rgb = Rgb(frame);
            byte[] grey = new byte[rgb.Length / 3];
            for (int i = 0; i < grey.Length; i++)
                grey[i] = (byte)((rgb[3 * i] * 114 + rgb[3 * i + 1] * 587 + rgb[3 * i + 2] * 299) / 1000);
            return grey;
        }
    }
}
