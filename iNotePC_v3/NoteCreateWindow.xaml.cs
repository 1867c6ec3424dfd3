/*
 * A dialog whose two buttons hand control back to the owning MainWindow: Create passes this window
 * to the owner's CreateNote, and Cancel calls the owner's CloseNote. Both buttons then close the
 * dialog, so Owner must be set to a MainWindow before either is clicked.
 */
using System.Windows;
using iNotePC_v3.util;
using log4net;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NoteCreateWindow.xaml
    /// </summary>
    public partial class NoteCreateWindow : Window
    {
        public NoteCreateWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// This runs once the native window handle exists, which is the point at which IconHelper
        /// can act on the window.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // Remove an icon from a window of application
            IconHelper.RemoveIcon(this);
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            MainWindow owner = (MainWindow)this.Owner; 
            // CreateNote receives this window while it is still open, because Close comes after
            // it.
            owner.CreateNote(this);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MainWindow owner = (MainWindow)this.Owner;
            owner.CloseNote();
            this.Close();
        }
    }
}
