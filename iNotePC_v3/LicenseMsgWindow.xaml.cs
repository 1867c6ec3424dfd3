/*
 * Shows the result of sending a license key to the shared server: SetData fills the title and two
 * message lines and shows either the blue or the red image.
 */
using System;
using System.Windows;

namespace iNotePC_v3
{
  public partial class LicenseMsgWindow : Window
  {
    public LicenseMsgWindow()
    {
      InitializeComponent();
    }

    public void SetData(bool bResult)
    {

      // Only one image stays visible; the failure text points the user to the shared-folder
      // setting.
      if(bResult)
      {
        txtTitle.Text = "라이선스키 전송완료";
        txtMsg1.Text = "라이선스 키를 공용서버에 정상적으로";
        txtMsg2.Text = "전송하였습니다.";
        imageBlue.Visibility = Visibility.Visible;
        imageRed.Visibility = Visibility.Hidden;
      } else
      {
        txtTitle.Text = "라이선스키 전송실패";
        txtMsg1.Text = "라이선스 키 전송에 실패하였습니다.";
        txtMsg2.Text = "공용폴더설정 확인 후 다시 시도하세요.";
        imageBlue.Visibility = Visibility.Hidden;
        imageRed.Visibility = Visibility.Visible;
      }
    }


        protected override void OnSourceInitialized(EventArgs e) {
            iNotePC_v3.util.IconHelper.RemoveIcon(this);
        }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }
  }
}
