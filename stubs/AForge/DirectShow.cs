// Stand-in for AForge.Video.DirectShow (a USB camera, a device): each sub-folder of the camera
// folder (env CCTV_CAMERAS, default stubs/cameras) is one camera, whose images play in name order
// in a loop on the camera's own thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string monikerString)
        {
            MonikerString = monikerString;
            Name = Path.GetFileName(monikerString);
        }

        public string Name { get; }
        public string MonikerString { get; }
    }

    public class FilterInfoCollection : IEnumerable
    {
        private readonly List<FilterInfo> filters = new List<FilterInfo>();

        /// <summary>
        /// In this stub the category is ignored and every sub-folder is listed, unlike AForge,
        /// which lists only devices of that category.
        /// </summary>
        public FilterInfoCollection(Guid category)
        {
            string folder = Environment.GetEnvironmentVariable("CCTV_CAMERAS") ?? Path.Combine("stubs", "cameras");
            if (Directory.Exists(folder))
                filters.AddRange(Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal).Select(d => new FilterInfo(d)));
        }

        public int Count => filters.Count;

        public FilterInfo this[int index] => filters[index];

        public IEnumerator GetEnumerator() => filters.GetEnumerator();
    }

    public class VideoCapabilities
    {
        internal VideoCapabilities(Size frameSize) { FrameSize = frameSize; }

        public Size FrameSize { get; }
        public int FrameRate => 30;
    }

    public class VideoCaptureDevice
    {
        private readonly string[] images;
        private Thread thread;
        private volatile bool stopping;

        public VideoCaptureDevice(string deviceMoniker)
        {
            images = Directory.GetFiles(deviceMoniker).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            Size size;
            // An empty camera folder makes this constructor throw in this stub, unlike AForge,
            // whose constructor only keeps the moniker.
            using (var first = new Bitmap(images[0]))
                size = first.Size;
            VideoCapabilities = new[] { new VideoCapabilities(size), new VideoCapabilities(new Size(size.Width / 2, size.Height / 2)) };
            SnapshotCapabilities = VideoCapabilities.Select(capability => new VideoCapabilities(capability.FrameSize)).ToArray();
        }

        public event NewFrameEventHandler NewFrame;

        public VideoCapabilities[] VideoCapabilities { get; }
        public VideoCapabilities[] SnapshotCapabilities { get; }
        public VideoCapabilities VideoResolution { get; set; }
        public VideoCapabilities SnapshotResolution { get; set; }
        public int DesiredFrameRate { get; set; }
        public int Brightness { get; set; }
        public int Contrast { get; set; }
        public bool IsRunning => thread != null && thread.IsAlive;

        public void Start()
        {
            if (IsRunning)
                return;
            stopping = false;
            thread = new Thread(Play) { IsBackground = true };
            thread.Start();
        }

        public void SignalToStop() => stopping = true;

        public void WaitForStop() => thread?.Join();

        private void Play()
        {
            for (int i = 0; !stopping; i = (i + 1) % images.Length)
            {
                using (var image = new Bitmap(images[i]))
                using (var frame = new Bitmap(image, (VideoResolution ?? VideoCapabilities[0]).FrameSize))
                    NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                Thread.Sleep(1000 / (DesiredFrameRate > 0 ? DesiredFrameRate : 10));
            }
        }
    }
}
