/*
 * Signs the current document for a user. SetSignInfo fills the fields from a UserInfoClass and
 * must run before any button is used, since the sign path reads that object. Signing by button or
 * by Enter checks the signer name, the password and the date, and asks for confirmation when no
 * signature image id is held. It then passes the date as yyyy-MM-dd to MainWindow.ProcessSign and
 * closes. The image buttons add or remove the signature image through MainWindow and keep signFid
 * in step with the signer id recorded there. The password button opens SignSettingWindow owned by
 * this window.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using Path = System.IO.Path;
using WinForms = System.Windows.Forms;

namespace iNotePC_v3
{
    /// <summary>
    /// SignWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SignWindow : Window
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string singnerName;
        private string signPassword;
        /// <summary>
        /// Id of the signature image file. An empty or whitespace value means there is no image and
        /// triggers the confirmation prompt when signing.
        /// </summary>
        private string signFid;
        private UserInfoClass userInfoClass;
        private readonly MainWindow mainWindow;
        private readonly FileManage fileManage = new FileManage();

        public SignWindow(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        public void SetSignInfo(UserInfoClass userinfo, string fileName)
        {
            // Sets both the displayed name and the field that the sign checks test for emptiness.
            textBox1.Text = singnerName = userinfo.Name;
            signFid = userinfo.SignFid;
            UpdateSignImageInfo(fileName);
            // Sign type and page come from application settings, not from the user record.
            textBox4.Text = Properties.Settings.Default.SignType;
            textBox5.Text = Properties.Settings.Default.SignPage;
            signPassword = userinfo.SignPassword;
            userInfoClass = userinfo;

            passBox.Focus(); // 패스워드칸 바로 포커스 되도록
        }

        /// <summary>
        /// Shows the file name in black, or red placeholder text when the name is null, empty or
        /// whitespace.
        /// </summary>
        private void UpdateSignImageInfo(string filename)
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                textBox3.Text = "(없음)";
                textBox3.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
            }
            else
            {
                textBox3.Text = filename;
                textBox3.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSign_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(singnerName))
            {
                MessageBox.Show("서명자 정보가 없습니다.", "서명자 오류");
                return;
            }

            if (userInfoClass.SignPassword != this.passBox.Password)
            {
                MessageBox.Show("서명 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                return;
            }

            // SelectedDate holds midnight of the picked day, so today at 00:00 is earlier than Now
            // and passes, while tomorrow is rejected. With no date picked, the nullable comparison
            // is false and the check passes.
            if (SignDate.SelectedDate > System.DateTime.Now)
            {
                MessageBox.Show("서명 날짜는 오늘 날짜보다 클수 없습니다.", "날짜 오류");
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

            // With no date picked, the null argument formats to an empty string, so ProcessSign
            // receives "".
            mainWindow.ProcessSign(this, string.Format("{0:yyyy-MM-dd}", SignDate.SelectedDate));
            this.Close();
        }

        private void Passbox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the password box runs the same checks and signing as btnSign_Click, so both
            // paths must be changed together.
            if (e.Key == Key.Return)
            {
                if (string.IsNullOrWhiteSpace(singnerName))
                {
                    MessageBox.Show("서명자 정보가 없습니다.", "서명자 오류");
                    return;
                }

                if (userInfoClass.SignPassword != this.passBox.Password)
                {
                    MessageBox.Show("서명 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                    return;
                }

                if (SignDate.SelectedDate > System.DateTime.Now)
                {
                    MessageBox.Show("서명 날짜는 오늘 날짜보다 클수 없습니다.", "날짜 오류");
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

                mainWindow.ProcessSign(this, string.Format("{0:yyyy-MM-dd}", SignDate.SelectedDate));
                this.Close();
            }
        }

        private void ChangePasswordButtonClicked(object sender, RoutedEventArgs e)
        {
            // Owner is set before Show because SignSettingWindow focuses its owner when it closes.
            // Show is modeless, so this window stays usable in the meantime.
            SignSettingWindow signSettingWindow = new SignSettingWindow(this.mainWindow);
            signSettingWindow.Owner = this;
            signSettingWindow.SetSignInfo(this.userInfoClass);
            signSettingWindow.Show();
        }

        private void DeleteImageButtonClicked(object sender, RoutedEventArgs e)
        {
            textBox3.Text = "";
            // Logs before anything is cleared so the removed id is recorded. The file is then
            // deleted, MainWindow's sign-file info is reset and its signer id cleared before
            // signFid is emptied. After that, signing asks for confirmation.
            logger.Info("사인 이미지[" + signFid + "] 삭제..");
            mainWindow.DeleteFile(signFid);
            mainWindow.InitSignFileInfo();
            mainWindow.SetSigner("");
            signFid = "";

            UpdateSignImageInfo("");
        }

        private void ImageBrowseButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only one .jpg or .png file can be picked, and cancelling the dialog leaves
            // everything unchanged.
            var open = new WinForms.OpenFileDialog
            {
                Multiselect = false,
                Filter = "Image file (*.jpg;*.png)|*.jpg;*.png"
            };

            var result = open.ShowDialog();

            if (result != WinForms.DialogResult.OK)
            {
                return;
            }

            var path = open.FileName;

            if (!string.IsNullOrWhiteSpace(path))
            {
                // One new GUID serves as the file id given to CreateFile, as the signer id and as
                // signFid, tying the three together. For a picked sig.png, ContentType is ".png"
                // and Name is "sig.png".
                var newGuid = Guid.NewGuid().ToString();
                var info = new FileInfoClass(newGuid, "");
                info.ContentType = Path.GetExtension(path);
                info.Name = Path.GetFileName(path);
                info.Path = path;
                info.FileSize = fileManage.GetFileSize(path);
                mainWindow.CreateFile(ref info, path);
                mainWindow.SetSigner(newGuid);
                signFid = newGuid;
                // Refreshes MainWindow's sign-file info after the new file and signer are
                // recorded.
                mainWindow.GetSignFileInfo();

                UpdateSignImageInfo(Path.GetFileName(path));
            }
        }
    }
}
