/*
 * A modal dialog that can only be opened through ShowUnlockedWindow, which builds it, attaches the
 * given owner and blocks until the window closes. Its cancel button closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// NoteUnlockWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NoteUnlockWindow : Window
    {
        /// <summary>
        /// The constructor is private, so ShowUnlockedWindow is the only way to create this window.
        /// </summary>
        private NoteUnlockWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            util.IconHelper.RemoveIcon(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public static void ShowUnlockedWindow(Window owner)
        {
            NoteUnlockWindow unlockWindow = new NoteUnlockWindow();
            unlockWindow.Owner = owner;
            unlockWindow.ShowDialog();
        }
    }
}
