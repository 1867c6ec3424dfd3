/*
 * Lets the user pick a single zip archive and hands its path to the owning window for import.
 * btnFind_Click records the chosen path in strPath and shows it in textBox4. btnImport_Click
 * refuses to run until strPath is set. It then casts Owner to MainWindow, calls
 * ProcessImportContentBackup with this dialog and the path, and closes.
 */
using System;
using System.Windows;

using WinForm = System.Windows.Forms;
using iNotePC_v3.Properties;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Xml.Serialization;
using AxOfficeViewer;
using System.Security.Policy;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Windows.Automation.Peers;

namespace iNotePC_v3
{
    /// <summary>
    /// ImportContentWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ImportContentWindow : Window
    {
        public ImportContentWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private string strPath;

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // strPath stays null until a file is picked, because a cancelled dialog leaves it
            // unchanged.
            if (string.IsNullOrWhiteSpace(strPath))
            {
                MessageBox.Show("파일을 선택해주세요.", "파일 오류");
                return;
            }

            ((MainWindow)Owner).ProcessImportContentBackup(this, strPath);

            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

            Close();
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            WinForm.OpenFileDialog opfd = new WinForm.OpenFileDialog();

            opfd.Multiselect = false;

            opfd.Filter = "Zip file (*.zip)|*.zip";

            if (opfd.ShowDialog() == WinForm.DialogResult.OK)
            {
                strPath = opfd.FileName;
                textBox4.Text = strPath;
            }
        }
    }
}
