// Stand-in for the EDOffice ActiveX control (the office viewer of the note tabs: EDOfficeLib, and the AxEDOfficeLib
// wrapper that aximp makes of it): only the members i-Note PC calls. A plain WinForms control, so that it can be made
// and hosted without the ActiveX. It opens and saves the given file as it is, shows and edits nothing, checks no
// licence, and prints to the printer stand-in (a PDF in %TEMP%\iNote printer).
using System;
using System.Windows.Forms;
using OfficeStandIn;

namespace EDOfficeLib
{
    public enum WdPrintOutRange
    {
        wdPrintAllDocument = 0
    }
}

namespace AxEDOfficeLib
{
    public class AxEDOffice : Control
    {
        private OfficeFile document;

        public event EventHandler NotifyCtrlReady;
        public event EventHandler BeforeDocumentOpened;
        public event EventHandler DocumentOpened;
        public event EventHandler BeforeDocumentClosed;

        public string LicenseCode { get; set; }
        public string LicenseName { get; set; }

        // The control is ready once its window exists.
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            NotifyCtrlReady?.Invoke(this, EventArgs.Empty);
        }

        public object GetOcx() => IsHandleCreated ? this : null;

        // options as Excel's Workbooks.Open after the file name: the second is ReadOnly.
        public bool OpenExcel(string FileName, params object[] options)
        {
            BeforeDocumentOpened?.Invoke(this, EventArgs.Empty);
            document = new OfficeFile(FileName, options.Length > 1 && options[1] is true);
            DocumentOpened?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool IsOpened() => document != null;

        // Nothing edits the document here.
        public bool IsDirty() => false;

        public bool Save()
        {
            if (document == null || document.ReadOnly)
                return false;
            document.Save();
            return true;
        }

        public bool PrintOut(EDOfficeLib.WdPrintOutRange range)
        {
            document.Print();
            return true;
        }

        public void CloseDoc()
        {
            if (document == null)
                return;
            BeforeDocumentClosed?.Invoke(this, EventArgs.Empty);
            document = null;
        }

        public void ExitOfficeApp() => CloseDoc();

        public void SetAppFocus() => Focus();
    }
}
