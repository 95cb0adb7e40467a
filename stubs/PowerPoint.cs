// A plain stand-in for PowerPoint's COM interop, which these machines lack: only the types and
// members that src/CreatePPT.cs calls. It keeps the slides in memory, and SaveAs writes them out
// as a plain-text listing instead of a real show file.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Office;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tests")]

namespace Office
{
    /// <summary>
    /// Only the order of these values matches Office. Here msoFalse is 0, msoTrue 1 and msoCTrue 2,
    /// while Office has msoTrue -1 and msoCTrue 1, so casting to or from int gives different
    /// numbers.
    /// </summary>
    public enum MsoTriState { msoFalse, msoTrue, msoCTrue }
}

namespace PowerPoint
{
    public enum PpWindowState { ppWindowMinimized }
    public enum PpSlideLayout { ppLayoutTitleOnly }
    public enum PpSaveAsFileType { ppSaveAsShow }
    public enum PpEntryEffect
    {
        ppEffectNone, ppEffectCoverRightUp, ppEffectRandomBarsVertical, ppEffectCoverLeftUp,
        ppEffectRandomBarsHorizontal, ppEffectRandom, ppEffectBoxIn, ppEffectSplitHorizontalIn,
        ppEffectZoomOutSlightly
    }

    public class Application
    {
        public MsoTriState Visible { get; set; }
        public PpWindowState WindowState { get; set; }
        public MsoTriState ShowWindowsInTaskbar { get; set; }
        public Presentations Presentations { get; } = new Presentations();

        // The instances started and not yet quit, as PowerPoint processes would be.
        internal static readonly List<Application> Running = new List<Application>();

        public Application()
        {
            Running.Add(this);
        }

        public void Quit()
        {
            foreach (_Presentation p in Presentations.Opened.ToArray()) p.Close();
            Running.Remove(this);
        }
    }

    public class ApplicationClass : Application { }

    public class Presentations
    {
        internal readonly List<_Presentation> Opened = new List<_Presentation>();

        /// <summary>
        /// The three MsoTriState arguments are ignored here. A missing file gives a
        /// FileNotFoundException, where PowerPoint raises a COMException.
        /// </summary>
        public _Presentation Open(string fileName, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("Template not found: " + fileName, fileName);
            _Presentation p = new _Presentation(this, fileName);
            Opened.Add(p);
            return p;
        }
    }

    public class _Presentation
    {
        readonly Presentations owner;
        readonly string template;
        public Slides Slides { get; } = new Slides();

        internal _Presentation(Presentations owner, string template)
        {
            this.owner = owner;
            this.template = template;
        }

        public void SaveAs(string fileName, PpSaveAsFileType fileFormat, MsoTriState embedFonts)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine(fileFormat + " template " + template);
            for (int i = 0; i < Slides.List.Count; i++)
            {
                _Slide s = Slides.List[i];
                SlideShowTransition t = s.SlideShowTransition;
                text.AppendLine("slide " + (i + 1) + " " + s.Layout + " title " + s.Shapes.Item(1).TextFrame.TextRange.Font.Size);
                foreach (Shape p in s.Shapes.List)
                    if (p.File != null)
                        text.AppendLine("picture " + p.File + " " + p.Left + "," + p.Top + " " + p.Width + "x" + p.Height);
                text.AppendLine("transition " + t.AdvanceOnTime + " " + t.AdvanceTime + " " + t.EntryEffect);
            }
            File.WriteAllText(fileName, text.ToString());
        }

        public void Close()
        {
            owner.Opened.Remove(this);
        }
    }

    public class Slides
    {
        internal readonly List<_Slide> List = new List<_Slide>();

        public _Slide Add(int index, PpSlideLayout layout)
        {
            _Slide s = new _Slide(layout);
            List.Insert(index - 1, s);
            return s;
        }

        public SlideRange Range(int index)
        {
            return new SlideRange(List[index - 1]);
        }
    }

    public class _Slide
    {
        internal readonly PpSlideLayout Layout;
        internal readonly SlideShowTransition SlideShowTransition = new SlideShowTransition();
        public Shapes Shapes { get; } = new Shapes();

        internal _Slide(PpSlideLayout layout)
        {
            Layout = layout;
            Shapes.List.Add(new Shape(null, 0, 0, 0, 0));
        }
    }

    public class SlideRange
    {
        public SlideShowTransition SlideShowTransition { get; }

        internal SlideRange(_Slide slide)
        {
            SlideShowTransition = slide.SlideShowTransition;
        }
    }

    public class SlideShowTransition
    {
        public MsoTriState AdvanceOnTime { get; set; }
        public float AdvanceTime { get; set; }
        public PpEntryEffect EntryEffect { get; set; }
    }

    public class Shapes
    {
        internal readonly List<Shape> List = new List<Shape>();

        public Shape Item(int index)
        {
            return List[index - 1];
        }

        public Shape AddPicture(string fileName, MsoTriState linkToFile, MsoTriState saveWithDocument, float left, float top, float width, float height)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("Picture not found: " + fileName, fileName);
            Shape s = new Shape(fileName, left, top, width, height);
            List.Add(s);
            return s;
        }
    }

    public class Shape
    {
        internal readonly string File;
        internal readonly float Left, Top, Width, Height;
        public TextFrame TextFrame { get; } = new TextFrame();

        internal Shape(string file, float left, float top, float width, float height)
        {
            File = file;
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
    }

    public class TextFrame
    {
        public TextRange TextRange { get; } = new TextRange();
    }

    public class TextRange
    {
        public Font Font { get; } = new Font();
    }

    public class Font
    {
        public float Size { get; set; }
    }
}
