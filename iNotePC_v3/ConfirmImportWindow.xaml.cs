using System;
using System.Windows;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// ConfirmImportWindow.xaml에 대한 상호 작용 논리
    /// 가져오기 완료 확인: 예를 누르면 가져온 파일을 지운다.
    /// </summary>
    public partial class ConfirmImportWindow : Window
    {
        private readonly string path;

        public ConfirmImportWindow(MainWindow owner, string path)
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
            // The delete runs before DialogResult is set, and setting DialogResult also closes the
            // window.
            new FileManage().FileDelete(path);
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves the imported file in place and only closes the dialog.
            DialogResult = false;
        }
    }
}
