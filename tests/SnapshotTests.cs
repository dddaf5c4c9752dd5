/*
 * Runs snapshot.exe as a child process with VIDEO_DEVICES and TMPDIR set to fresh random folders,
 * writes image files there as cameras, and checks the printed text and the saved snapshot.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

public class SnapshotTests
{
    private string cameras = Folder(), temp = Folder();

    private static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    /// <summary>
    /// Each camera is 32 by 16: the left half gets the brush, and the right half, x 16 to 31, stays
    /// transparent.
    /// </summary>
    private void Camera(string name, Brush left)
    {
        using (Bitmap image = new Bitmap(32, 16))
        {
            Graphics.FromImage(image).FillRectangle(left, 0, 0, 16, 16);
            image.Save(Path.Combine(cameras, name));
        }
    }

    private string Run(string args)
    {
        ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "snapshot.exe"), args) { UseShellExecute = false, RedirectStandardOutput = true };
        start.EnvironmentVariables["VIDEO_DEVICES"] = cameras;
        // TMPDIR points the child's temp path at this test's folder, so the snapshot can be found
        // there.
        start.EnvironmentVariables["TMPDIR"] = temp;
        return Process.Start(start).StandardOutput.ReadToEnd();
    }

    [Fact]
    public void NoArgumentsPrintsUsage()
    {
        Assert.StartsWith("Usage:", Run(""));
    }

    [Fact]
    public void DevicesListsCameras()
    {
        Assert.Equal("No video devices found.\n", Run("-devices"));
        Camera("b.png", Brushes.Blue);
        Camera("a.png", Brushes.Red);
        Assert.EndsWith($"\n[1] a\n    MonikerString: {cameras}/a.png\n[2] b\n    MonikerString: {cameras}/b.png\n", Run("-devices"));
    }

    [Fact]
    public void SnapshotSavesMirroredFrameInTemp()
    {
        Camera("a.png", Brushes.Red);
        Camera("b.png", Brushes.Blue);
        string path = Run("2").Replace("Snapshot saved to: ", "").Trim();
        Assert.Equal(temp, Path.GetDirectoryName(path));
        Bitmap snapshot = new Bitmap(path);
        // Camera 2 is b.png, blue on the left; mirrored, the blue moves right, so x 2 has little
        // blue and x 29 a lot.
        Assert.True(snapshot.GetPixel(2, 8).B < 50 && snapshot.GetPixel(29, 8).B > 200);
    }

    [Fact]
    public void BadIndexAndNoFrameAreAnswered()
    {
        Camera("a.png", Brushes.Red);
        File.WriteAllText(Path.Combine(cameras, "b.txt"), "");
        Assert.Equal("Invalid camera index. Must be 1 or higher.\n", Run("x"));
        Assert.Equal("Only 2 device(s) found. You requested: 3\n", Run("3"));
        // b.txt is listed as device 2 but can't be loaded as an image, so no frame arrives.
        Assert.Equal("Failed to capture frame.\n", Run("2"));
    }
}
