/*
 * A confirmation dialog for deleting a note. Delete passes this window to the owning MainWindow's
 * ProcessNoteDelete and then closes. Cancel only closes and, unlike the create dialog, makes no
 * call on the owner.
 */
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NoteDeleteWindow.xaml
    /// </summary>
    public partial class NoteDeleteWindow : Window
    {
        public NoteDeleteWindow()
        {
            InitializeComponent();
        }
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // Remove an icon from a window of application
            IconHelper.RemoveIcon(this);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The cast requires Owner to be a MainWindow; any other owner type makes it throw
            // before ProcessNoteDelete runs.
            MainWindow owner = (MainWindow)this.Owner;
            owner.ProcessNoteDelete(this);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
