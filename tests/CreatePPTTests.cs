using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using _ixtaroFactory.Manager;
using Xunit;

/// <summary>
/// Runs CreatePPT on images drawn here and reads the listing that the PowerPoint stand-in saves:
/// one line per slide, picture and transition.
/// </summary>
public class CreatePPTTests
{
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "createppt-tests");
    /// <summary>
    /// These are the senders that FinallyASlide is expected to raise for each picture, in this
    /// order, before it raises that picture's zero-based index.
    /// </summary>
    static readonly int[] Steps = { 100010, 100030, 100070, 100090, 100100 };

    static string Draw(int width, int height)
    {
        Directory.CreateDirectory(Dir);
        // The name comes from the size alone, so two images of the same size share one file and
        // the later one overwrites it.
        string path = Path.Combine(Dir, width + "x" + height + ".png");
        using (Bitmap image = new Bitmap(width, height))
        using (FileStream fs = new FileStream(path, FileMode.Create))
            image.Save(fs, ImageFormat.Png);
        return path;
    }

    static string Output()
    {
        string path = Path.Combine(Dir, "show.pps");
        // File.Delete does not throw when the file is absent. Clearing the old output lets a run
        // that saves nothing be seen through File.Exists.
        File.Delete(path);
        return path;
    }

    static CreatePPT NewShow()
    {
        // The test assembly may run from a shadow copy: the base directory is where it was built.
        return new CreatePPT { PPt_Template = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "config", "5dfly.pot") };
    }

    // "picture FILE LEFT,TOP WIDTHxHEIGHT" and "transition ONTIME TIME EFFECT", split at spaces.
    static string[][] Lines(string listing, string kind)
    {
        return File.ReadAllLines(listing).Select(l => l.Split(' ')).Where(l => l[0] == kind).ToArray();
    }

    static string[] Geometry(string listing)
    {
        return Lines(listing, "picture").Select(p => p[2] + " " + p[3]).ToArray();
    }

    [Fact]
    public void ShowPresentationPutsEachImageOnATimedSlide()
    {
        CreatePPT ppt = NewShow();
        List<int> raised = new List<int>();
        ppt.FinallyASlide += (sender, e) => raised.Add((int)sender);
        string output = Output();
        ppt.ShowPresentation(new[] { Draw(640, 480), Draw(1280, 960) }, output);

        // A 640x480 image is drawn at half the 720x540 slide and centred: (720-360)/2 = 180 and
        // (540-270)/2 = 135. A 1280x960 image fills the slide.
        Assert.Equal(new[] { "180,135 360x270", "0,0 720x540" }, Geometry(output));
        Assert.Equal(new[] { "msoTrue 3", "msoTrue 3" }, Lines(output, "transition").Select(t => t[1] + " " + t[2]));
        Assert.Equal(Steps.Concat(new[] { 0 }).Concat(Steps).Concat(new[] { 1 }), raised);
        Assert.True(ppt.finish);
    }

    [Fact]
    public void CloseStopsTheRunAtTheNextPictureAndSavesNothing()
    {
        CreatePPT ppt = NewShow();
        List<int> raised = new List<int>();
        ppt.FinallyASlide += (sender, e) =>
        {
            raised.Add((int)sender);
            // Closing on index 0 means the second picture must never be reached, so index 1 is
            // never raised.
            if ((int)sender == 0) ppt.Close();
        };
        string output = Output();
        string image = Draw(640, 480);
        ppt.ShowPresentation(new[] { image, image }, output);

        Assert.False(File.Exists(output));
        Assert.DoesNotContain(1, raised);
        Assert.True(ppt.finish);
    }

    [Fact]
    public void AFailedRunThrowsQuitsPowerPointAndStillFinishes()
    {
        CreatePPT ppt = new CreatePPT { PPt_Template = Path.Combine(Dir, "missing.pot") };

        Assert.Throws<FileNotFoundException>(() => ppt.ShowPresentation(new[] { Draw(640, 480) }, Output()));
        Assert.True(ppt.finish);

        // The second picture can't be read, once PowerPoint runs and a slide is added.
        string[] images = { Draw(640, 480), Path.Combine(Dir, "missing.png") };
        Assert.Throws<FileNotFoundException>(() => NewShow().ShowPresentation(images, Output()));
        Assert.Throws<FileNotFoundException>(() => NewShow().ShowPresentationZip(images, Output()));
        Assert.Empty(PowerPoint.Application.Running);
    }

    [Fact]
    public void ShowPresentationZipReducesOnlyImagesLargerThan1280x960()
    {
        CreatePPT ppt = NewShow();
        string output = Output();
        ppt.ShowPresentationZip(new[] { Draw(2560, 1920), Draw(640, 480) }, output);

        // The 2560x1920 image still fills the slide after reduction. The listing names the reduced
        // file, and that file must be a JPEG.
        Assert.Equal(new[] { "0,0 720x540", "180,135 360x270" }, Geometry(output));
        string reduced = Lines(output, "picture")[0][1];
        using (FileStream fs = new FileStream(reduced, FileMode.Open))
        using (Image image = Image.FromStream(fs))
            Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
    }

    [Fact]
    public void EveryEntryEffectCanBePicked()
    {
        string[] effectArray =
        {
            "ppEffectNone", "ppEffectCoverRightUp", "ppEffectRandomBarsVertical", "ppEffectCoverLeftUp",
            "ppEffectRandomBarsHorizontal", "ppEffectRandom", "ppEffectBoxIn", "ppEffectSplitHorizontalIn",
            "ppEffectZoomOutSlightly"
        };
        string output = Output();
        // Sixty slides give the effect pick enough draws that the last effect in the list is
        // expected to turn up at least once.
        NewShow().ShowPresentation(Enumerable.Repeat(Draw(640, 480), 60).ToArray(), output);

        string[] effects = Lines(output, "transition").Select(t => t[3]).ToArray();
        Assert.Equal(60, effects.Length);
        Assert.Contains("ppEffectZoomOutSlightly", effects);
        Assert.Empty(effects.Except(effectArray));
    }
}
