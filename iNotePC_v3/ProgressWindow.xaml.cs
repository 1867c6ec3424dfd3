/*
 * Keeps a single shared progress window behind a lock. The Show methods create it only when none
 * exists and place it over the owner, DrawProgressWindow also sets its message, and
 * HideProgressWindow closes it and clears the field so the next call builds a new one.
 * GetWindowLeft and GetWindowTop supply the owner's on-screen position for the placement.
 */
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// ProgressWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This field holds the one live instance, or null when none exists; every read and write
        /// of it happens under progressWindowLock.
        /// </summary>
        private static ProgressWindow progressWindow = null;
        private static object progressWindowLock = new object();

        public static void ShowProgressWindow(Window owner)
        {
            lock (progressWindowLock)
            {
                if (progressWindow != null)
                {
                    return;
                }
                
                progressWindow = new ProgressWindow();
                progressWindow.Owner = owner;

                // Each owned window titled "ProgressWindow" is positioned and the shared instance
                // is shown. If no window matches, the field stays set, so later Show calls return
                // early until HideProgressWindow runs.
                foreach (Window win in owner.OwnedWindows)
                {
                    if (win.Title == "ProgressWindow")
                    {
                        // For example, an owner with Top 100 and ActualHeight 730 and a window
                        // with Height 200 give 100 + 110 + (730 - 130 - 200) / 2 = 410. An owner
                        // with Left 50 and ActualWidth 1400 and a window with Width 400 give 50 +
                        // (1400 - 400 - 400) / 2 = 350.
                        win.Top = (GetWindowTop(owner) + 110) + ((owner.ActualHeight - 130 - win.Height) / 2);
                        win.Left = GetWindowLeft(owner) + ((owner.ActualWidth - 400 - win.Width) / 2);
                        progressWindow.Show();
                    }
                }
            }
        }

        public static void ShowUpdateProgressWindow(Window owner)
        {
            lock (progressWindowLock)
            {
                if (progressWindow != null)
                {
                    return;
                }

                progressWindow = new ProgressWindow();
                progressWindow.Owner = owner;

                foreach (Window win in owner.OwnedWindows)
                {
                    if (win.Title == "ProgressWindow")
                    {
                        // This is plain centring: an owner with Top 100 and ActualHeight 730 and a
                        // window with Height 200 give 100 + (730 - 200) / 2 = 365.
                        win.Top = GetWindowTop(owner) + (owner.ActualHeight - win.Height) / 2;
                        win.Left = GetWindowLeft(owner) + (owner.ActualWidth - win.Width) / 2;
                        progressWindow.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the progress window with a message; centerOnOwner picks the plain centring of
        /// ShowUpdateProgressWindow instead of the offset one of ShowProgressWindow.
        /// </summary>
        public static void DrawProgressWindow(Window owner, string message, bool centerOnOwner)
        {
            // The message is set even when a window already existed and the Show call returned
            // early, so repeated calls only update the text.
            if (centerOnOwner) ShowUpdateProgressWindow(owner); else ShowProgressWindow(owner);
            lock (progressWindowLock)
            {
                if (progressWindow != null) progressWindow.txtMessage.Text = message;
            }
        }

        public static void HideProgressWindow()
        {
            lock (progressWindowLock)
            {
                if (progressWindow != null)
                {
                    // The owner is read before Close and activated afterwards to give it focus
                    // again.
                    Window mainWin = progressWindow.Owner;
                    progressWindow.Hide();
                    progressWindow.Close();
                    progressWindow = null;

                    mainWin.Activate();
                }
            }
        }

        public static double GetWindowLeft(Window window)
        {
            // While a window is maximized, Left and Top keep the restore position, so the actual
            // position is read from Window's private _actualLeft field by reflection.
            if (window.WindowState == WindowState.Maximized)
            {
                return (double)typeof(Window)
                                .GetField("_actualLeft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                                .GetValue(window);
            }
            else
            {
                return window.Left;
            }
        }

        public static double GetWindowTop(Window window)
        {
            // This works like GetWindowLeft but reads the private _actualTop field.
            if (window.WindowState == WindowState.Maximized)
            {
                return (double)typeof(Window)
                                .GetField("_actualTop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                                .GetValue(window);
            }
            else
            {
                return window.Top;
            }
        }
    }
}
