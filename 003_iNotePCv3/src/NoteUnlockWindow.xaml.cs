/*
 * Shows a dialog whose code-behind only closes it from the cancel button; the window is given to
 * IconHelper.RemoveIcon once WPF has created its native handle.
 */
using System;
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NoteUnlockWindow.xaml
    /// </summary>
    public partial class NoteUnlockWindow : Window
    {
        public NoteUnlockWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
