/*
 * Edits the inspector's password and signature image (jpg or png) and writes them through the
 * MainWindow given to the constructor. SetInspectInfo seeds strPassword, strFileId and the fields
 * from an InspectorInfoClass, and btnFind_Click records an image path in filePath. btnSave_Click
 * either changes the password, or registers a picked image under a new GUID with CreateFile and
 * passes the password and file id to SetInspector. btnInit_Click and btnReset_Click delete the
 * stored image and clear its id; Init also blanks the password.
 */
using System;
using System.Windows;

using WinForm = System.Windows.Forms;
using iNotePC_v3.Properties;
using System.IO;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Security.Policy;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Windows.Automation.Peers;
using iNotePC_v3.util;
using iNotePC_v3.data;

namespace iNotePC_v3
{
    /// <summary>
    /// InspectSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InspectSettingWindow : Window
    {
        public InspectSettingWindow()
        {
            InitializeComponent();
        }

        // Owner may be another dialog (InspectWindow), so the main window is passed in.
        private MainWindow mainWindow;

        /// <summary>
        /// Chaining to this() runs InitializeComponent before SetInspectInfo touches the controls;
        /// the null file name leaves textBox2 empty.
        /// </summary>
        public InspectSettingWindow(MainWindow mainWindow, InspectorInfoClass inspectinfo) : this()
        {
            this.mainWindow = mainWindow;
            SetInspectInfo(inspectinfo, null);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// filePath is the newly picked image and stays null until btnFind_Click runs. strFileId is
        /// the image id sent with every SetInspector call from btnSave_Click.
        /// </summary>
        string filePath, strFileName, strPassword, strNewPassword, strFileId;



        public void SetInspectInfo(InspectorInfoClass inspectinfo, string fileName)
        {
            strPassword = inspectinfo.Password;
            strFileName = fileName;

            if (!string.IsNullOrWhiteSpace(strPassword))
            {
                // Because passBox1 is pre-filled with the stored password, the passBox1 check in
                // btnSave_Click passes unless the user edits that box.
                passBox1.Password = strPassword;
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                textBox2.Text = "";
            }
            else
            {
                textBox2.Text = strFileName;
            }

            // Keeping the existing id lets a save without a new image resend it, and lets
            // btnInit_Click and btnReset_Click delete it.
            strFileId = inspectinfo.FileId;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mw = mainWindow;

            // The path depends on curpass. If it matches the stored password and either new
            // password box has text, the password changes. Otherwise the image and passBox1 are
            // saved. When nothing is stored and curpass is empty, they match and the image path is
            // taken.
            if (curpass.Password == strPassword)
            {
                if (!string.IsNullOrWhiteSpace(passBox2.Password) || !string.IsNullOrWhiteSpace(passBox3.Password))
                {
                    // The new password and its confirmation must be equal.
                    if (passBox2.Password == passBox3.Password)
                    {
                        strNewPassword = passBox2.Password;
                        // The image id is resent unchanged; a picked image is not uploaded on this
                        // path.
                        mw.SetInspector(strNewPassword, strFileId);
                    }
                    else
                    {
                        MessageBox.Show("신규 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                        return;
                    }

                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        // Each save with a picked image makes a new GUID, which replaces strFileId
                        // and is what SetInspector receives.
                        strFileId = Guid.NewGuid().ToString();
                        FileInfoClass attFileInfo = new FileInfoClass(strFileId, "");
                        attFileInfo.ContentType = Path.GetExtension(filePath);
                        attFileInfo.Name = Path.GetFileName(filePath);
                        attFileInfo.Path = filePath;
                        attFileInfo.FileSize = mw.GetFileSize(filePath);
                        mw.CreateFile(ref attFileInfo, filePath);
                    }

                    // passBox1 must equal the stored password; when no password is stored, its
                    // text becomes the first one. Example: strPassword "" and passBox1 "abc" gives
                    // SetInspector("abc", strFileId).
                    if (passBox1.Password == strPassword)
                    {
                        mw.SetInspector(passBox1.Password, strFileId);
                    }
                    else if (string.IsNullOrWhiteSpace(strPassword))
                    {
                        mw.SetInspector(passBox1.Password, strFileId);
                    }
                    else
                    {
                        MessageBox.Show(" 비밀번호가 일치하지 않습니다.", "비밀 번호 오류");
                        return;
                    }

                }
            }
            else
            {
                // The image is created before the passBox1 check, so a mismatch below still leaves
                // the new file created.
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    strFileId = Guid.NewGuid().ToString();
                    FileInfoClass attFileInfo = new FileInfoClass(strFileId, "");
                    attFileInfo.ContentType = Path.GetExtension(filePath);
                    attFileInfo.Name = Path.GetFileName(filePath);
                    attFileInfo.Path = filePath;
                    attFileInfo.FileSize = mw.GetFileSize(filePath);
                    mw.CreateFile(ref attFileInfo, filePath);
                }

                if (passBox1.Password == strPassword)
                {
                    mw.SetInspector(passBox1.Password, strFileId);
                }
                else if (string.IsNullOrWhiteSpace(strPassword))
                {
                    mw.SetInspector(passBox1.Password, strFileId);
                }
                else
                {
                    MessageBox.Show(" 비밀번호가 일치하지 않습니다.", "비밀 번호 오류");
                    return;
                }
            }



            // Reached after any successful SetInspector call; every mismatch returned earlier and
            // left the dialog open.
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

            Close();
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            WinForm.OpenFileDialog opfd = new WinForm.OpenFileDialog();

            opfd.Multiselect = false;

            opfd.Filter = "Image file (*.jpg;*.png)|*.jpg;*.png";

            if (opfd.ShowDialog() == WinForm.DialogResult.OK)
            {
                filePath = opfd.FileName;
                textBox2.Text = Path.GetFileName(filePath);
            }
        }

        /// <summary>
        /// Clears both the image and the password. The dialog stays open and filePath keeps any
        /// image picked earlier, so a later Save still uploads it.
        /// </summary>
        private void btnInit_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mw = mainWindow;

            textBox2.Text = "";
            mw.DeleteFile(this.strFileId);
            mw.InitInspectFileInfo();
            mw.SetInspector("", "");
            this.strPassword = "";
            this.strFileName = "";
            this.strFileId = "";
            MessageBox.Show("점검설정 정보가 초기화 되었습니다.", "정보 초기화");

        }

        /// <summary>
        /// Works like btnInit_Click but keeps the password: SetInspector gets strPassword with an
        /// empty id, and no message is shown.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            textBox2.Text = "";
            MainWindow mw = mainWindow;
            mw.DeleteFile(strFileId);
            mw.InitInspectFileInfo();
            mw.SetInspector(strPassword, "");
            this.strFileName = "";
            this.strFileId = "";
        }
    }
}
