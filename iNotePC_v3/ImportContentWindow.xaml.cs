/*
 * Lets the user choose one zip file and passes its path to the owning MainWindow's
 * ProcessImportContentBackup, then closes. The path is set only through the open dialog, and the
 * import button refuses to proceed while it is empty.
 */
using iNotePC_v3.data;
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// ImportContentWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ImportContentWindow : Window
    {
        /// <summary>
        /// Remains null until a file is confirmed in the open dialog.
        /// </summary>
        string strPath = null;
        public ImportContentWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            iNotePC_v3.util.IconHelper.RemoveIcon(this);
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(strPath))
            {
                MessageBox.Show("파일을 선택해주세요.", "파일 오류");
                return;
            }

            // The opener must set Owner to a MainWindow, or this cast throws.
            var main = (MainWindow)Owner;
            main.ProcessImportContentBackup(this, strPath);
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // Allows a single zip file, so FileName holds exactly one path.
            var open = new System.Windows.Forms.OpenFileDialog();
            open.Multiselect = false;
            open.Filter = "Zip file (*.zip)|*.zip";
            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                strPath = open.FileName;
                textBox4.Text = strPath;
            }
        }
    }
}
