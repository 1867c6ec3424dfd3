/*
 * Shows one note file inside a WPF tab by hosting a Windows Forms viewer picked from the file
 * extension: Acrobat for PDF, WordControl for Word, PowerPointControl for PowerPoint, and the
 * EDOffice ActiveX for Excel and any other extension. The owner builds the tab, calls Prepare to
 * create and host the viewer, waits for OnOfficeControlReady, then calls OpenDocument; IsOpened,
 * IsDirty, Save, PrintDialog and SetFocus route to whichever viewer field is set. CloseDoc closes
 * the document, restores a renamed file, and releases the viewer, after which every viewer field
 * is null. A one-second timer polls the EDOffice or Acrobat control and reports a COM failure to
 * MainWindow as the program having exited.
 */
using AxEDOfficeLib;
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Threading;

namespace iNotePC_v3.ctl
{
    /// <summary>
    /// Each instance owns at most one viewer; which of the four viewer fields gets set depends only
    /// on fileTypeEnum, and the rest stay null.
    /// </summary>
    public class OfficeTabItem : TabItem
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private AxEDOfficeLib.AxEDOffice officeControl;
        private AxAcroPDFLib.AxAcroPDF _adobeReader;
        private PowerPointControl axPowerPoint;
        private WordControl axWord;
        /// <summary>
        /// Raised once the hosted viewer can accept OpenDocument: from Ctl_NotifyCtrlReady for the
        /// Office viewers, or posted from the Acrobat handle-created handler.
        /// </summary>
        public event EventHandler OnOfficeControlReady;

        /// <summary>
        /// Full path as passed in; OpenOfficeDocument may move the file on disk to a name one
        /// character shorter, and CloseDoc moves it back to this name.
        /// </summary>
        private readonly string currentFilename;
        private readonly string currentFileExtension;
        private readonly FileTypeEnum fileTypeEnum;
        /// <summary>
        /// The numeric tab id kept as text so it can be copied straight into HeaderData.TabIndex.
        /// </summary>
        public readonly string tabIndex;
        public readonly bool readOnlyDocument;
        private readonly MainWindow mainWindow;

        /// <summary>
        /// Polls the hosted control every second so a crashed or closed Office or Acrobat process
        /// is noticed.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        public OfficeTabItem(string filename, int tabId, bool openAsReadOnly, MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            this.readOnlyDocument = openAsReadOnly;
            this.tabIndex = tabId.ToString();
            this.currentFilename = filename;
            // The extension is lower-cased here, so "Report.XLSX" yields ".xlsx" and maps to
            // Excel; the comparisons below and in BuildHeaderData rely on this.
            this.currentFileExtension = Path.GetExtension(filename).ToLower();
            if (currentFileExtension == ".pptx" || currentFileExtension == ".ppt")
            {
                this.fileTypeEnum = FileTypeEnum.PowerPoint;
            }
            else if (currentFileExtension == ".xlsx" || currentFileExtension == ".xls")
            {
                this.fileTypeEnum = FileTypeEnum.Excel;
            }
            else if (currentFileExtension == ".docx" || currentFileExtension == ".doc")
            {
                this.fileTypeEnum = FileTypeEnum.Word;
            }
            else if (currentFileExtension == ".pdf")
            {
                this.fileTypeEnum = FileTypeEnum.PDF;
            }
            else
            {
                // Unknown extensions, and names with no extension (GetExtension returns ""),
                // become None, which Prepare still hosts in the EDOffice control.
                this.fileTypeEnum = FileTypeEnum.None;
            }

            // The timer starts ticking at construction, before any viewer exists; Timer_Tick copes
            // because both checked fields are still null.
            StartTimer();
        }

        private void StartTimer()
        {
            // Start below sets IsEnabled back to true, so the false assignment does not keep the
            // timer idle.
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.IsEnabled = false;
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Only the EDOffice and Acrobat controls are probed; on Word and PowerPoint tabs both
        /// fields stay null and a tick does nothing.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The result is ignored; the call only serves to provoke a COMException if the
                // out-of-process server has gone.
                this.officeControl?.IsDirty();
                if (this._adobeReader != null)
                {
                    log.Info("PDF state = " + this._adobeReader.OcxState?.ToString());
                    this._adobeReader.GetOcx();
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // A COM failure is taken as the hosting program having exited: polling stops so
                // MainWindow is told only once.
                timer.Stop();
                log.Error("error while testing tab", ex);
                mainWindow.OnOfficeProgramExited(this);
            }
            catch (System.Exception ex)
            {
                // Any other failure is logged and the timer keeps running, so the next tick probes
                // again.
                log.Error("error while testing tab", ex);
            }
        }

        public string HeaderTitle
        {
            get
            {
                // Throws if CurrentNoteInfo has not been assigned before the header is built.
                return this.CurrentNoteInfo.NoteTitle;
            }
        }

        /// <summary>
        /// Picks the tab icon from the lower-cased extension, e.g. ".pptx" gives the PowerPoint
        /// icon and ".txt" gives an empty path.
        /// </summary>
        public HeaderData BuildHeaderData()
        {
            return new HeaderData()
            {
                HeaderTitle = this.HeaderTitle,
                TabIndex = this.tabIndex,
                icon = this.currentFileExtension == ".doc" || this.currentFileExtension == ".docx" ? "/image/icon_note_word.png"
                : this.currentFileExtension == ".xls" || this.currentFileExtension == ".xlsx" ? "/image/icon_note_excel.png"
                : this.currentFileExtension == ".ppt" || this.currentFileExtension == ".pptx" ? "/image/icon_note_ppt.png"
                : this.currentFileExtension == ".pdf" ? "/image/icon_note_pdf.png" : ""
            };
        }

        public FileInfoClass CurrentFileInfo { get; set; }
        public UserInfoClass CurrentUserInfo { get; set; }
        public SignInfoClass CurrentSignInfo { get; set; }
        public InspectorInfoClass CurrentInspectorInfo { get; set; }
        public ProjectInfoClass CurrentProjectInfo { get; set; }
        public AppStatus appStatus { get; set; }
        public NoteInfoClass CurrentNoteInfo { get; set; }

        /// <summary>
        /// Must run before OpenDocument, since it creates the viewer object that OpenDocument and
        /// the other methods call into. If creating a viewer throws, a message is shown and the tab
        /// still gets an empty host, leaving the viewer field null.
        /// </summary>
        public void Prepare()
        {
            WindowsFormsHost host = new WindowsFormsHost();
            host.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            host.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

            if (this.fileTypeEnum == FileTypeEnum.PDF)
            {
                try
                {
                    this._adobeReader = new AxAcroPDFLib.AxAcroPDF();
                    ((System.ComponentModel.ISupportInitialize)(this._adobeReader)).BeginInit();
                    this._adobeReader.Dock = DockStyle.Fill;
                    this._adobeReader.Enabled = true;
                    this._adobeReader.Location = new System.Drawing.Point(0, 0);
                    this._adobeReader.Name = "pdfReader";
                    this._adobeReader.Visible = true;
                    ((System.ComponentModel.ISupportInitialize)(this._adobeReader)).EndInit();

                    // The Acrobat control raises no readiness event of its own; its window handle
                    // being created, once the host is shown, is used as the ready signal instead.
                    this._adobeReader.HandleCreated += new System.EventHandler(_adobeReader_HandleCreated);

                    host.Child = this._adobeReader;
                }
                catch (System.Exception ex)
                {
                    log.Error("error while creating acrobat ActiveX", ex);
                    System.Windows.Forms.MessageBox.Show("Acrobat Reader 를 사용할 수 없습니다");
                }
            }
            else if (this.fileTypeEnum == FileTypeEnum.PowerPoint)
            {
                try
                {
                    // Word and PowerPoint run as separate programs whose window is later
                    // reparented into this panel, so the panel rather than the controller is what
                    // the WPF host shows.
                    System.Windows.Forms.Panel hostControl = new System.Windows.Forms.Panel();

                    this.axPowerPoint = new PowerPointControl();
                    // Subscribed before InitializePowerPoint so that a ready notification raised
                    // during initialization is not missed.
                    this.axPowerPoint.NotifyCtrlReady += Ctl_NotifyCtrlReady;
                    this.axPowerPoint.DocumentOpened += OfficeControl_DocumentOpened;
                    this.axPowerPoint.InitializePowerPoint(hostControl);

                    host.Child = hostControl;
                }
                catch (System.Exception ex)
                {
                    log.Error("error while creating powerpoint app", ex);
                    System.Windows.Forms.MessageBox.Show("Office 를 사용할 수 없습니다");
                }
            }
            else if (this.fileTypeEnum == FileTypeEnum.Word)
            {
                try
                {
                    System.Windows.Forms.Panel hostControl = new System.Windows.Forms.Panel();

                    this.axWord = new WordControl();
                    // WordControl.InitializeWord raises NotifyCtrlReady synchronously, so this
                    // handler must be attached first; as a result OnOfficeControlReady fires
                    // before Content is assigned below.
                    this.axWord.NotifyCtrlReady += Ctl_NotifyCtrlReady;
                    this.axWord.DocumentOpened += OfficeControl_DocumentOpened;
                    this.axWord.InitializeWord(hostControl);

                    host.Child = hostControl;
                }
                catch (System.Exception ex)
                {
                    log.Error("error while creating word app", ex);
                    System.Windows.Forms.MessageBox.Show("Office 를 사용할 수 없습니다");
                }
            }
            else
            {
                try
                {
                    // Covers Excel and the None type; the license properties are set later in
                    // Ctl_NotifyCtrlReady, not here.
                    this.officeControl = new AxEDOfficeLib.AxEDOffice();
                    this.officeControl.NotifyCtrlReady += Ctl_NotifyCtrlReady;
                    this.officeControl.BeforeDocumentOpened += OfficeControl_BeforeDocumentOpened;
                    this.officeControl.DocumentOpened += OfficeControl_DocumentOpened;
                    this.officeControl.BeforeDocumentClosed += OfficeControl_BeforeDocumentClosed;

                    host.Child = this.officeControl;
                }
                catch (System.Exception ex)
                {
                    log.Error("error while creating ActiveX", ex);
                    System.Windows.Forms.MessageBox.Show("Office 를 사용할 수 없습니다");
                }
            }

            this.Content = host;
        }

        /// <summary>
        /// Reuses the document-opened handler only to enable the poll timer, then posts the ready
        /// event through the dispatcher so listeners run after handle creation has finished.
        /// </summary>
        private void _adobeReader_HandleCreated(object sender, EventArgs e)
        {
            try
            {
                OfficeControl_DocumentOpened(this, null);

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.OnOfficeControlReady?.Invoke(this, null);
                }));
            }
            catch (System.Exception ex)
            {
                log.Error("error while initializing acrobat...", ex);
            }
        }

        private void OfficeControl_BeforeDocumentClosed(object sender, EventArgs e)
        {

        }
        private void OfficeControl_BeforeDocumentOpened(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Shared by all viewer types; makes sure the poll timer is running once a document is up.
        /// </summary>
        private void OfficeControl_DocumentOpened(object sender, EventArgs e)
        {
            this.timer.IsEnabled = true;
        }
        /// <summary>
        /// Runs for every viewer type, but only the EDOffice control needs license values, decoded
        /// from constant strings before any document is opened.
        /// </summary>
        private void Ctl_NotifyCtrlReady(object sender, EventArgs e)
        {
            if (this.officeControl != null)
            {
                this.officeControl.LicenseCode = BASE64Helper.Decode("TElDRU5TRV9DT0RF");
                this.officeControl.LicenseName = BASE64Helper.Decode("TElDRU5TRV9OQU1F");
            }

            this.OnOfficeControlReady?.Invoke(this, null);

            // Puts keyboard focus into the viewer right after the ready event, so an owner that
            // opens the document from that event sees it focused.
            SetFocus();
        }

        /**
         * open document
         */
        public bool OpenDocument()
        {
            // Logs the thread id because the ActiveX and COM viewers expect calls from the UI
            // thread that created them.
            log.Info("OpenDocument - " + Thread.CurrentThread.ManagedThreadId.ToString());
            if (string.IsNullOrEmpty(currentFilename))
            {
                return false;
            }

            // Every non-PDF type, including None, goes through OpenOfficeDocument, which returns
            // false for None.
            if (this.fileTypeEnum == FileTypeEnum.PDF)
            {
                return this.OpenAcrobatDocument();
            }
            else
            {
                return this.OpenOfficeDocument();
            }
        }

        /// <summary>
        /// Returns false when GetOcx yields no document object; any exception is logged and
        /// reported to the user through a message box posted to the dispatcher.
        /// </summary>
        private bool OpenAcrobatDocument()
        {
            try
            {
                var axObj = (AcroPDFLib.IAcroAXDocShim)this._adobeReader.GetOcx();
                log.Debug("Error Check ==> " + (axObj == null));

                if (axObj != null)
                {
                    axObj.setShowToolbar(false);
                    // Page mode "none" hides side panes and the toolbar is turned off, so only the
                    // page area is shown in the tab.
                    axObj.setPageMode("none");  // thumbnail 화면 숨김
                    axObj.setView("Fit");
                    axObj.setLayoutMode("SinglePage"); // 단일 페이지 모드
                    // Setting src is what loads the file; the view options are set first so the
                    // document appears with them applied.
                    axObj.src = currentFilename;

                    this._adobeReader.Focus();

                    return true;
                }
                else
                    return false;
            }
            catch (System.Exception ex)
            {
                log.Error("error while loading pdf document [" + currentFilename + "]", ex);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n" + ex.Message, "파일 열기 실패");
                }));
            }

            return false;
        }

        /// <summary>
        /// Set by OpenOfficeDocument when the file had to be renamed to a one-character-shorter
        /// extension; CloseDoc uses both fields to rename it back and then clears them.
        /// </summary>
        private bool fileExtensionAltered;
        private string correctedCurrentFilename;

        /// <summary>
        /// Before opening, it reconciles the on-disk name with the extension the content needs,
        /// then calls the viewer with a read-only flag. A true result means the open call returned
        /// without throwing; for Word, whose OpenDocument is async void, the window is embedded
        /// later.
        /// </summary>
        private bool OpenOfficeDocument()
        {
            string correctedExtensionFileName;

            try
            {
                // Drops a trailing "x" of any case: "memo.docx" gives "memo.doc", while "memo.doc"
                // is left unchanged.
                correctedExtensionFileName = this.currentFilename.Substring(0, this.currentFilename.Length - (this.currentFilename.EndsWith("x", StringComparison.CurrentCultureIgnoreCase) ? 1 : 0));

                // When the long-extension name is missing but the short one exists, the short file
                // is renamed to the long name so the checks below see a single file.
                if (OfficeHelper.IsExtendedExtension(this.currentFilename) && File.Exists(correctedExtensionFileName) && !File.Exists(this.currentFilename))
                {
                    File.Move(correctedExtensionFileName, this.currentFilename);
                }

                // True only when OfficeHelper.IsExtendedExtension accepts the name, the file
                // exists, and OfficeHelper.CheckFileIsZip rejects it; e.g. a "memo.xlsx" that
                // fails the zip check sets the flag.
                this.fileExtensionAltered = OfficeHelper.IsExtendedExtension(this.currentFilename) && File.Exists(this.currentFilename) && !OfficeHelper.CheckFileIsZip(this.currentFilename);

                // With the flag set, "memo.xlsx" becomes "memo.xls"; otherwise the name stays the
                // same and no move happens below.
                this.correctedCurrentFilename = this.currentFilename.Substring(0, this.currentFilename.Length - (this.fileExtensionAltered ? 1 : 0));

                if (this.correctedCurrentFilename != this.currentFilename)
                {
                    log.Debug("moving file [" + this.currentFilename + "] to [" + this.correctedCurrentFilename + "]");

                    // File.Move throws IOException if the target name already exists, which lands
                    // in the IOException handler and shows its message.
                    File.Move(this.currentFilename, this.correctedCurrentFilename);
                }

                log.Info("trying to open file [" + this.correctedCurrentFilename + "], readonly = " + this.readOnlyDocument + ", needExtensionSwap = " + this.fileExtensionAltered);

                if (!File.Exists(this.correctedCurrentFilename))
                {
                    throw new System.Exception("작업 파일을 찾을 수 없습니다");
                }

                // The None type is sent to the else branch, where its default case returns false,
                // so an unknown extension never reports success.
                if (this.readOnlyDocument && this.fileTypeEnum != FileTypeEnum.None)
                {
                    object readonlyFlag = true;

                    switch (this.fileTypeEnum)
                    {
                        case FileTypeEnum.Word:
                            axWord.OpenDocument(this.correctedCurrentFilename, Microsoft.Office.Core.MsoTriState.msoTrue);
                            break;
                        case FileTypeEnum.Excel:
                            // Only the third argument (read-only) is given; Missing.Value leaves
                            // every other optional parameter of the EDOffice Excel open call at
                            // its default.
                            officeControl.OpenExcel(this.correctedCurrentFilename
                                , System.Reflection.Missing.Value
                                , readonlyFlag
                                , System.Reflection.Missing.Value
                                , System.Reflection.Missing.Value
                                , System.Reflection.Missing.Value
                                , System.Reflection.Missing.Value
                                , System.Reflection.Missing.Value
                                , System.Reflection.Missing.Value
                                , System.Reflection.Missing.Value
                                , System.Reflection.Missing.Value
                                , System.Reflection.Missing.Value
                                , System.Reflection.Missing.Value);
                            break;
                        case FileTypeEnum.PowerPoint:
                            axPowerPoint.OpenPresentation(this.correctedCurrentFilename, Microsoft.Office.Core.MsoTriState.msoTrue);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (this.fileTypeEnum)
                    {
                        case FileTypeEnum.Word:
                            axWord.OpenDocument(this.correctedCurrentFilename, Microsoft.Office.Core.MsoTriState.msoFalse);
                            break;
                        case FileTypeEnum.Excel:
                            officeControl.OpenExcel(this.correctedCurrentFilename);
                            break;
                        case FileTypeEnum.PowerPoint:
                            axPowerPoint.OpenPresentation(this.correctedCurrentFilename, Microsoft.Office.Core.MsoTriState.msoFalse);
                            break;
                        default:
                            return false;
                    }
                }

                return true;
            }
            catch (IOException ex)
            {
                log.Error("error while open file [" + this.currentFilename + "]", ex);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n" + ex.Message, "파일 열기 실패");
                }));
            }
            catch (System.Exception ex)
            {
                log.Error("error while open file [" + this.currentFilename + "]", ex);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    System.Windows.Forms.MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
                }));
            }

            return false;
        }

        /// <summary>
        /// Any exception, including a null viewer after CloseDoc or a failed Prepare, is logged and
        /// answered with false.
        /// </summary>
        public bool IsOpened()
        {
            try
            {
                if (this.fileTypeEnum == FileTypeEnum.PDF)
                {
                    // A PDF counts as open when the Acrobat control has a non-empty src, which
                    // OpenAcrobatDocument sets.
                    return !string.IsNullOrEmpty(((AcroPDFLib.IAcroAXDocShim)this._adobeReader.GetOcx()).src);
                }
                else if (this.fileTypeEnum == FileTypeEnum.PowerPoint)
                {
                    return this.axPowerPoint.IsOpened();
                }
                else if (this.fileTypeEnum == FileTypeEnum.Word)
                {
                    return this.axWord.IsOpened();
                }
                else
                {
                    return this.officeControl.IsOpened();
                }
            }
            catch (System.Exception e)
            {
                log.Error("error while querying open", e);
            }
            return false;
        }

        /// <summary>
        /// PDFs are view-only and never dirty; errors are logged and reported as not dirty.
        /// </summary>
        public bool IsDirty()
        {
            try
            {
                if (this.fileTypeEnum == FileTypeEnum.PDF)
                {
                    return false;
                }
                else if (this.fileTypeEnum == FileTypeEnum.PowerPoint)
                {
                    return this.axPowerPoint.IsDirty();
                }
                else if (this.fileTypeEnum == FileTypeEnum.Word)
                {
                    return this.axWord.IsDirty();
                }
                else
                {
                    return this.officeControl.IsDirty();
                }
            }
            catch (System.Exception e)
            {
                log.Error("error while querying dirty", e);
            }
            return false;
        }

        /// <summary>
        /// A PDF reports success with nothing saved, while a read-only Office document reports
        /// failure. The EDOffice field is tested before the type, and if no viewer matches, for
        /// instance after a failed Prepare, the result stays false.
        /// </summary>
        public bool Save()
        {
            try
            {
                if (this.fileTypeEnum == FileTypeEnum.PDF)
                {
                    return true;
                }
                else if (this.readOnlyDocument)
                {
                    log.Info("readonly 문서는 저장 처리 안함");
                    return false;
                }
                else
                {
                    bool retVal = false;

                    if (this.officeControl != null)
                    {
                        retVal = this.officeControl.Save();
                    }
                    else if (this.fileTypeEnum == FileTypeEnum.PowerPoint)
                    {
                        retVal = this.axPowerPoint.Save();
                    }
                    else if (this.fileTypeEnum == FileTypeEnum.Word)
                    {
                        retVal = this.axWord.Save();
                    }

                    return retVal;
                }
            }
            catch (System.Exception e)
            {
                log.Error("error while saving", e);
            }
            return false;
        }


        /// <summary>
        /// PDF printing is not offered here and returns false; the EDOffice control prints the
        /// whole document.
        /// </summary>
        public bool PrintDialog()
        {
            try
            {
                if (this.fileTypeEnum == FileTypeEnum.PDF)
                {
                    return false;
                }
                else if (this.fileTypeEnum == FileTypeEnum.PowerPoint)
                {
                    return this.axPowerPoint.PrintOut();
                }
                else if (this.fileTypeEnum == FileTypeEnum.Word)
                {
                    return this.axWord.PrintOut();
                }
                else
                {
                    return this.officeControl.PrintOut(EDOfficeLib.WdPrintOutRange.wdPrintAllDocument);
                }
            }
            catch (System.Exception e)
            {
                log.Error("error while printdialog", e);
            }
            return false;
        }

        /// <summary>
        /// Tears down the viewer process or ActiveX control; the finally block nulls all four
        /// viewer fields whatever happened, so later calls on this tab fall into their catch blocks
        /// and return false.
        /// </summary>
        private void ExitOfficeApp()
        {
            try
            {
                if (this.fileTypeEnum == FileTypeEnum.PDF)
                {
                    // Acrobat is disabled and disposed only when it still has a document object;
                    // the field is nulled either way.
                    if (((AcroPDFLib.IAcroAXDocShim)this._adobeReader?.GetOcx()) != null)
                    {
                        this._adobeReader.Enabled = false;
                        this._adobeReader.Dispose();
                    }
                }
                else
                {
                    log.Info("leaving office-control from tabitem");
                    if (this.fileTypeEnum == FileTypeEnum.PowerPoint)
                    {
                        try
                        {
                            this.axPowerPoint.ClosePowerPointApp();
                        }
                        catch (System.Exception e)
                        {
                            log.Error("error while exiting ax", e);
                        }
                    }
                    else if (this.fileTypeEnum == FileTypeEnum.Word)
                    {
                        try
                        {
                            this.axWord.CloseWordApp();
                        }
                        catch (System.Exception e)
                        {
                            log.Error("error while exiting ax", e);
                        }
                    }
                    else
                    {
                        // Exit and Dispose are tried separately so the control is still disposed
                        // when exiting the Office program throws.
                        try
                        {
                            officeControl?.ExitOfficeApp();
                        }
                        catch (System.Exception e) { log.Error("error while exiting ax", e); }
                        finally
                        {
                            try
                            {
                                officeControl?.Dispose();
                            }
                            catch (System.Exception e) { log.Error("error while disposing", e); }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                log.Error("error while exit office", e);
            }
            finally
            {
                this.officeControl = null;
                this._adobeReader = null;
                this.axPowerPoint = null;
                this.axWord = null;
            }
        }

        /// <summary>
        /// Always returns false, whatever the outcome; callers cannot use the result as a success
        /// flag.
        /// </summary>
        public bool CloseDoc()
        {
            // Stopped first so the poll does not run against a control that is being torn down and
            // report that as a program exit.
            this.timer.Stop();

            try
            {
                if (this.fileTypeEnum != FileTypeEnum.PDF)
                {
                    if (this.fileTypeEnum == FileTypeEnum.PowerPoint)
                    {
                        try
                        {
                            this.axPowerPoint?.ClosePresentation();
                        }
                        catch (System.Exception e)
                        {
                            log.Error("error while close presentation", e);
                        }

                        // The rename back runs after the close attempt, so it acts on a file the
                        // Office program no longer has open; if Move throws, the outer catch logs
                        // it and the flags are left as they were.
                        if (this.fileExtensionAltered)
                        {
                            log.Info("파일명 원상 복귀 [" + this.correctedCurrentFilename + "] to [" + this.currentFilename + "]");

                            File.Move(this.correctedCurrentFilename, this.currentFilename);
                        }

                        // Reset so a repeated CloseDoc does not try to move the file a second
                        // time.
                        this.fileExtensionAltered = false;
                        this.correctedCurrentFilename = null;
                    }
                    else if (this.fileTypeEnum == FileTypeEnum.Word)
                    {
                        try
                        {
                            this.axWord?.CloseDocument();
                        }
                        catch (System.Exception e)
                        {
                            log.Error("error while close document", e);
                        }

                        if (this.fileExtensionAltered)
                        {
                            log.Info("파일명 원상 복귀 [" + this.correctedCurrentFilename + "] to [" + this.currentFilename + "]");

                            File.Move(this.correctedCurrentFilename, this.currentFilename);
                        }

                        this.fileExtensionAltered = false;
                        this.correctedCurrentFilename = null;
                    }
                    else
                    {
                        try
                        {
                            // Not null-conditional like the other branches; a null control throws
                            // here and the exception is only logged, so the rename below still
                            // runs.
                            officeControl.CloseDoc();
                        }
                        catch (System.Exception e)
                        {
                            log.Error("error while close edraw", e);
                        }

                        if (this.fileExtensionAltered)
                        {
                            log.Info("파일명 원상 복귀 [" + this.correctedCurrentFilename + "] to [" + this.currentFilename + "]");

                            File.Move(this.correctedCurrentFilename, this.currentFilename);
                        }

                        this.fileExtensionAltered = false;
                        this.correctedCurrentFilename = null;
                    }
                }
            }
            catch (System.Exception e)
            {
                log.Error("error while closeDoc", e);
            }

            // Runs even when closing or renaming failed, so the viewer is always released once
            // CloseDoc returns.
            this.ExitOfficeApp();

            return false;
        }

        /// <summary>
        /// Focuses whichever viewer is present, checking EDOffice first; for EDOffice it also
        /// requires a live OCX object. With no viewer, for example after CloseDoc, it does nothing.
        /// </summary>
        public void SetFocus()
        {
            if (this.officeControl != null)
            {
                if (this.officeControl.GetOcx() != null)
                {
                    this.officeControl.SetAppFocus();
                }
            }
            else if (this.axPowerPoint != null)
            {
                this.axPowerPoint?.SetFocus();
            }
            else if (this.axWord != null)
            {
                this.axWord?.SetFocus();
            }
        }
    }
}
