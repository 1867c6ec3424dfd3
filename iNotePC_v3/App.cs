/*
 * Keeps the WPF application to a single running instance and sets up logging and a crash handler.
 * At startup a named system semaphore is opened. If it already existed, the new process lists the
 * top-level windows, restores and brings forward the running instance's window (found by title
 * prefix) or shows a warning, and then shuts itself down. Only the first instance registers the
 * unhandled-exception handler and logs its start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Text;
using System.Threading;
using System.Windows;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(App));
        /// <summary>
        /// This name is shared by every instance for the named semaphore, and processes using a
        /// different name would not detect each other.
        /// </summary>
        private const string ProgramID = "{D9C52C76-23CF-4339-9EFA-97AAC68DDBEE}";
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(App));
        private Semaphore semaphore;
        /// <summary>
        /// _EnumWindowCallback fills this during one EnumWindows pass, and SwitchToActiveInstance
        /// resets it before each pass so titles do not pile up.
        /// </summary>
        List<KeyValuePair<string, IntPtr>> allWindows = new List<KeyValuePair<string, IntPtr>>();

        /// <summary>
        /// EnumWindows calls this once per top-level window, and it records each window with a
        /// non-empty title, trimmed. Returning true keeps the enumeration going through all
        /// windows.
        /// </summary>
        private bool _EnumWindowCallback(IntPtr hWnd, IntPtr lParam)
        {
            if (Win32Interops.IsWindow(hWnd))
            {

                int length = Win32Interops.GetWindowTextLength(hWnd);
                if (length > 0)
                {
                    // The extra character leaves room for the terminating null that GetWindowText
                    // writes, so a 10-character title needs capacity 11.
                    var text = new StringBuilder(length + 1);

                    Win32Interops.GetWindowText(hWnd, text, text.Capacity);
                    string title = text.ToString().Trim();
                    allWindows.Add(new KeyValuePair<string, IntPtr>(title, hWnd));
                }
            }

            return true;
        }

        private void SwitchToActiveInstance()
        {
            //현재 실행중인 프로그램이 나의 프로그램을 어떻게 제어할 것인가 에 대한 방법이다.
            //계속 전진하되 상단에 보여질수 있도록 
            allWindows = new List<KeyValuePair<string, IntPtr>>();

            Win32Interops.EnumWindows(_EnumWindowCallback, IntPtr.Zero);

            // Only the first window whose title starts with the prefix is used, and if none
            // matches the user is warned instead.
            if (allWindows.Where(a => a.Key.StartsWith("전자연구노트 소프트웨어 i-Note PC v3.1")).Any())
            {
                var panardaWindow = allWindows.Where(a => a.Key.StartsWith("전자연구노트 소프트웨어 i-Note PC v3.1")).First();

                Win32Interops.WINDOWPLACEMENT placement = new Win32Interops.WINDOWPLACEMENT();
                if (Win32Interops.GetWindowPlacement(panardaWindow.Value, ref placement))
                {
                    if (placement.showCmd == Win32Interops.ShowWindowCommands.Minimized)
                    {
                        // When an application is minimized and we want to restore
                        // it, we need to specify SW_RESTORE
                        Win32Interops.ShowWindow(panardaWindow.Value, 9); // SW_RESTORE = 9
                    }
                }

                // Now bring the window to the foreground
                Win32Interops.SetForegroundWindow(panardaWindow.Value);
            }
            else
            {
                MessageBox.Show($"{iNotePC_v3.Properties.Resources.ApplicationDisplayName}가 이미 실행중입니다", "알림", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            //새로 실행된 이 프로그램을 종료한다. 
            Shutdown(0);
        }

        /// <summary>
        /// OnStartup() Method overrides.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            bool createNew;

            // The semaphore starts at count 0 with maximum 2 and is never acquired, because only
            // whether the name already existed matters. The field keeps a reference to it while
            // this process runs, so later launches see it.
            semaphore = new Semaphore(0, 2, ProgramID, out createNew);

            if (!createNew)
            {
                SwitchToActiveInstance();
                // Returning before base.OnStartup means the Startup event is not raised in the
                // duplicate process.
                return;
            }

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            logger.Info($"============= Started application ============");
            logger.Info($"Current Path = {System.IO.Directory.GetCurrentDirectory()}");

            base.OnStartup(e);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The handler does not stop the process ending when e.IsTerminating is true. It only
            // logs the error and shows the message and then the stack trace in two separate boxes.
            var exception = e.ExceptionObject as Exception;

            log.Error("UNHANDLED Exception ", exception);
            MessageBox.Show(exception.Message, "UNHANDLED");
            MessageBox.Show(exception.StackTrace, "UNHANDLED");
        }


        /// <summary>
        /// OnExit() Method overrides.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            // This forces exit code 0 whatever code was passed to Shutdown, before base.OnExit
            // raises the Exit event.
            e.ApplicationExitCode = 0;   //0 : Success
            base.OnExit(e);
        }
    }
}
