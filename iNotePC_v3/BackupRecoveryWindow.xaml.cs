/*
 * Confirmation dialog for a backup restore. The execute button hands this window to the owning
 * BackupWindow's ProcessRecovery and then closes. Cancel only closes, which leaves the owner
 * untouched.
 */
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// BackupRecoveryWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BackupRecoveryWindow : Window
    {
        public BackupRecoveryWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            iNotePC_v3.util.IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Owner must be a BackupWindow, because the cast throws otherwise; BackupWindow sets
        /// itself as owner before showing this dialog.
        /// </summary>
        private void btnExecute_Click(object sender, RoutedEventArgs e)
        {
            ((BackupWindow)Owner).ProcessRecovery(this);
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
