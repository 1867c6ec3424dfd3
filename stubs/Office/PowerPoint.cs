// Stand-in for Microsoft PowerPoint, driven through Microsoft.Office.Interop.PowerPoint: only the members i-Note PC
// calls. Presentations open and save the given file as it is; ExportAsFixedFormat writes a PDF; PrintOut hands the
// presentation to the printer stand-in (a PDF in %TEMP%\iNote printer). Visible and with a presentation opened in a
// window, PowerPoint shows its window (the process POWERPNT, showing the presentation's name) until Quit.
using System.Collections.Generic;
using Microsoft.Office.Core;
using OfficeStandIn;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpFixedFormatType
    {
        ppFixedFormatTypePDF = 2
    }

    public class Application
    {
        internal readonly OfficeWindow window = new OfficeWindow("POWERPNT");

        public Application() => Presentations = new Presentations(this);

        public MsoTriState Visible { get; set; } = MsoTriState.msoFalse;
        public Presentations Presentations { get; }
        public int HWND => window.Handle;

        public void Quit()
        {
            Presentations.open.Clear();
            window.Close();
        }
    }

    public class Presentations
    {
        private readonly Application application;
        internal readonly List<Presentation> open = new List<Presentation>();

        internal Presentations(Application application) => this.application = application;

        public int Count => open.Count;

        // PowerPointControl makes PowerPoint visible, then opens the presentation in a window.
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            var presentation = new Presentation(this, new OfficeFile(FileName, ReadOnly == MsoTriState.msoTrue), WithWindow == MsoTriState.msoTrue);
            open.Add(presentation);
            if (application.Visible == MsoTriState.msoTrue && WithWindow == MsoTriState.msoTrue)
                application.window.Show(FileName);
            return presentation;
        }
    }

    public class Presentation
    {
        private readonly Presentations presentations;
        private readonly OfficeFile file;

        internal Presentation(Presentations presentations, OfficeFile file, bool withWindow)
        {
            this.presentations = presentations;
            this.file = file;
            Windows = new DocumentWindows(withWindow ? 1 : 0);
        }

        public DocumentWindows Windows { get; }
        public MsoTriState Saved { get; set; } = MsoTriState.msoTrue;

        public void Save()
        {
            file.Save();
            Saved = MsoTriState.msoTrue;
        }

        public void PrintOut() => file.Print();

        public void Close() => presentations.open.Remove(this);

        public void ExportAsFixedFormat(string Path, PpFixedFormatType FixedFormatType) => OfficeFile.WritePdf(Path);
    }

    // Windows[1] is the first window (1-based, as in PowerPoint).
    public class DocumentWindows
    {
        private readonly List<DocumentWindow> windows = new List<DocumentWindow>();

        internal DocumentWindows(int count)
        {
            for (int i = 0; i < count; i++)
                windows.Add(new DocumentWindow());
        }

        public DocumentWindow this[int index] => windows[index - 1];
    }

    // The stand-in shows no window: activating one changes nothing.
    public class DocumentWindow
    {
        public void Activate() { }
    }
}
