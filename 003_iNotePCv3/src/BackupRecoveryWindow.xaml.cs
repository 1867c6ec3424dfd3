/*
 * Confirmation dialog for a restore. Execute passes the dialog to the owning BackupWindow's
 * ProcessRecovery, which closes it and runs the recovery, and Cancel only closes it. The dialog
 * must be shown with a BackupWindow as its Owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;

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

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnExecute_Click(object sender, RoutedEventArgs e)
        {
            BackupWindow backupWindow = Owner as BackupWindow;
            backupWindow.ProcessRecovery(this);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
