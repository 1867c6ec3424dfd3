/*
 * Shows the outcome of sending a license key: SetData switches the title, the two message lines
 * and which of the two images is visible, and the close button dismisses the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// LicenseCompleteWindow.xaml 바호화
    /// </summary>
    public partial class LicenseMsgWindow : Window
    {
        public LicenseMsgWindow()
        {
            InitializeComponent();
        }

        public void SetData(bool bResult)
        {
            // Hidden rather than Collapsed keeps both images' layout space, so the window does not
            // resize when the result changes.
            if (bResult)
            {
                txtTitle.Text = "라이선스키 전송완료";
                txtMsg1.Text = "라이선스 키를 공용서버에 정상적으로";
                txtMsg2.Text = "전송하였습니다.";
                imageBlue.Visibility = Visibility.Visible;
                imageRed.Visibility = Visibility.Hidden;
            }
            else
            {
                txtTitle.Text = "라이선스키 전송실패";
                txtMsg1.Text = "라이선스 키 전송에 실패하였습니다.";
                txtMsg2.Text = "공용폴더설정 확인 후 다시 시도하세요.";
                imageBlue.Visibility = Visibility.Hidden;
                imageRed.Visibility = Visibility.Visible;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
