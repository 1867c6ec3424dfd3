using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.Office.Interop.PowerPoint;
using log4net;
using System.Reflection;
using Microsoft.Win32;
using System.Reflection.Emit;

namespace iNotePC_v3.ctl
{
    public class PowerPointControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Microsoft.Office.Interop.PowerPoint.Application powerPointApp;
        private Microsoft.Office.Interop.PowerPoint.Presentation presentation;
        private Control _hostControl;
        private IntPtr pptWindowHandle;

        // Win32 API
        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        private const int GWL_STYLE = -16;
        private const int HWND_TOP = 0;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_SHOWWINDOW = 0x0040;
        private const uint WS_MAXIMIZEBOX = 0x10000;
        private const uint WS_MINIMIZEBOX = 0x20000;
        private const uint WS_THICKFRAME = 0x40000;
        private const uint WS_BORDER = 0x800000;
        private const uint WS_SYSMENU = 0x80000;
        private const uint WS_OVERLAPPEDWINDOW = 0xCC0000;
        private const uint WS_CHILD = 0x40000000;
        private const uint WS_VISIBLE = 0x10000000;
        public event EventHandler NotifyCtrlReady;
        public event EventHandler DocumentOpened;

        private Microsoft.Office.Interop.PowerPoint.Application GetRunningPowerPointInstance()
        {
            try
            {
                foreach (Process process in Process.GetProcessesByName("POWERPNT"))
                {
                    if (process.MainWindowHandle != IntPtr.Zero)
                    {
                        // GetActiveObject returns the registered instance whichever process
                        // matched. The loop only checks that some PowerPoint has a main window,
                        // and it returns null when none does.
                        return (Microsoft.Office.Interop.PowerPoint.Application)Marshal.GetActiveObject("PowerPoint.Application");
                    }
                }
            }
            catch (COMException ex)
            {
                MessageBox.Show("Error Get PowerPoint App: " + ex.Message);
            }
            return null;
        }

        private IntPtr GetPowerPointAppHandle()
        {
            // 열린 프레젠테이션 창이 활성화된 PowerPoint 창의 핸들을 반환
            // hack code!!!! 어쨌거나, PowerPoint Interop 을 통해 window handle 을 획득해야 함
            // The handle comes from the PowerPoint instance in use, whose active window is the
            // presentation window activated just before. It is Zero when there is no instance.
            if (powerPointApp == null)
            {
                return IntPtr.Zero;
            }

            return new IntPtr(powerPointApp.HWND);
        }

        public void InitializePowerPoint(Panel hostControl)
        {
            try
            {
                powerPointApp = GetRunningPowerPointInstance();
                if (powerPointApp == null)
                {
                    // A new instance is made visible so it gets a main window that
                    // OpenPresentation can find and re-parent.
                    powerPointApp = new Microsoft.Office.Interop.PowerPoint.Application
                    {
                        Visible = Microsoft.Office.Core.MsoTriState.msoTrue
                    };
                }

                _hostControl = hostControl;

                // Raised only on success, and after _hostControl is set, so listeners can open a
                // file at once.
                NotifyCtrlReady?.Invoke(this, null);

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error initializing PowerPoint: " + ex.Message);
                return;
            }

        }

        /// <summary>
        /// Because this is async void, callers cannot await it or see its errors. DocumentOpened is
        /// the only completion signal. Open is called with Untitled set to false and WithWindow set
        /// to true.
        /// </summary>
        public async void OpenPresentation(string filePath, Microsoft.Office.Core.MsoTriState isReadOnly)
        {
            try
            {
                // PowerPoint.Presentation.Open 에 WithWindow 파라미터를 TRUE 로 설정하여 PPT 창을 띄우면 window handle 을 획득함.
                // 해당 핸들을 WPF 호스트 창의 자식 창으로 설정해야 함.
                presentation = powerPointApp.Presentations.Open(filePath, isReadOnly, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue);
                // Windows is a 1-based COM collection, so 1 is the first window.
                presentation?.Windows[1].Activate(); // Window 갱신이 일어나지 않아 activate 강제로 발생

                // PowerPoint.Presentation 에 window handle 을 획득하는 인터페이스가 없어. hack code!!
                pptWindowHandle = await Task.Run(() => GetPowerPointAppHandle());

                if (pptWindowHandle != IntPtr.Zero)
                {
                    // Set the PowerPoint window as a child of the WPF host control
                    SetParent(pptWindowHandle, _hostControl.Handle);
                    // WS_OVERLAPPEDWINDOW here is 0xCC0000: the 0xC00000 caption bits plus
                    // WS_SYSMENU 0x80000 and WS_THICKFRAME 0x40000. Clearing it strips the title
                    // bar and frame.
                    uint style = GetWindowLong(pptWindowHandle, GWL_STYLE);
                    // WS_SYSMENU 제거
                    // WS_MINIMIZEBOX 제거
                    // WS_MAXIMIZEBOX 제거
                    // WS_THICKFRAME 제거
                    // WS_BORDER 제거
                    // WS_OVERLAPPEDWINDOW 제거
                    // WS_CHILD 제거
                    // WS_VISIBLE 추가
                    style &= ~WS_MAXIMIZEBOX;
                    style &= ~WS_MINIMIZEBOX;
                    style &= ~WS_SYSMENU;
                    style &= ~WS_THICKFRAME;
                    style &= ~WS_BORDER;
                    style &= ~WS_OVERLAPPEDWINDOW;
                    style &= ~WS_CHILD;

                    style |= WS_VISIBLE;
                    SetWindowLong(pptWindowHandle, GWL_STYLE, style);
                    SetWindowPos(pptWindowHandle, IntPtr.Zero, 0, 0, _hostControl.Width, _hostControl.Height, SWP_NOZORDER | SWP_NOACTIVATE);

                    // Resize the PowerPoint window to fit the host control
                    _hostControl.Resize += (sender, args) =>
                    {
                        if ((pptWindowHandle != IntPtr.Zero) && (_hostControl.Width > 0 && _hostControl.Height > 0))
                        {
                            SetWindowPos(pptWindowHandle, IntPtr.Zero, 0, 0, _hostControl.Width, _hostControl.Height, SWP_NOZORDER | SWP_NOACTIVATE);
                        }
                    };
                }
                else
                {
                    // This reaches the catch below, so the error is logged and shown and
                    // DocumentOpened is not raised.
                    throw new InvalidOperationException("Failed to get PowerPoint window handle.");
                }

                DocumentOpened?.Invoke(this, null);

            }
            catch (Exception ex)
            {
                log.Error("Error opening presentation: " + ex.Message);
                MessageBox.Show("프레젠테이션을 열 수 없습니다. 프로세스 확인 후 다시 시도해주세요.");
            }

        }

        public Boolean IsOpened()
        {
            if (presentation == null)
            {
                return false;
            }

            return true;

        }

        public bool IsDirty()
        {
            try
            {
                //?. Null 조건부 연산자
                if (presentation?.Saved == Microsoft.Office.Core.MsoTriState.msoFalse)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                //예외가 발생한 경우 false 를 리턴하여 저장 강제
                MessageBox.Show("Error checking presentation state: " + ex.Message);

                return false;
            }

            return false;
        }

        public bool Save()
        {
            try
            {
                // With no presentation open this throws and is reported as false, the same as a
                // failed save.
                presentation.Save();
            }
            catch
            { return false; }

            return true;
        }

        public bool PrintOut()
        {
            try
            {
                presentation.PrintOut();

            }
            catch
            {
                return false;
            }
            return true;

        }

        public void ClosePresentation()
        {
            // Close the presentation
            if (presentation != null)
            {
                presentation.Close();
                // Clearing the field makes IsOpened return false and turns a repeated call into a
                // no-op.
                // The Office stand-in (stubs/Office) is no COM object: only a COM object is released.
                if (Marshal.IsComObject(presentation))
                    Marshal.ReleaseComObject(presentation);
                presentation = null;
            }
        }

        public void ClosePowerPointApp()
        {
            // Close PowerPoint
            if (powerPointApp != null)
            {
                // The instance may be one that was already running, so Quit is called only when it
                // holds no presentations. Otherwise only the field is cleared and PowerPoint keeps
                // running.
                if (powerPointApp.Presentations.Count == 0)
                {
                    try
                    {
                        powerPointApp.Quit();

                        if (Marshal.IsComObject(powerPointApp))
                            Marshal.ReleaseComObject(powerPointApp);
                        // This forces finalization of remaining COM wrappers that may still hold
                        // references to PowerPoint.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error closing PowerPoint: " + ex.Message);
                    }
                }
                powerPointApp = null;
            }
        }

        public void SetFocus()
        {
            // Ensure the host control has focus
            _hostControl?.Focus();

            presentation?.Windows[1].Activate(); // Window 갱신이 일어나지 않아 activate 강제로 발생

            if (pptWindowHandle != IntPtr.Zero)
            {
                // SWP_SHOWWINDOW re-shows the embedded window, and the size is reapplied from the
                // host.
                SetWindowPos(pptWindowHandle, (System.IntPtr)0, 0, 0, _hostControl.Width, _hostControl.Height, SWP_SHOWWINDOW | SWP_NOACTIVATE);
            }

        }

    }

}
