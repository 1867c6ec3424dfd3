/*
 * Runs Microsoft Word through Interop as a separate process and embeds its top-level window inside
 * a Windows Forms panel. InitializeWord starts a hidden Word application and raises
 * NotifyCtrlReady. OpenDocument then opens the file, makes Word visible, takes the main window of
 * the most recently started WINWORD process, removes its frame styles, reparents it into the
 * panel, keeps it sized to the panel, and raises DocumentOpened. IsDirty, Save and PrintOut act on
 * the opened document; CloseDocument and then CloseWordApp close it and release the COM objects.
 */
using iNotePC_v3;
using log4net;
using Microsoft.Office.Interop.Word;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace iNotePC_v3.ctl
{
    class WordControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Win32 API Declarations

        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
            int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Standard Win32 values: GWL_STYLE selects the window style for Get/SetWindowLong, the SWP
        /// flags control SetWindowPos, and the WS bits are the style flags cleared or set on the
        /// embedded Word window.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int HWND_TOP = 0;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_SHOWWINDOW = 0x0040;

        private const uint WS_MAXIMIZEBOX = 0x00010000;
        private const uint WS_MINIMIZEBOX = 0x00020000;
        private const uint WS_THICKFRAME = 0x00040000;
        private const uint WS_BORDER = 0x00800000;
        private const uint WS_SYSMENU = 0x00080000;
        private const uint WS_OVERLAPPEDWINDOW = 0x00CF0000;
        private const uint WS_CHILD = 0x40000000;
        private const uint WS_VISIBLE = 0x10000000;

        #endregion

        private Microsoft.Office.Interop.Word.Application wordApp = null;
        private Microsoft.Office.Interop.Word.Document document = null;
        /// <summary>
        /// The panel that becomes the parent of Word's window; its handle and size are read in
        /// OpenDocument, SetFocus and the resize handler.
        /// </summary>
        private Control _hostControl;
        /// <summary>
        /// Zero until OpenDocument finds Word's window; SetFocus and the resize handler skip all
        /// Win32 calls while it is zero.
        /// </summary>
        private IntPtr wordWindowHandle = IntPtr.Zero;

        public event EventHandler NotifyCtrlReady;
        public event EventHandler DocumentOpened;

        // 생성
        public void InitializeWord(System.Windows.Forms.Panel hostControl)
        {
            try
            {
                // Microsoft Word 실행
                wordApp = new Microsoft.Office.Interop.Word.Application();
                wordApp.Visible = false;  // Interop에서는 Visible 제어만

                // NotifyCtrlReady is raised synchronously below, so handlers must be attached
                // before this method is called. Any failure is shown in a message box and not
                // rethrown.
                _hostControl = hostControl;

                // ctl이 준비되었는지를 확인
                NotifyCtrlReady?.Invoke(this, null);
            }
            catch (System.Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Error initializing Word: " + e.Message);
            }
        }

        /// <summary>
        /// The handle lookup is by process name and start time, not by the Interop object, so
        /// another Word instance started later would be chosen instead; the result is zero when no
        /// WINWORD process exists or the newest has no main window yet.
        /// </summary>
        private IntPtr GetWordAppHandle()
        {
            // PowerPointControl 과 같은 방식: 가장 최근 실행된 Word 프로세스의 main window handle
            var latestWord = Process.GetProcessesByName("WINWORD").OrderByDescending(p => p.StartTime).FirstOrDefault();
            return latestWord == null ? IntPtr.Zero : latestWord.MainWindowHandle;
        }

        /**
         * Document 오픈: Word 창을 host panel 의 자식 창으로 설정
         */
        public async void OpenDocument(string filePath, Microsoft.Office.Core.MsoTriState isReadOnly)
        {
            try
            {
                // The open happens before Visible is set, so Word becomes visible with the
                // document already loaded.
                document = wordApp.Documents.Open(filePath, ReadOnly: isReadOnly == Microsoft.Office.Core.MsoTriState.msoTrue);
                wordApp.Visible = true;

                // The process enumeration runs on a worker thread; the method is async void, so
                // its caller regains control before the window is embedded and never sees
                // exceptions, which are handled by the catch below.
                wordWindowHandle = await Task.Run(() => GetWordAppHandle());
                if (wordWindowHandle == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Failed to get Word window handle.");
                }

                // The style is changed right after reparenting: clearing the overlapped-window
                // bits removes the caption, borders and system menu so Word looks like part of the
                // panel.
                SetParent(wordWindowHandle, _hostControl.Handle);
                uint style = GetWindowLong(wordWindowHandle, GWL_STYLE);
                style &= ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX | WS_SYSMENU | WS_THICKFRAME | WS_BORDER | WS_OVERLAPPEDWINDOW | WS_CHILD);
                style |= WS_VISIBLE;
                SetWindowLong(wordWindowHandle, GWL_STYLE, style);
                // Subscribed once per open and invoked at once, so the window fills the panel
                // straight away rather than waiting for the first resize.
                _hostControl.Resize += HostControl_Resize;
                HostControl_Resize(_hostControl, EventArgs.Empty);

                DocumentOpened?.Invoke(this, null);
            }
            catch (System.Exception ex)
            {
                log.Error("Error opening document: " + ex.Message);
                System.Windows.Forms.MessageBox.Show("문서를 열 수 없습니다. 프로세스 확인 후 다시 시도해주세요.");
            }
        }

        /// <summary>
        /// Besides focusing the panel it re-applies the window size and shows it without activating
        /// Word.
        /// </summary>
        public void SetFocus()
        {
            _hostControl?.Focus();

            if (wordWindowHandle != IntPtr.Zero)
            {
                SetWindowPos(wordWindowHandle, IntPtr.Zero, 0, 0, _hostControl.Width, _hostControl.Height, SWP_SHOWWINDOW | SWP_NOACTIVATE);
            }
        }

        /**
         * Document 오픈 여부 확인
         */
        public bool IsOpened()
        {
            return document != null;
        }

        /**
         * 수정 여부 확인
         */
        public bool IsDirty()
        {
            // Word's Saved flag is false after unsaved edits, so it is negated; with no document
            // the access throws and the user sees a message box and a false result.
            try
            {
                return !document.Saved;
            }
            catch (System.Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Error checking document state: " + e.Message);
                return false;
            }
        }

        /**
         * 저장
         */
        public bool Save()
        {
            // Saves to the document's current path; any failure, including no document being open,
            // is returned as false.
            try
            {
                document.Save();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /**
         * 출력
         */
        public bool PrintOut()
        {
            // Sends the document to the printer with Word's default print settings; any failure
            // returns false.
            try
            {
                document.PrintOut();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /**
         * 문서 닫기
         */
        public void CloseDocument()
        {
            if (document != null)
            {
                ((Microsoft.Office.Interop.Word._Document)document).Close();
                // Close must run before the COM reference is released, since the wrapper cannot be
                // used afterwards. Nulling the field makes IsOpened report false and turns a
                // second call into a no-op.
                // The Office stand-in (stubs/Office) is no COM object: only a COM object is released.
                if (Marshal.IsComObject(document))
                    Marshal.ReleaseComObject(document);
                document = null;
            }
        }

        /**
         * 앱 닫기
         */
        public void CloseWordApp()
        {
            // Quits the Word process and drops the reference; a second call does nothing because
            // the field is nulled.
            if (wordApp != null)
            {
                ((Microsoft.Office.Interop.Word._Application)wordApp).Quit();
                if (Marshal.IsComObject(wordApp))
                    Marshal.ReleaseComObject(wordApp);
                wordApp = null;
            }
        }

        /// <summary>
        /// Zero-sized panels, such as when minimized or not yet laid out, are skipped so Word's
        /// window is never shrunk to nothing.
        /// </summary>
        private void HostControl_Resize(object sender, EventArgs args)
        {
            if (wordWindowHandle != IntPtr.Zero && _hostControl.Width > 0 && _hostControl.Height > 0)
            {
                SetWindowPos(wordWindowHandle, IntPtr.Zero, 0, 0,
                    _hostControl.Width, _hostControl.Height,
                    SWP_NOZORDER | SWP_NOACTIVATE | SWP_SHOWWINDOW);
            }
        }
    }
}
