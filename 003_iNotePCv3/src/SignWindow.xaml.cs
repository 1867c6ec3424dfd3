/*
 * Confirms a signing request before handing it to the owner window: SetSignInfo copies the signer
 * name, expected sign password and sign image id into fields and fills the read-only boxes. The
 * Sign button and Enter in the password box then run the same checks in the same order. Only when
 * they all pass is the owner, cast to MainWindow, asked to ProcessSign with this dialog, and the
 * dialog closes. SetSignInfo must run first: until then the fields are null and signing stops at
 * the signer check.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using iNotePC_v3.Properties;

namespace iNotePC_v3
{
    /// <summary>
    /// SignWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SignWindow : Window
    {
        /// <summary>
        /// Set only in SetSignInfo and read by both sign paths. While null, the blank checks treat
        /// them as missing.
        /// </summary>
        private string singnerName, signPassword, signFid;

        public SignWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OnSourceInitialized runs once the Win32 source for the window exists, so IconHelper gets
        /// a window that already has a native handle.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// The file name is shown in black only when SignFid is non-blank; otherwise a placeholder
        /// is shown in red (ARGB 255,255,0,0). Focus goes to the password box so the user can type
        /// and press Enter right away.
        /// </summary>
        public void SetSignInfo(StructUserInfo userinfo, string fileName)
        {
            textBox1.Text = singnerName = userinfo.UserName;
            signFid = userinfo.SignFid;

            if (string.IsNullOrWhiteSpace(userinfo.SignFid)) //서명이미지 없는경우 표기
            {
                textBox3.Text = "(없음)";
                textBox3.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 00, 00));
            }
            else //서명이미지가 있을 경우 파일명 표기
            {
                textBox3.Text = fileName;
                textBox3.Foreground = new SolidColorBrush(Color.FromArgb(255, 00, 00, 00));
            }

            textBox4.Text = Settings.Default.SignType;
            textBox5.Text = Settings.Default.SignPage;
            signPassword = userinfo.SignPassword;
            passBox.Focus();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The checks are signer name, then an exact, case-sensitive password match, then the image
        /// check. If the stored password is null, even an empty PasswordBox (which gives "") counts
        /// as a mismatch. ProcessSign is called before Close so the owner still sees an open
        /// dialog.
        /// </summary>
        private void btnSign_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(singnerName))
            {
                MessageBox.Show("서명자 정보가 없습니다.", "서명자 오류");
                return;
            }

            if (signPassword != passBox.Password)
            {
                MessageBox.Show("서명 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                return;
            }

            // A blank image id does not block signing. OK continues without an image and Cancel
            // aborts.
            if (string.IsNullOrWhiteSpace(signFid))
            {
                MessageBoxResult result = MessageBox.Show("서명이미지가 없습니다.\n서명을 진행하시겠습니까?", "서명 이미지 확인", MessageBoxButton.OKCancel);

                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            MainWindow window = (MainWindow)Owner;
            window.ProcessSign(this);
            Close();
        }

        /// <summary>
        /// Mirrors btnSign_Click for the Return key only, and any other key is ignored. Any change
        /// to the sign checks must be made in both places.
        /// </summary>
        private void Passbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrWhiteSpace(singnerName))
                {
                    MessageBox.Show("서명자 정보가 없습니다.", "서명자 오류");
                    return;
                }

                if (signPassword != passBox.Password)
                {
                    MessageBox.Show("서명 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                    return;
                }

                if (string.IsNullOrWhiteSpace(signFid))
                {
                    MessageBoxResult result = MessageBox.Show("서명이미지가 없습니다.\n서명을 진행하시겠습니까?", "서명 이미지 확인", MessageBoxButton.OKCancel);

                    if (result == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }

                MainWindow window = (MainWindow)Owner;
                window.ProcessSign(this);
                Close();
            }
        }
    }
}
