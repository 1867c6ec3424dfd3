/*
 * Collects download options and a target folder, then hands them to the owning MainWindow's
 * DownloadNote. The folder is picked with a WinForms FolderBrowserDialog and kept in strPath, and
 * Download refuses to continue while that path is blank. The three checkboxes become three
 * booleans, passed in the same order. SetData should run before the dialog is shown, because it is
 * where checkBox2 gets disabled.
 */
using System.Windows;
using iNotePC_v3.data;
using System.Windows.Controls;
using iNotePC_v3.util;
using log4net;
using System;
using WF = System.Windows.Forms;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NoteDownloadWindow.xaml
    /// </summary>
    public partial class NoteDownloadWindow : Window
    {
        /// <summary>
        /// Only btnFind_Click sets this, so it stays null until the user picks a folder.
        /// </summary>
        string strPath = null;

        public NoteDownloadWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // Remove an icon from a window of application
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Only preserveid changes the window here: null, empty or whitespace-only disables
        /// checkBox2, and any other value leaves the checkbox as the XAML set it.
        /// </summary>
        public void SetData(int status, string preserveid)
        {
            if (string.IsNullOrWhiteSpace(preserveid))
            {
                this.checkBox2.IsEnabled = false;
            }
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            bool bCrtf = false;
            bool bAccr = false;
            bool bBIM = false;

            if(string.IsNullOrWhiteSpace(strPath))
            {
                MessageBox.Show("저장위치를 지정하세요.", "저장위치 오류");
                return;
            }

            // IsChecked is a nullable bool, so comparing it to true treats both unchecked and
            // indeterminate as false.
            if(checkBox1.IsChecked == true)
                bCrtf = true;
            if (checkBox2.IsChecked == true)
                bAccr = true;
            if (checkBox3.IsChecked == true)
                bBIM = true;
            ((MainWindow)Owner).DownloadNote(this, bCrtf, bAccr, bBIM, strPath);

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            WF.FolderBrowserDialog dialog = new WF.FolderBrowserDialog();

            // If the dialog is cancelled, strPath keeps any folder chosen earlier.
            if(dialog.ShowDialog() == WF.DialogResult.OK)
            {
                strPath = dialog.SelectedPath;
                this.textBox2.Text = strPath;
            }
        }
    }
}
