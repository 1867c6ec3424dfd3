// Stand-in for Adobe Reader's PDF ActiveX control (the PDF viewer of the note tabs: AcroPDFLib, and the AxAcroPDFLib
// wrapper that aximp makes of it): only the members i-Note PC calls. A plain WinForms control, so that it can be made
// and hosted without the ActiveX; it keeps the file it is given and draws nothing.
using System.ComponentModel;
using System.Windows.Forms;

namespace AcroPDFLib
{
    public interface IAcroAXDocShim
    {
        string src { get; set; }
        void setShowToolbar(bool On);
        void setPageMode(string pageMode);
        void setView(string viewMode);
        void setLayoutMode(string layoutMode);
    }
}

namespace AxAcroPDFLib
{
    public class AxAcroPDF : Control, ISupportInitialize
    {
        private readonly Document ocx = new Document();

        public AxHost.State OcxState { get; set; }

        // As AxHost: no object before the control's window exists.
        public object GetOcx() => IsHandleCreated ? ocx : null;

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }

        private class Document : AcroPDFLib.IAcroAXDocShim
        {
            public string src { get; set; }
            public void setShowToolbar(bool On) { }
            public void setPageMode(string pageMode) { }
            public void setView(string viewMode) { }
            public void setLayoutMode(string layoutMode) { }
        }
    }
}
