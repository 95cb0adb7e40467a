using System;
using System.IO;
using System.Linq;
using _ixtaroFactory.Manager;

/// <summary>
/// Builds a show from images on the default template: example [-zip] output.pps image...
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        bool zip = args.Length > 0 && args[0] == "-zip";
        if (zip) args = args.Skip(1).ToArray();
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: example [-zip] output.pps image...");
            return 2;
        }
        string[] images = args.Skip(1).ToArray();
        CreatePPT ppt = new CreatePPT();
        // A sender below 100000 is a finished slide's index; 100000 and above are step codes.
        ppt.FinallyASlide += (sender, e) =>
        {
            if ((int)sender < 100000) Console.WriteLine("slide " + ((int)sender + 1) + " of " + images.Length + " done");
        };
        try
        {
            if (zip) ppt.ShowPresentationZip(images, args[0]);
            else ppt.ShowPresentation(images, args[0]);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
        Console.WriteLine("saved " + Path.GetFullPath(args[0]));
        return 0;
    }
}
