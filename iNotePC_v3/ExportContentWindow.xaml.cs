/*
 * Lets the user pick a zip destination and choose between backup export and submission export,
 * then hands the work to the owning MainWindow. SetData must be called after construction, because
 * it supplies the project used for the default file name and the status that locks the dialog to
 * submission export. The radio buttons record their choice in rbStatus and enable the file-type
 * checkboxes only for submission. The download button checks the path and, for submission, that a
 * file type is chosen, then calls the matching MainWindow method and closes.
 */
using iNotePC_v3.data;
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// ExportContentWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ExportContentWindow : Window
    {
        /// <summary>
        /// Set only by SetData, so btnFind_Click depends on SetData having run first.
        /// </summary>
        private ProjectInfoClass projectinfo;
        /// <summary>
        /// Stays null until the user confirms the save dialog, which blocks btnDownload_Click.
        /// </summary>
        private string strPath = null;
        private string prjid;
        /// <summary>
        /// Name of the last checked radio button: "rd1" leads to backup export, and any other name
        /// to submission export.
        /// </summary>
        private string rbStatus;
        private int iStatus;
        public ExportContentWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            iNotePC_v3.util.IconHelper.RemoveIcon(this);
        }

        public void SetData(ProjectInfoClass projectinfo, string prjid, int status)
        {
            this.projectinfo = projectinfo;
            this.prjid = prjid;
            iStatus = status;
            
            // Status 1 allows only submission export, so the backup option is switched off and
            // the submission one checked.
            if(iStatus == 1)
            {
                rd1.IsEnabled = false;
                rd2.IsChecked = true;
            }
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(strPath))
            {
                MessageBox.Show("저장 위치를 선택해주세요.");
                return;
            }

            // Only submission needs at least one file type; backup export ignores both checkboxes.
            if (rd2.IsChecked == true)
            {
                if(ExportPreserveFileCheckbox.IsChecked == false && ExportNoteFileCheckbox.IsChecked == false)
                {
                    MessageBox.Show("제출할 파일 유형을 선택해 주세요");
                    return;
                }
            }

            // The opener must set Owner to a MainWindow, or this cast throws.
            var main = (MainWindow)Owner;
            // Status 1 skips rbStatus and always exports for submission, matching the locked radio
            // buttons.
            if (iStatus == 1)
            {
                main.ProcessExportContent(this, prjid, strPath, ExportNoteFileCheckbox.IsChecked == true, ExportPreserveFileCheckbox.IsChecked == true);
            }
            else
            {
                if (rbStatus.Equals("rd1"))
                {
                    main.ProcessExportContentBackup(this, prjid, strPath);
                }
                else
                {
                    main.ProcessExportContent(this, prjid, strPath, ExportNoteFileCheckbox.IsChecked == true, ExportPreserveFileCheckbox.IsChecked == true);
                }
            }
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            var save = new System.Windows.Forms.SaveFileDialog();
            save.Filter = "Zip file (*.zip)|*.zip";
            // The default name is built from the project, e.g. PrjCode "A1" and Title "Report"
            // give "(A1)Report.zip".
            save.FileName = "(" + projectinfo.PrjCode + ")" + projectinfo.Title + ".zip";
            if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                strPath = save.FileName;
                textBox4.Text = strPath;
            }
        }

        /// <summary>
        /// Shared Checked handler for both radio buttons; checking one also clears the shown path
        /// text.
        /// </summary>
        private void rbChecked(object sender, RoutedEventArgs e)
        {
            var rb = (RadioButton)sender;
            rbStatus = rb.Name;
            textBox4.Text = "";
            // While the XAML is still loading, a radio button can fire Checked before the
            // checkboxes exist, so they may still be null here.
            if(ExportNoteFileCheckbox != null)
            {
                ExportNoteFileCheckbox.IsEnabled = rbStatus == "rd2";
                ExportPreserveFileCheckbox.IsEnabled = rbStatus == "rd2";
            }
        }
    }
}
