/*
 * Backup and restore dialog whose behaviour depends on the selected tab. The backup tab chooses a
 * zip destination and passes it to the owning MainWindow. The restore tab chooses a zip file and
 * first asks for confirmation through BackupRecoveryWindow. The chosen path is kept in strPath,
 * which both the browse and execute handlers write, and which ProcessRecovery reads once the
 * confirmation dialog calls back.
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
        /// Reread from the active tab's text box on every execute, so a path typed by hand
        /// overrides the browse result.
        /// </summary>
        private string strPath = default; // 저장 위치 정보


        public BackupWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            iNotePC_v3.util.IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Only ever disables the restore tab; passing false leaves its current state as it is.
        /// </summary>
        public void SetData(bool IsLocked) // 백업 복원 가능 여부 검사
        {
            if (IsLocked)
            {
                restoreItem.IsEnabled = false;
            }
        }

        private void btnExecute_Click(object sender, RoutedEventArgs e)
        {
            // Any tab not named backupItem is treated as the restore tab.
            if (((TabItem)tabControl.SelectedItem).Name.Equals("backupItem"))
            { // 백업
                strPath = textBox1.Text;
                if (string.IsNullOrWhiteSpace(strPath))
                {
                    MessageBox.Show("백업 저장 위치를 선택해주세요.", "저장 위치 오류"); return;
                }

                ((MainWindow)Owner).ProcessAllDataBackup(this, strPath);
                Close();
            }
            else
            { // 복원
                strPath = textBox2.Text;
                if (string.IsNullOrWhiteSpace(strPath))
                {
                    MessageBox.Show("백업 파일을 선택해주세요.", "파일 선택 오류"); return;
                }

                // Shown modally; if the user cancels there, this window stays open and keeps its
                // path.
                new BackupRecoveryWindow() { Owner = this }.ShowDialog();
            }
        }

        /// <summary>
        /// Called back from the confirmation dialog; strPath here is the value read from textBox2
        /// just before that dialog opened.
        /// </summary>
        public void ProcessRecovery(BackupRecoveryWindow window)
        {
            window.Close();
            ((MainWindow)Owner).ProcessAllRecovery(this, strPath);
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            if (((TabItem)tabControl.SelectedItem).Name.Equals("backupItem"))
            { // 백업
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                sfd.Filter = "Zip file (*.zip)|*.zip";
                sfd.FileName = "Backup_" + DateTime.Now.ToString("yyyyMMdd") + ".zip";

                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    strPath = sfd.FileName;
                    textBox1.Text = strPath;
                }
            }
            else
            { // 복원
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Multiselect = false;
                ofd.Filter = "Zip file (*.zip)|*.zip";

                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    strPath = ofd.FileName;
                    textBox2.Text = strPath;
                }
            }
        }
    }
}
