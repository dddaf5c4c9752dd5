// Stand-in for AForge.Video and AForge.Video.DirectShow: each file in the folder named by VIDEO_DEVICES is a camera showing its image.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public Bitmap Frame;
    }
}

namespace AForge.Video.DirectShow
{
    public enum FilterCategory { VideoInputDevice }

    public class FilterInfo
    {
        public string Name, MonikerString;
    }

    public class FilterInfoCollection
    {
        private FilterInfo[] devices;

        /// <summary>
        /// The category is ignored here, unlike AForge, which lists the DirectShow devices of that
        /// category.
        /// </summary>
        public FilterInfoCollection(FilterCategory category)
        {
            string folder = Environment.GetEnvironmentVariable("VIDEO_DEVICES");
            devices = (Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0])
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new FilterInfo { Name = Path.GetFileNameWithoutExtension(f), MonikerString = Path.GetFullPath(f) })
                .ToArray();
        }

        public int Count => devices.Length;

        public FilterInfo this[int index] => devices[index];
    }

    public class VideoCaptureDevice
    {
        private string file;
        private Thread thread;
        private ManualResetEvent stop = new ManualResetEvent(false);

        public event EventHandler<NewFrameEventArgs> NewFrame;

        public VideoCaptureDevice(string monikerString)
        {
            file = monikerString;
        }

        public bool IsRunning => thread != null && thread.IsAlive;

        public void Start()
        {
            stop.Reset();
            thread = new Thread(() =>
            {
                Bitmap image;
                try
                {
                    image = new Bitmap(file);
                }
                catch (ArgumentException)
                {
                    return;
                }
                // The same Bitmap goes out every 40 ms and is disposed only after stop, unlike
                // AForge, which disposes each frame once its handlers return.
                do
                    NewFrame?.Invoke(this, new NewFrameEventArgs { Frame = image });
                while (!stop.WaitOne(40));
                image.Dispose();
            });
            thread.Start();
        }

        public void SignalToStop()
        {
            stop.Set();
        }

        public void WaitForStop()
        {
            thread.Join();
        }
    }
}
