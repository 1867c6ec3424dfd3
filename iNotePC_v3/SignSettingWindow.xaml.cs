/*
 * Lets the user change the signing password. The first box must match the current password given
 * to SetSignInfo, and the two new-password boxes must match each other. The new value then goes to
 * MainWindow.SetSignerPassword, and the window closes and hands focus back to its owner.
 */
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.data;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// SignSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SignSettingWindow : Window
    {
        private readonly MainWindow mainWindow;

        public SignSettingWindow(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Holds the current password. It stays null until SetSignInfo runs, and until then no
        /// entry can match it, so Save always stops at the first check.
        /// </summary>
        string strPassword;

        public void SetSignInfo(UserInfoClass userinfo)
        {
            strPassword = userinfo.SignPassword;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string strPassword1 = passBox1.Password.Trim();
            string strPassword2 = passBox2.Password.Trim();
            string strPassword3 = passBox3.Password.Trim();

            if (strPassword1 != strPassword)
            {
                MessageBox.Show("현재 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                return;
            }

            if (strPassword2 != strPassword3)
            {
                MessageBox.Show("신규 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                return;
            }

            mainWindow.SetSignerPassword(passBox3.Password);

            // The caller must set Owner before Save or Cancel is clicked, because both handlers
            // focus it. SignWindow sets it to itself.
            this.Owner.Focus();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Owner.Focus();
            this.Close();
        }
    }
}
