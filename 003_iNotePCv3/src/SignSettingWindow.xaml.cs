/*
 * Lets the user set a signer password and a signature image (.jpg or .png) and hands both to the
 * owning MainWindow. SetSignInfo fills the boxes first. Find only records the picked path. Save
 * checks the passwords, registers a picked image under a new GUID through CreateFile, then calls
 * SetSigner. Init clears password and image on the owner at once, and Reset clears only the image.
 * Save, Init and Reset cast Owner to MainWindow, so the owner must be one.
 */
using iNotePC_v3.Properties;
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace iNotePC_v3
{
    /// <summary>
    /// SignSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SignSettingWindow : Window
    {
        /// <summary>
        /// filePath is set only by btnFind_Click and stays null until an image is picked; strFileId
        /// is replaced by a new GUID whenever Save registers a picked file.
        /// </summary>
        string filePath, strFileName, strPassword, strNewPassword, strFileId;

        public SignSettingWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Call before the user saves: otherwise strPassword stays null and Save treats the signer
        /// as having no password. Because passBox1 is prefilled with the stored password, the later
        /// passBox1 == strPassword test passes unless the user edits that box.
        /// </summary>
        public void SetSignInfo(StructUserInfo userinfo, string fileName)
        {
            strPassword = userinfo.SignPassword; //비밀번호 설정
            strFileName = fileName; //파일명 설정

            if (!string.IsNullOrWhiteSpace(strPassword))
            {
                passBox1.Password = strPassword;
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                textBox1.Text = "";
            }
            else
            {
                textBox1.Text = strFileName;
            }

            strFileId = userinfo.SignFid;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = (MainWindow)Owner;

            // Three paths follow: a matching current password with a new one typed, a matching one
            // with both new boxes blank, and a non-matching one; the last two run the same steps.
            if (curpass.Password == strPassword) //서명자 비밀번호 일치할시 (변경)
            {
                // A single non-blank box is enough to enter here, so one filled box and one empty
                // box fail the equality check and show the mismatch message.
                if (!string.IsNullOrWhiteSpace(passBox2.Password) || !string.IsNullOrWhiteSpace(passBox3.Password))
                {
                    if (passBox2.Password == passBox3.Password)
                    {
                        // Without a picked image, the existing strFileId goes to SetSigner
                        // unchanged, which keeps the earlier image.
                        if (!string.IsNullOrWhiteSpace(filePath))
                        {
                            strFileId = Guid.NewGuid().ToString();
                            StructFileInfo fileinfo = new StructFileInfo(strFileId, "");
                            // GetExtension keeps the dot: for "C:\a\sign.png" ContentType is
                            // ".png" and Name is "sign.png".
                            fileinfo.ContentType = Path.GetExtension(filePath); //파일형식 설정
                            fileinfo.Name = Path.GetFileName(filePath); //파일명 설정
                            fileinfo.Path = filePath; //경로 설정
                            fileinfo.FileSize = window.GetFileSize(filePath); //파일크기 설정
                            window.CreateFile(ref fileinfo, filePath); //파일정보 생성
                        }
                        strNewPassword = passBox2.Password;
                        window.SetSigner(strNewPassword, strFileId);
                    }
                    else
                    {
                        MessageBox.Show("신규 비밀번호가 일치하지 않습니다.", "비밀 번호 오류");
                        return;
                    }
                }
                else //이미지 파일을 변경안하고 비밀번호도 변경안했을 경우 기존 저장했던 경로 fileid 저장
                {
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        strFileId = Guid.NewGuid().ToString();
                        StructFileInfo fileinfo = new StructFileInfo(strFileId, "");
                        fileinfo.ContentType = Path.GetExtension(filePath); //파일형식 설정
                        fileinfo.Name = Path.GetFileName(filePath); //파일명 설정
                        fileinfo.Path = filePath; //경로 설정
                        fileinfo.FileSize = window.GetFileSize(filePath); //파일크기 설정
                        window.CreateFile(ref fileinfo, filePath); //파일정보 생성
                    }
                    // Accepts when passBox1 still equals the stored password, or when none was
                    // stored, in which case passBox1's text becomes the password.
                    if (passBox1.Password == strPassword)
                    {
                        window.SetSigner(passBox1.Password, strFileId); //파일경로, 서명자, fileid 세팅
                    }
                    else if (string.IsNullOrWhiteSpace(strPassword)) //비밀번호 설정을 안했을 경우(비밀번호 공백)
                    {
                        window.SetSigner(passBox1.Password, strFileId);
                    }
                    else
                    {
                        MessageBox.Show("비밀번호가 일치하지 않습니다.", "비밀 번호 오류");
                        return;
                    }
                }
            }
            else //비밀번호 미변경시 (저장내용 유지)
            {
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    strFileId = Guid.NewGuid().ToString();
                    StructFileInfo fileinfo = new StructFileInfo(strFileId, "");
                    fileinfo.ContentType = Path.GetExtension(filePath); //파일형식 설정
                    fileinfo.Name = Path.GetFileName(filePath); //파일명 설정
                    fileinfo.Path = filePath; //경로 설정
                    fileinfo.FileSize = window.GetFileSize(filePath); //파일크기 설정
                    window.CreateFile(ref fileinfo, filePath); //파일정보 생성
                }

                if (passBox1.Password == strPassword)
                {
                    window.SetSigner(passBox1.Password, strFileId); //파일경로, 서명자, fileid 세팅
                }
                else if (string.IsNullOrWhiteSpace(strPassword)) //비밀번호 설정을 안했을 경우(비밀번호 공백)
                {
                    window.SetSigner(passBox1.Password, strFileId);
                }
                else
                {
                    MessageBox.Show(" 비밀번호가 일치하지 않습니다.");
                    return;
                }
            }
            // Reached only after SetSigner ran, because each failed check returns first and leaves
            // the window open.
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The stored image is deleted by its id and SetSigner gets empty values; the window stays
        /// open afterward.
        /// </summary>
        private void btnInit_Click(object sender, RoutedEventArgs e)
        {
            MainWindow window = (MainWindow)Owner;
            textBox1.Text = "";
            window.DeleteFile(strFileId);
            window.InitSignFileInfo();
            window.SetSigner("", "");
            strPassword = "";
            strFileName = "";
            strFileId = "";
            MessageBox.Show("서명설정 정보가 초기화 되었습니다.", "정보 초기화");
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd;
            ofd = new OpenFileDialog();
            ofd.Multiselect = false;
            // Picking only updates filePath and the shown name; nothing reaches the owner until
            // Save.
            ofd.Filter = "Image file (*.jpg;*.png)|*.jpg;*.png";

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filePath = ofd.FileName;
                textBox1.Text = Path.GetFileName(filePath);
            }
        }

        /// <summary>
        /// Unlike btnInit_Click, this keeps the password by passing strPassword with an empty file
        /// id; filePath is left as it was.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            textBox1.Text = "";
            MainWindow window = (MainWindow)Owner;
            window.DeleteFile(strFileId);
            window.InitSignFileInfo();
            window.SetSigner(strPassword, "");
            strFileName = "";
            strFileId = "";
        }
    }
}
