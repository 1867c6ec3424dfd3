/*
 * Login dialog that shows a prefilled ID and waits for a password. The Login button or Enter in
 * the password box checks that neither field is blank. It then either closes and hands the
 * credentials to the optional callback, or passes itself and the credentials to the owning
 * MainWindow's ProcessLogin while staying open. Cancel reports false with null credentials to the
 * callback before closing. The callback set in ShowLoginDialog decides which of the two paths
 * every login attempt takes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// SharedLoginWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SharedLoginWindow : Window
    {
        // 지정되면 로그인 요청을 owner.ProcessLogin 대신 호출자에게 넘긴다 (로그인 시도 여부, ID, 비밀번호).
        private Action<bool, string, string> loginCallback;

        /// <summary>
        /// With no callback, Owner must be a MainWindow, because logins then go to ProcessLogin.
        /// ShowDialog blocks until this window closes.
        /// </summary>
        public static void ShowLoginDialog(Window owner, string userId, Action<bool, string, string> callback = null)
        {
            SharedLoginWindow window = new SharedLoginWindow();
            window.Owner = owner;
            window.loginCallback = callback;
            window.SetData(userId);
            window.ShowDialog();
        }

        private bool LoginByCallback()
        {
            // Without a callback this returns false, so the calling handler goes on to
            // owner.ProcessLogin.
            if (loginCallback == null) return false;
            string id = textID.Text, pw = password.Password;
            // The dialog closes before the callback runs, and true tells the caller to skip
            // ProcessLogin.
            Close();
            loginCallback(true, id, pw);
            return true;
        }

        public SharedLoginWindow()
        {
            InitializeComponent();

        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
        /// <summary>
        /// 사용자 ID값을 텍스트박스에  넣어주는 메소드
        /// </summary>
        /// <param name="userId"></param>
        public void SetData(string userId)
        {
            // A null, empty or whitespace ID leaves the box empty, and in either case focus moves
            // to the password box.
            if (!string.IsNullOrWhiteSpace(userId))
            {
                textID.Text = userId;
            }
            else
            {
                textID.Text = "";
            }
            password.Focus();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {

            if (string.IsNullOrWhiteSpace(textID.Text))
            {
                MessageBox.Show("사용자 ID를 입력하십시오.", "사용자 ID 오류");
                return;
            }
            if (string.IsNullOrWhiteSpace(password.Password))
            {
                MessageBox.Show("비밀번호를 입력하십시오.", "비밀번호 오류");
                return;
            }

            // 로그인 시도 및 결과 처리
            if (LoginByCallback()) return;
            MainWindow owner = (MainWindow)Owner;
            // The window is passed along and not closed here, so ProcessLogin decides whether and
            // when it closes.
            owner.ProcessLogin(this, textID.Text, password.Password);
          

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Without a callback, Cancel only closes the window.
            loginCallback?.Invoke(false, null, null);
            this.Close();
        }

        private void Password_KeyDown(object sender, KeyEventArgs e)
        {
          
                // Only the Return key triggers a login; these checks copy btnLogin_Click, so a
                // change to one needs the same change in the other.
                if (e.Key == Key.Return)
                {
                    if (string.IsNullOrWhiteSpace(textID.Text))
                    {
                        MessageBox.Show("사용자 ID를 입력하십시오.", "사용자 ID 오류");

                        return;
                    }
                    if (string.IsNullOrWhiteSpace(password.Password))
                    {
                        MessageBox.Show("비밀번호를 입력하십시오.", "비밀번호 오류");
                        return;
                    }
                    // 로그인 시도 및 결과 처리
                    if (LoginByCallback()) return;
                    MainWindow owner = (MainWindow)Owner;
                    owner.ProcessLogin(this, textID.Text, password.Password);
                }

            
            
        }
    }
}
