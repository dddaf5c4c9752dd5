/*
 * Lists DirectShow video input devices, or grabs one frame from a device chosen by a 1-based index
 * and saves it mirrored as a JPEG in the temp folder. Main starts the device and blocks on an
 * AutoResetEvent. The NewFrame handler runs on the capture thread, copies the first frame into a
 * shared static field and signals the event. Main then flips and saves that frame, stops the
 * device and disposes the bitmap.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

class Program
{
    /// <summary>
    /// Set once by the capture thread; Main reads it only after frameCaptured is signalled.
    /// </summary>
    private static Bitmap latestFrame = null;
    private static AutoResetEvent frameCaptured = new AutoResetEvent(false);

    static void Main(string[] args)
    {
        FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);

        // Handle -devices option
        if (args.Length > 0 && args[0] == "-devices")
        {
            if (videoDevices.Count == 0)
            {
                Console.WriteLine("No video devices found.");
                return;
            }

            Console.WriteLine("Available video devices:\n");
            for (int i = 0; i < videoDevices.Count; i++)
            {
                Console.WriteLine($"[{i + 1}] {videoDevices[i].Name}");
                Console.WriteLine($"    MonikerString: {videoDevices[i].MonikerString}");
            }
            return;
        }

        if (args.Length == 0)
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("  snapshot.exe -devices       # list camera devices");
            Console.WriteLine("  snapshot.exe <camera index> # take snapshot from camera (1-based index)");
            Console.WriteLine("\nExample:");
            Console.WriteLine("  snapshot.exe 1");
            return;
        }

        int index;
        // Example: "0" or "abc" stop here; "2" passes and, with three devices, selects
        // videoDevices[1].
        if (!int.TryParse(args[0], out index) || index < 1)
        {
            Console.WriteLine("Invalid camera index. Must be 1 or higher.");
            return;
        }

        if (videoDevices.Count == 0)
        {
            Console.WriteLine("No video devices found.");
            return;
        }

        if (index > videoDevices.Count)
        {
            Console.WriteLine($"Only {videoDevices.Count} device(s) found. You requested: {index}");
            return;
        }

        VideoCaptureDevice videoSource = new VideoCaptureDevice(videoDevices[index - 1].MonikerString);
        videoSource.NewFrame += Video_NewFrame;
        // Start returns at once; frames arrive on another thread through Video_NewFrame.
        videoSource.Start();

        // Wait up to 5 seconds for a frame
        if (frameCaptured.WaitOne(5000))
        {
            string filename = Path.Combine(Path.GetTempPath(), $"snapshot_{DateTime.Now:yyyyMMdd_HHmmss}.jpg");
            // Mirrors the image horizontally without rotating it.
            latestFrame.RotateFlip(RotateFlipType.RotateNoneFlipX);
            latestFrame.Save(filename, ImageFormat.Jpeg);
            Console.WriteLine($"Snapshot saved to: {filename}");
        }
        else
        {
            Console.WriteLine("Failed to capture frame.");
        }

        if (videoSource.IsRunning)
        {
            // Waiting for the stop ends the capture thread before the bitmap is disposed.
            videoSource.SignalToStop();
            videoSource.WaitForStop();
        }

        // Still null when no frame arrived within the timeout.
        latestFrame?.Dispose();
    }

    private static void Video_NewFrame(object sender, NewFrameEventArgs eventArgs)
    {
        // Only the first frame is kept; later frames are ignored.
        if (latestFrame == null)
        {
            latestFrame = (Bitmap)eventArgs.Frame.Clone();
            frameCaptured.Set();
        }
    }
}
