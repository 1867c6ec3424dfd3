/*
 * Stores the owning WPF window's size, position and maximized state as JSON in the application
 * settings and reapplies them later. Save copies the window into a private WindowLocation record
 * and writes it to the settings store. Restore reads that JSON back and checks it, then either
 * places the window at the stored bounds or maximizes it, and then runs the caller's callback.
 * Both methods log and swallow any exception, so a failure in Restore also skips the callback.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace iNotePC_v3.util
{
    internal class WindowLocationHelper
    {
        readonly Window owner;
        public WindowLocationHelper(Window owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Shape of the stored JSON: the field names become the JSON keys, so renaming a field
        /// stops it from matching settings that were saved earlier.
        /// </summary>
        private class WindowLocation
        {
            public bool maximized;

            public double Left, Top, Width, Height;

            /// <summary>
            /// Truncated to whole numbers only for the screen-overlap test in Restore.
            /// </summary>
            public Rectangle rectangle => new Rectangle(
                    (int)this.Left,
                    (int)this.Top,
                    (int)this.Width,
                    (int)this.Height
                );
        }

        public void Save()
        {
            try
            {
                // Save Size & Position
                WindowLocation windowLocation = new WindowLocation
                {
                    maximized = owner.WindowState == WindowState.Maximized,
                    Left = owner.Left,
                    Top = owner.Top,
                    Width = owner.Width,
                    Height = owner.Height
                };
                Properties.Settings.Default.MainWindowLocation = JsonConvert.SerializeObject(windowLocation);

                Properties.Settings.Default.Save();
            }
            catch (Exception err)
            {
                log.Error("error while saving ", err);
            }

        }

        public void Restore(Action callback)
        {
            try
            {
                // Restore falls back to maximized unless a record exists, is larger than 100 by
                // 100, and overlaps at least one current screen. For example, a 1200x800 window
                // saved at Left 3000 on a monitor that is now unplugged overlaps no screen, so it
                // opens maximized.
                bool useMaximized = true;
                WindowLocation rect = JsonConvert.DeserializeObject<WindowLocation>(Properties.Settings.Default.MainWindowLocation);
                if (rect != null && rect.Width > 100 && rect.Height > 100 && Screen.AllScreens.Where(a => a.Bounds.IntersectsWith(rect.rectangle)).Any())
                {
                    useMaximized = false;
                }

                if (!useMaximized)
                {
                    owner.WindowStartupLocation = WindowStartupLocation.Manual;

                    log.Info("restoring window to " + JsonConvert.SerializeObject(rect));

                    if (rect.maximized)
                    {
                        log.Info("restoring to MAXIMIZED");

                        // The bounds are set before maximizing so that the window maximizes on the
                        // screen holding them and returns to them when restored.
                        owner.Left = rect.Left;
                        owner.Top = rect.Top;
                        owner.Width = rect.Width;
                        owner.Height = rect.Height;
                        owner.WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        log.Info("restoring to NORMAL");

                        // The window goes to Normal first so that the bounds below apply to a
                        // normal window, not a maximized one.
                        owner.WindowState = WindowState.Normal;
                        owner.Left = rect.Left;
                        owner.Top = rect.Top;
                        owner.Width = rect.Width;
                        owner.Height = rect.Height;
                    }
                }
                else
                {
                    owner.WindowState = WindowState.Maximized;
                }

                log.Info("윈도우 위치 원복 완료");

                callback.Invoke();
            }
            catch (Exception err)
            {
                log.Error("error while restoring window location", err);
            }

        }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }

}
