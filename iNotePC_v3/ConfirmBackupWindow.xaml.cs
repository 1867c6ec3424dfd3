using System;
using System.Windows;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// ConfirmBackupWindow.xaml에 대한 상호 작용 논리
    /// 백업 완료 확인: 예를 누르면 만든 백업 파일을 연다.
    /// </summary>
    public partial class ConfirmBackupWindow : Window
    {
        private readonly string path;

        public ConfirmBackupWindow(MainWindow owner, string path)
        {
            InitializeComponent();
            Owner = owner;
            this.path = path;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // If opening the file throws, DialogResult is not set and the window stays open.
            System.Diagnostics.Process.Start(path);
            // Setting DialogResult closes the window. This works only when the window was opened
            // with ShowDialog.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
