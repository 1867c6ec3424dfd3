/*
 * Lets the user pick a zip file location and an export mode for one project, then passes the
 * export to the owning MainWindow. SetData must run first: it supplies the project info, id and
 * status, and status 1 disables rd1 and forces the plain export. btnFind_Click sets the save path,
 * and rbChecked records which radio button was checked last. btnDownload_Click uses that choice to
 * call either the backup or the plain export, then closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.Windows.Interop;
using log4net;

namespace iNotePC_v3 {
    public partial class ExportContentWindow : Window {
        public ExportContentWindow() =>
            InitializeComponent();

        protected override void OnSourceInitialized(EventArgs e) =>
            IconHelper.RemoveIcon(this);

        /// <summary>
        /// State filled by SetData, btnFind_Click and rbChecked, and read when Download is clicked.
        /// </summary>
        StructProjectInfo projectinfo;
        string strPath;
        string prjid;
        /// <summary>
        /// Name of the last checked radio button; while it is null, download takes the plain export
        /// path.
        /// </summary>
        string rbStatus;
        int iStatus;

        public void SetData(StructProjectInfo projectinfo, string prjid, int status)
        {
            this.projectinfo = projectinfo;
            this.prjid = prjid;
            this.iStatus = status;
            if (iStatus == 1)
            {
                rd1.IsEnabled = false;
            }
        }
 

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // strPath is set only after the save dialog returns OK, so this blocks export before a
            // location is chosen.
            if (string.IsNullOrWhiteSpace(strPath))
            {
                MessageBox.Show("저장 위치를 선택해주세요.");
                return;
            }
            // The opener must set Owner to a MainWindow; otherwise this cast throws.
            MainWindow mainwnd = (MainWindow)this.Owner;
            if (iStatus == 1)
            {
                mainwnd.ProcessExportContent(this, prjid, strPath);
            }
            else
            {
                if (this.rd1.Name.Equals(rbStatus))
                {

                    mainwnd.ProcessExportContentBackup(this, prjid, strPath);
                }
                else
                {
                    mainwnd.ProcessExportContent(this, prjid, strPath);
                }
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog();
            saveFile.Filter = "Zip file (*.zip)|*.zip";
            // Suggested name, e.g. PrjCode "A1" and Title "Report" give "(A1)Report.zip".
            saveFile.FileName = "(" + projectinfo.PrjCode + ")" + projectinfo.Title + ".zip";
            
            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                strPath = saveFile.FileName;
                this.textBox4.Text = strPath;
            }
        }

        private void rbChecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            this.rbStatus = rb.Name;
            this.textBox4.Text = "";
        }
    }
}
