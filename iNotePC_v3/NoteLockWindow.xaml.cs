/*
 * A lock confirmation dialog. Lock passes this window to the owning MainWindow's ProcessNoteLock
 * and then closes, while Cancel only closes. ShowLockedWindow is a static shortcut that builds the
 * dialog with a given owner and shows it modally.
 */
using System.Windows;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NoteLockWindow.xaml
    /// </summary>
    public partial class NoteLockWindow : Window
    {
        public NoteLockWindow()
        {
            InitializeComponent();
        }
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // Remove an icon from a window of application
            IconHelper.RemoveIcon(this);
        }

        private void btnLock_Click(object sender, RoutedEventArgs e)
        {
            MainWindow owner = (MainWindow)this.Owner;
            owner.ProcessNoteLock(this);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The owner passed in must be a MainWindow for Lock to work, because btnLock_Click casts
        /// Owner to that type. ShowDialog blocks until the window closes.
        /// </summary>
        public static void ShowLockedWindow(Window owner)
        {
            var wnd = new NoteLockWindow()
                { Owner = owner };
            wnd.ShowDialog();
        }
    }
}
