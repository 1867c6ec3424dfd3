/*
 * Two-tab settings dialog. One tab edits the server connection and login, the other changes the
 * account password. SetData loads Settings.Default into the controls, and btnSave_Click reads the
 * selected tab. For the server tab it writes the settings back and pushes them to the owner
 * MainWindow: server URL, timestamp link type, user info. Then, when login is enabled, it checks
 * server reachability and the account. For the other tab it forwards the new password through
 * ProcessChangePassword. The port box is limited to digits by a key handler and a text-input
 * handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using iNotePC_v3.Properties;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// SharedSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SharedSettingWindow : Window
    {
        /// <summary>
        /// Copies of the stored settings taken in SetData. strNewPassword is filled just before the
        /// password change request.
        /// </summary>
        private string strIp, strPort, strID, strPassword, strNewPassword;
        private bool bAutoLogin;

        public SharedSettingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A blank stored value leaves the control's existing text as it is. With auto-login off,
        /// the password box is cleared even if a password was stored. Saving the server tab then
        /// writes that empty password back.
        /// </summary>
        public void SetData()
        {
            strIp = Settings.Default.ServerIP;
            strPort = Settings.Default.ServerPort;
            strID = Settings.Default.UserID;
            strPassword = Settings.Default.Password;

            if (!string.IsNullOrWhiteSpace(strIp))
            {
                textIP.Text = strIp;
            }

            if (!string.IsNullOrWhiteSpace(strPort))
            {
                textPort.Text = strPort;
            }

            if (!string.IsNullOrWhiteSpace(strID))
            {
                textID.Text = strID;
            }

            if (!string.IsNullOrWhiteSpace(strPassword))
            {
                password.Password = strPassword;
            }

            bAutoLogin = Settings.Default.AutoLogin;

            if (bAutoLogin)
            {
                checkLogin.IsChecked = true;
            }
            else
            {
                checkLogin.IsChecked = false;
                password.Password = "";
            }
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// The owner must be a MainWindow for the cast and later calls. Any tab whose Name is not
        /// "sharedSetting" is handled as a password change.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = (MainWindow)Owner;

            //서버 설정시
            if (((TabItem)tabControl.SelectedItem).Name.Equals("sharedSetting"))
            {
                // Unchecked still saves IP, port, ID and password below. Only AutoLogin is set to
                // false.
                if (checkLogin.IsChecked == false) //자동 로그인 사용을 체크 안했을시 (서버 미사용)
                {
                    Settings.Default.AutoLogin = false;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(textID.Text)) //ID공백시
                    {
                        MessageBox.Show("사용자 ID를 입력하십시오.", "사용자 ID 오류");
                        return;
                    }
                    else if (string.IsNullOrWhiteSpace(password.Password)) //비밀번호 공백시
                    {
                        MessageBox.Show("비밀번호를 입력하십시오.", "비밀번호 오류");
                        return;
                    }
                    else
                    {
                        //PC실행시 자동 로그인 여부 True일시 저장 [기본값 : false]
                        Settings.Default.AutoLogin = true; //자동 로그인 여부를 true로 설정
                    }
                }

                // These are saved before any server check. If the check at 235 or 242 fails, the
                // values stay stored and the dialog stays open.
                Settings.Default.ServerIP = textIP.Text; //설정화면의 IP텍스트 입력
                Settings.Default.ServerPort = textPort.Text; //설정화면의 Port텍스트 입력
                Settings.Default.UserID = textID.Text; //설정화면의 ID텍스트 입력
                Settings.Default.Password = password.Password; //설정화면의 비밀번호 입력
                Settings.Default.Save();

                window.SetServerURL();

                // If either IP or port is blank, LinkType is forced to "0", saved, and passed to
                // the owner's timestamp URL setup.
                if (string.IsNullOrWhiteSpace(textIP.Text) || string.IsNullOrWhiteSpace(textPort.Text)) //IP나 PORT 공백시
                {
                    Settings.Default.LinkType = "0";
                    Settings.Default.Save();
                    window.SetTimestampServerURL(Settings.Default.LinkType);
                }

                window.SetUserInfo(textID.Text, password.Password); //ID, PW 정보 전달!

                // The server and account checks run only with login enabled and both IP and port
                // filled in. CheckServerStatus must return 1 to continue.
                if (checkLogin.IsChecked == true && !string.IsNullOrWhiteSpace(textIP.Text) && !string.IsNullOrWhiteSpace(textPort.Text))
                {
                    // 서버 사용시에만
                    int iRtn;
                    iRtn = window.CheckServerStatus();
                    if (iRtn != 1)
                    {
                        MessageBox.Show("공용서버와의 연결이 원활하지 않습니다.\n공용폴더설정 정보를 확인하세요.", "서버 연결 오류");
                        return;
                    }

                    // CheckAccount result codes: 1 means success, 2 a password mismatch, 3 an
                    // unknown ID, and anything else a generic server error. Every non-1 code
                    // returns without closing.
                    iRtn = window.CheckAccount(textID.Text, password.Password);
                    if (iRtn != 1)
                    {
                        if (iRtn == 2)
                        {
                            MessageBox.Show("패스워드가 일치하지 않습니다.\n패스워드를 확인해 주세요.", "패스워드 오류");
                            return;
                        }
                        else if (iRtn == 3)
                        {
                            MessageBox.Show("아이디가 존재하지 않습니다.\n아이디를 확인해 주세요.", "아이디 오류");
                            return;
                        }
                        else
                        {
                            MessageBox.Show("알수 없는 오류가 발생하였습니다.\n잠시후 다시 시도해주세요.", "서버 오류");
                            return;
                        }

                    }
                }
            }
            //비밀번호 변경시
            else
            {
                // The password tab needs an ID and password the owner already holds, as passed
                // earlier by SetUserInfo from the server tab.
                if (string.IsNullOrWhiteSpace(window.GetUserId()))
                {
                    MessageBox.Show("사용자 ID 정보가 없습니다.\n공용폴더설정에서 사용자 ID를 설정하세요.", "사용자 ID 오류");
                    return;
                }
                else if (string.IsNullOrWhiteSpace(window.GetUserPw()))
                {
                    MessageBox.Show("비밀번호 정보가 없습니다.\n공용폴더설정에서 비밀번호를 설정하세요.", "비밀번호 오류");
                    return;
                }
                // If the new and confirm boxes are both blank, nothing is sent and the dialog just
                // closes. For example, "abc" against "abd" gives the mismatch message, and "  "
                // against "  " match but are rejected as whitespace. The current password is
                // passed on without a local check.
                if (!string.IsNullOrWhiteSpace(newpass.Password) || !string.IsNullOrWhiteSpace(confirmpass.Password)) // 새비밀번호,확인란 공백이 아닌경우에만 실행
                {
                    if (newpass.Password == confirmpass.Password)
                    {
                        if (string.IsNullOrWhiteSpace(newpass.Password))
                        {
                            MessageBox.Show("비밀번호는 공백값이 허용되지 않습니다.\n비밀번호를 다시 입력해주세요.", "비밀번호 오류");
                            return;
                        }
                        strNewPassword = newpass.Password;
                        window.ProcessChangePassword(this, curpass.Password, strNewPassword);
                    }
                    else
                    {
                        MessageBox.Show("새 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                        return;
                    }
                }
            }
            // Reached only when no branch returned early. On the server tab, that includes the
            // case where no server check ran.
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The box will not stay checked while the ID or password is blank, so it unchecks itself.
        /// If this handler also runs on uncheck, that reset takes the empty false path.
        /// </summary>
        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            if (checkLogin.IsChecked == true)
            {
                if (string.IsNullOrWhiteSpace(textID.Text))
                {
                    MessageBox.Show("사용자 ID를 입력하십시오.", "사용자 ID 미입력");
                    checkLogin.IsChecked = false;
                    return;
                }
                else if (string.IsNullOrWhiteSpace(password.Password))
                {
                    MessageBox.Show("비밀번호를 입력하십시오.", "비밀번호 미입력");
                    checkLogin.IsChecked = false;
                    return;
                }
            }
        }

        /// <summary>
        /// The key is turned into its virtual-key code and tested as a character. Top-row digits
        /// use 0x30–0x39, which are '0'–'9', so they pass. Numpad digits use 0x60–0x69, which are
        /// not digit characters, so they are blocked with the message, as are letters, Tab and
        /// arrows.
        /// </summary>
        private void textBoxPort_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool isNumber = char.IsDigit((char)KeyInterop.VirtualKeyFromKey(e.Key));
            bool isBack = e.Key == Key.Back;
            bool isDelete = e.Key == Key.Delete;
            if (!((isNumber || isBack || isDelete)) || e.Key == Key.Space)
            {
                e.Handled = true;
                MessageBox.Show("숫자만 입력해주세요.", "입력값 오류");
            }
        }

        /// <summary>
        /// True when the string has no character outside 0–9, so an empty string also counts as
        /// numeric.
        /// </summary>
        public bool IsNumeric(string source)
        {
            Regex rg = new Regex(@"[^0-9]");
            return !rg.IsMatch(source);
        }

        /// <summary>
        /// A second filter on composed text. It blocks non-digit input silently, while the key
        /// handler shows a message.
        /// </summary>
        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsNumeric(e.Text);
        }
    }
}
