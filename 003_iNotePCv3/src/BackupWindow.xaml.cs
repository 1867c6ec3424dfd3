/*
 * Dialog with a backup tab and a restore tab that share one Zip path. Find asks for that path with
 * a save dialog on the backup tab and an open dialog on the restore tab. Execute on the backup tab
 * calls MainWindow.ProcessAllDataBackup. On the restore tab it first opens a modal
 * BackupRecoveryWindow, whose confirmation calls back into ProcessRecovery, and that method then
 * calls MainWindow.ProcessAllRecovery. The dialog must be owned by a MainWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// BackupWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BackupWindow : Window
    {
        /// <summary>
        /// One path serves both tabs, so a file picked on one tab is also the path used if the user
        /// switches tabs and presses Execute.
        /// </summary>
        private string strPath;

        public BackupWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Passing true disables the restore tab. Passing false changes nothing, so the tab keeps
        /// whatever state the XAML gives it.
        /// </summary>
        public void SetData(bool IsLocked)
        {
            if(IsLocked == true)
            {
                this.restoreItem.IsEnabled = false;
            }
        }

        private void btnExecute_Click(object sender, RoutedEventArgs e)
        {
            TabItem item = tabControl.SelectedItem as TabItem;

            // The tab is chosen by its XAML name: "backupItem" means backup, and any other tab is
            // treated as restore.
            if(item.Name.Equals("backupItem"))
            {
                if (string.IsNullOrWhiteSpace(strPath))
                {
                    MessageBox.Show("백업 저장 위치를 선택해주세요.", "저장 위치 오류");
                    return;
                }

                MainWindow mainWindow = Owner as MainWindow;
                mainWindow.ProcessAllDataBackup(this, strPath);
                this.Close();
            }
            else
            {
                if (string.IsNullOrWhiteSpace(strPath))
                {
                    MessageBox.Show("백업 파일을 선택해주세요.", "파일 선택 오류");
                    return;
                }

                // Recovery does not start here. It starts only if the confirmation dialog calls
                // ProcessRecovery, and cancelling there leaves this window open.
                BackupRecoveryWindow window = new BackupRecoveryWindow();
                window.Owner = this as BackupWindow;
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Called by BackupRecoveryWindow with itself as the argument. It closes that dialog before
        /// the recovery runs, then closes this window, so both dialogs are gone after the restore.
        /// </summary>
        public void ProcessRecovery(BackupRecoveryWindow window)
        {
            window.Close();

            MainWindow mainWindow = Owner as MainWindow;
            mainWindow.ProcessAllRecovery(this, strPath);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            TabItem item = tabControl.SelectedItem as TabItem;

            if (item.Name.Equals("backupItem"))
            {
                System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.Filter = "Zip file (*.zip)|*.zip";
                // Suggests a name of the form Backup_yyyyMMdd.zip, using today's eight-digit date.
                dialog.FileName = "Backup_" + DateTime.Now.ToString("yyyyMMdd") + ".zip";

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    strPath = dialog.FileName;
                    this.textBox1.Text = strPath;
                }
            }
            else
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Multiselect = false;
                dialog.Filter = "Zip file (*.zip)|*.zip";

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    strPath = dialog.FileName;
                    this.textBox2.Text = strPath;
                }
            }
        }
    }
}
