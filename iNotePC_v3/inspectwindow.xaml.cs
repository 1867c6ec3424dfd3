/*
 * Runs the inspection dialog for the main window. SetInspectInfo loads the inspector, the current
 * note and its preserve-file info, and fills a three-entry combo box. The selected combo index
 * becomes selectedNoteIndex, which decides which controls are visible and which checks run. The
 * Sign button and the Enter key in the password box validate the input for that mode, then call
 * MainWindow.ProcessInspect with the mode, an optional PDF path and the chosen date. Browsing for
 * or deleting the signature image is passed through to the main window's file methods.
 */
using iNotePC_v3.data;
using iNotePC_v3.util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Windows.Documents;
using Image = System.Windows.Controls.Image;

namespace iNotePC_v3
{
    public partial class InspectWindow : Window
    {
        /// <summary>
        /// Combo source holding three entries. Code reads only the selected index, never the value
        /// field, so the order of the entries defines modes 0, 1 and 2.
        /// </summary>
        public List<ComboBoxItem> itemsNote { get; set; }

        /// <summary>
        /// Copied from the inspector info in SetInspectInfo. An empty or whitespace name blocks
        /// both sign paths.
        /// </summary>
        private String inspectorName;
        /// <summary>
        /// Id of the inspector's signature image. It is replaced with a new GUID when a new image
        /// is browsed, and an empty value triggers a confirmation prompt before signing.
        /// </summary>
        private String fileId;
        /// <summary>
        /// PDF path picked through btnFind. It is passed to ProcessInspect in modes 1 and 2, while
        /// mode 0 passes null instead.
        /// </summary>
        private String filePath;

        /// <summary>
        /// Snapshots of the main window's current note, handed in by SetInspectInfo. The sign paths
        /// and the mode-change handler dereference them, so SetInspectInfo must run before the user
        /// interacts with the window.
        /// </summary>
        private FileInfoClass CurrentPreserveFileInfo;
        private NoteInfoClass CurrentNoteInfo;

        /// <summary>
        /// Used here only to read the size of a browsed image file.
        /// </summary>
        private readonly FileManage fileManage = new FileManage();

        /// <summary>
        /// Window passed to the constructor, used for the image file operations. The sign paths
        /// instead cast Owner to MainWindow, so Owner must also be set to a MainWindow before
        /// signing.
        /// </summary>
        private readonly MainWindow mainWindow;

        /// <summary>
        /// Holds the password that passBox is compared with. It is also passed to the settings
        /// window that changes that password.
        /// </summary>
        private InspectorInfoClass inspectInfo;

        /// <summary>
        /// Mirror of comboBoxNote.SelectedIndex, set only in comboBoxNote_SelectionChanged: 0 is
        /// the currently open note, 1 is an inspection-request note loaded from a PDF, and 2 is an
        /// inspection-completed note.
        /// </summary>
        private int selectedNoteIndex;

        public InspectWindow(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            InitializeComponent();

            // At this point the combo box has no ItemsSource. The list is built and attached later
            // in SetInspectInfo.
            this.comboBoxNote.SelectedIndex = 0;
        }

        //프로그램 아이콘 제거
        protected override void OnSourceInitialized(EventArgs e)
        {
            util.IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Loads the state the dialog needs and resets the combo list on every call. The image
        /// label shows the given fileName only when the inspector has a signature image id, and
        /// otherwise shows a placeholder in the "not existing" brush.
        /// </summary>
        public void SetInspectInfo(InspectorInfoClass inspectinfo, string fileName, NoteInfoClass CurrentNoteInfo, FileInfoClass CurrentPreserveFileInfo)
        {
            inspectInfo = inspectinfo;
            this.CurrentNoteInfo = CurrentNoteInfo;
            this.CurrentPreserveFileInfo = CurrentPreserveFileInfo;

            // One chained assignment fills both the visible name box and the inspectorName field
            // that the sign paths check.
            textBox1.Text = inspectorName = inspectinfo.Name;
            fileId = inspectinfo.FileId;

            //서명 이미지가 없을 경우(기본값)
            if(string.IsNullOrWhiteSpace(inspectinfo.FileId))
            {
                inspectImageText.Text = "(없음)";
                inspectImageText.Foreground = data.CommonBrush.inspectNotExistForegroundBrush;
            }
            else //있을 경우
            {
                inspectImageText.Text = fileName;
                inspectImageText.Foreground = data.CommonBrush.inspectExistForegroundBrush;
            }

            // Shows the inspection type stored in the user settings. It is not read again in this
            // window.
            textBox4.Text = Properties.Settings.Default.InspectType;

            itemsNote = new List<ComboBoxItem>();
            itemsNote.Add(new ComboBoxItem() { name = "현재열린노트", value = "0" });
            itemsNote.Add(new ComboBoxItem() { name = "점검요청노트", value = "1" });
            itemsNote.Add(new ComboBoxItem() { name = "점검완료노트", value = "2" });

            // These enabled states match mode 0, where no PDF needs to be chosen.
            this.comboBoxNote.IsEnabled = true;
            this.textBox5.IsEnabled = false;
            this.btnFind.IsEnabled = false;

            this.comboBoxNote.ItemsSource = itemsNote;

            // Focusing the password box lets the user type and press Enter, which runs
            // Passbox_KeyDown.
            passBox.Focus();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Checks run in a fixed order and each failure returns early with a message box, so
        /// ProcessInspect and Close are reached only when every check for the selected mode passes.
        /// </summary>
        private void btnSign_Click(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrWhiteSpace(inspectorName))
            {
                MessageBox.Show("점검자 정보가 없습니다.", "점검자 오류");
                return;
            }
            // Mode 2 skips the password check. For example, with a wrong password and index 2 the
            // first operand is true but the second is false, so signing continues.
            if(inspectInfo.Password != passBox.Password && selectedNoteIndex != 2)
            {
                MessageBox.Show("점검 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                return;
            }
            // A missing signature image is not fatal. The user can press OK to go on without one,
            // while Cancel aborts.
            if(string.IsNullOrWhiteSpace(fileId) && selectedNoteIndex != 2)
            {
                if (MessageBox.Show("서명이미지가 없습니다.\n서명을 진행하시겠습니까?", "서명 이미지 확인", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // The main window is taken from Owner here, not from the field set in the constructor.
            MainWindow mainWindow = (MainWindow)Owner;
            if (selectedNoteIndex == 0)
            {
                //현재 열린 노트에 대해 점검
                if (mainWindow.GetCurNoteStatus() == 1)
                {
                    // When the main window reports note status 1, the preserve file is identified
                    // by CurrentPreserveFileInfo.FileId. Any other status uses
                    // CurrentNoteInfo.PreserveFile instead.
                    if (string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                    {
                        MessageBox.Show("현재 노트가 열려있지 않거나, 보존파일 정보가 없습니다.", "오류");
                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                    {
                        MessageBox.Show("현재 노트가 열려있지 않거나, 보존파일 정보가 없습니다.", "오류");
                        return;
                    }
                }
                // A Status2 of "L" means the note is locked per the message, and must be unlocked
                // first. A null or empty Status2 skips this check.
                if (CurrentNoteInfo.Status2 != null && CurrentNoteInfo.Status2.Length != 0)
                {
                    if (CurrentNoteInfo.Status2.Equals("L"))
                    {
                        MessageBox.Show("현재 노트가 잠겨있습니다.\n잠금 해제 후 시도하세요.", "오류");
                        return;
                    }
                }
                // Mode 0 refuses a note whose Status is "R" (still being written), "I" (already
                // inspected) or "T" (already certified), as the messages state. Any other value,
                // or an empty one, is allowed.
                if (CurrentNoteInfo.Status != null && CurrentNoteInfo.Status.Length != 0)
                {
                    if (CurrentNoteInfo.Status.Equals("R"))
                    {
                        MessageBox.Show("현재 작성중인 노트입니다.\n서명하기 후 시도하세요.", "오류");
                        return;
                    }
                    else if (CurrentNoteInfo.Status.Equals("I"))
                    {
                        MessageBox.Show("점검 완료된 노트입니다.\n파일 삭제 후 시도하세요.", "오류");
                        return;
                    }
                    else if (CurrentNoteInfo.Status.Equals("T"))
                    {
                        MessageBox.Show("인증 완료된 노트입니다.\n파일 삭제 후 시도하세요.", "오류");
                        return;
                    }
                }

                // SelectedDate is nullable, and a comparison with null is false, so a cleared date
                // passes this check. A date picked as today is midnight, which is not later than
                // now, so today is accepted.
                if (InspectDate.SelectedDate > DateTime.Now)
                {
                    MessageBox.Show("점검 날짜는 오늘 날짜보다 클수 없습니다.", "날짜 오류");
                    return;
                }

                // The date is formatted as a four-digit year, month and day joined by dashes. A
                // null SelectedDate formats as an empty string.
                mainWindow.ProcessInspect(this, 0, null, String.Format("{0:yyyy-MM-dd}", InspectDate.SelectedDate));
            }
            else if(selectedNoteIndex == 1)
            {
                //PDF 파일 로드에서 바로 점검
                if(string.IsNullOrWhiteSpace(filePath))
                {
                    // Mode 1 needs a PDF chosen through btnFind, and that file must still exist on
                    // disk when signing.
                    MessageBox.Show("보존(PDF) 파일을 선택하세요.", "오류");
                    return;
                }
                if(!System.IO.File.Exists(filePath))
                {
                    MessageBox.Show("보존(PDF) 파일이 존재하지 않습니다.", "오류");
                    return;
                }

                if (InspectDate.SelectedDate > DateTime.Now)
                {
                    MessageBox.Show("점검 날짜는 오늘 날짜보다 클수 없습니다.", "날짜 오류");
                    return;
                }

                // The chosen PDF path goes to ProcessInspect as the source file for mode 1.
                mainWindow.ProcessInspect(this, 1, filePath, String.Format("{0:yyyy-MM-dd}", InspectDate.SelectedDate));
        }
            else
            {
                // A note status of 2 from the main window is rejected with a message that only
                // personal-folder notes may be used.
                if (mainWindow.GetCurNoteStatus() == 2)
                {
                    MessageBox.Show("개인폴더 노트만 사용 가능합니다.", "오류");
                    return;
                }
                // Mode 2 requires preserve-file info regardless of the note status, unlike mode 0,
                // which can fall back to CurrentNoteInfo.PreserveFile.
                if(string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                {
                    MessageBox.Show("보존파일(PDF) 정보가 없습니다.", "오류");
                    return;
                }
                if (CurrentNoteInfo.Status2 != null && CurrentNoteInfo.Status2.Length != 0)
                {
                    if (CurrentNoteInfo.Status2.Equals("L"))
                    {
                        MessageBox.Show("현재 노트가 잠겨있습니다.\n잠금 해제 후 시도하세요.", "오류");
                        return;
                    }
                }
                // In mode 2 only the certified status "T" blocks. Notes with status "R" or "I" are
                // allowed through.
                if (CurrentNoteInfo.Status != null && CurrentNoteInfo.Status.Length != 0)
                {
                    if (CurrentNoteInfo.Status.Equals("T"))
                    {
                        MessageBox.Show("인증 완료된 노트입니다.\n파일 삭제 후 시도하세요.", "오류");
                        return;
                    }
                }

                // Mode 2 does no future-date check here before calling ProcessInspect.
                mainWindow.ProcessInspect(this, 2, filePath, String.Format("{0:yyyy-MM-dd}", InspectDate.SelectedDate));
            }

            // Closes the dialog only after ProcessInspect has been called for one of the three
            // modes.
            Close();
        }

        /// <summary>
        /// Enter in the password box repeats the Sign checks. Here the password is compared in
        /// every mode, including mode 2.
        /// </summary>
        private void Passbox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == System.Windows.Input.Key.Return)
            {
                if (string.IsNullOrWhiteSpace(inspectorName))
                {
                    MessageBox.Show("점검자 정보가 없습니다.", "점검자 오류");
                    return;
                }
                if (inspectInfo.Password != passBox.Password)
                {
                    MessageBox.Show("점검 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                    return;
                }
                // Same prompt as in btnSign_Click: OK continues without a signature image and
                // Cancel stops.
                if (string.IsNullOrWhiteSpace(fileId) && selectedNoteIndex != 2)
                {
                    if (MessageBox.Show("서명이미지가 없습니다.\n서명을 진행하시겠습니까?", "서명 이미지 확인", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }

                MainWindow mainWindow = (MainWindow)Owner;
                if(selectedNoteIndex == 0)
                {
                    //현재 열린 노트에 대해 점검
                    if (mainWindow.GetCurNoteStatus() == 1)
                    {
                        if (string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                        {
                            MessageBox.Show("현재 노트가 열려있지 않거나, 보존파일 정보가 없습니다.", "오류");
                            return;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                        {
                            MessageBox.Show("현재 노트가 열려있지 않거나, 보존파일 정보가 없습니다.", "오류");
                            return;
                        }
                    }
                    if (CurrentNoteInfo.Status2 != null && CurrentNoteInfo.Status2.Length != 0)
                    {
                        if (CurrentNoteInfo.Status2.Equals("L"))
                        {
                            MessageBox.Show("현재 노트가 잠겨있습니다.\n잠금 해제 후 시도하세요.", "오류");
                            return;
                        }
                    }
                    if (CurrentNoteInfo.Status != null && CurrentNoteInfo.Status.Length != 0)
                    {
                        if (CurrentNoteInfo.Status.Equals("R"))
                        {
                            MessageBox.Show("현재 작성중인 노트입니다.\n서명하기 후 시도하세요.", "오류");
                            return;
                        }
                        else if (CurrentNoteInfo.Status.Equals("I"))
                        {
                            MessageBox.Show("점검 완료된 노트입니다.\n파일 삭제 후 시도하세요.", "오류");
                            return;
                        }
                        else if (CurrentNoteInfo.Status.Equals("T"))
                        {
                            MessageBox.Show("인증 완료된 노트입니다.\n파일 삭제 후 시도하세요.", "오류");
                            return;
                        }
                    }

                    if (InspectDate.SelectedDate > DateTime.Now)
                    {
                        MessageBox.Show("점검 날짜는 오늘 날짜보다 클수 없습니다.", "날짜 오류");
                        return;
                    }

                    // Mode 0 passes no PDF path, because the note is already open in the main
                    // window.
                    mainWindow.ProcessInspect(this, 0, null, String.Format("{0:yyyy-MM-dd}", InspectDate.SelectedDate));
                }
                else if (selectedNoteIndex == 1)
                {
                    //PDF 파일 로드에서 바로 점검
                    if (string.IsNullOrWhiteSpace(filePath))
                    {
                        MessageBox.Show("보존(PDF) 파일을 선택하세요.", "오류");
                        return;
                    }
                    if (!System.IO.File.Exists(filePath))
                    {
                        MessageBox.Show("보존(PDF) 파일이 존재하지 않습니다.", "오류");
                        return;
                    }

                    // In this key path, mode 1 calls ProcessInspect without the future-date check.
                    mainWindow.ProcessInspect(this, 1, filePath, String.Format("{0:yyyy-MM-dd}", InspectDate.SelectedDate));
                }
                else
                {
                    if (mainWindow.GetCurNoteStatus() == 2)
                    {
                        MessageBox.Show("개인폴더 노트만 사용 가능합니다.", "오류");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                    {
                        MessageBox.Show("보존파일(PDF) 정보가 없습니다.", "오류");
                        return;
                    }
                    if (CurrentNoteInfo.Status2 != null && CurrentNoteInfo.Status2.Length != 0)
                    {
                        if (CurrentNoteInfo.Status2.Equals("L"))
                        {
                            MessageBox.Show("현재 노트가 잠겨있습니다.\n잠금 해제 후 시도하세요.", "오류");
                            return;
                        }
                    }
                    if (CurrentNoteInfo.Status != null && CurrentNoteInfo.Status.Length != 0)
                    {
                        if (CurrentNoteInfo.Status.Equals("T"))
                        {
                            MessageBox.Show("인증 완료된 노트입니다.\n파일 삭제 후 시도하세요.", "오류");
                            return;
                        }
                    }

                    // Unlike btnSign_Click, this path checks the date for mode 2 too.
                    if (InspectDate.SelectedDate > DateTime.Now)
                    {
                        MessageBox.Show("점검 날짜는 오늘 날짜보다 클수 없습니다.", "날짜 오류");
                        return;
                    }

                    mainWindow.ProcessInspect(this, 2, filePath, String.Format("{0:yyyy-MM-dd}", InspectDate.SelectedDate));
                }  
                
                // Reached only when the Enter key passed every check for the current mode.
                Close();
            }
        }

        /// <summary>
        /// Resets the label to the placeholder first, then asks the main window to delete the image
        /// file, reset its inspect-file info and clear the inspector's image id with an empty
        /// string.
        /// </summary>
        private void DeleteImageButtonClicked(object sender, RoutedEventArgs e)
        {
            //파일 삭제 이후, 메인창에 click 이벤트

            inspectImageText.Text = "(없음)";
            inspectImageText.Foreground = data.CommonBrush.inspectNotExistForegroundBrush;

            // fileId still holds the old id after this call.
            mainWindow.DeleteFile(fileId);
            mainWindow.InitInspectFileInfo();
            mainWindow.SetInspectorImage("");
        }

        /// <summary>
        /// Accepts a single .jpg or .png file. Cancelling the dialog or getting an empty path
        /// leaves everything unchanged.
        /// </summary>
        private void ImageBrowseButtonClicked(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Multiselect = false;
            dlg.Filter = "Image file (*.jpg;*.png)|*.jpg;*.png";

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String path = dlg.FileName;
                if(!string.IsNullOrWhiteSpace(path))
                {
                    inspectImageText.Text = System.IO.Path.GetFileName(path);
                    inspectImageText.Foreground = data.CommonBrush.inspectExistForegroundBrush;
                    // Each browsed image gets a fresh GUID as its id, so choosing a new image
                    // never reuses the previous id.
                    fileId = Guid.NewGuid().ToString();
                    FileInfoClass fileInfo = new FileInfoClass(fileId, "");
                    // GetExtension includes the leading dot, so a file picture.png stores ".png"
                    // as the content type.
                    fileInfo.ContentType = System.IO.Path.GetExtension(path);
                    fileInfo.Name = System.IO.Path.GetFileName(path);
                    fileInfo.Path = path;
                    fileInfo.FileSize = fileManage.GetFileSize(path);
                    // The file info is passed by ref, so CreateFile may replace or update it. The
                    // new id is then stored as the inspector's image and the main window reloads
                    // its inspect-file info.
                    this.mainWindow.CreateFile(ref fileInfo, path);
                    mainWindow.SetInspectorImage(fileId);
                    mainWindow.GetInspectFileInfo();
                }
            }
        }

        /// <summary>
        /// Only a path is stored here. Whether the file exists is checked later, when signing in
        /// mode 1.
        /// </summary>
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            var file = new System.Windows.Forms.OpenFileDialog();

            file.Multiselect = false;
            file.Filter = "pdf file (*.pdf;)|*.pdf";

            if (file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filePath = file.FileName;
                textBox5.Text = System.IO.Path.GetFileName(filePath);
                // The box only shows the file name, and the full path stays in filePath.
                textBox5.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Opens the password settings as a modeless child of this window, passing the same
        /// inspectInfo object.
        /// </summary>
        private void ChangePasswordButtonClicked(object sender, RoutedEventArgs e)
        {
            InspectSettingWindow inspectSettingWindow = new InspectSettingWindow(mainWindow, inspectInfo);
            inspectSettingWindow.Owner = this;
            inspectSettingWindow.Show();
        }

        /// <summary>
        /// Adjusts visibility, enabled states and the button caption to the chosen mode. Modes 0
        /// and 1 show the password and date controls with the caption "점검", while mode 2 hides
        /// them, shows InspectText and changes the caption to "적용".
        /// </summary>
        private void comboBoxNote_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.selectedNoteIndex = this.comboBoxNote.SelectedIndex;
            if(selectedNoteIndex == 0)
            {
                this.textBox5.IsEnabled = false;
                this.btnFind.IsEnabled = false;
                this.textBlock6.Visibility = Visibility.Visible;
                this.textBlock7.Visibility = Visibility.Visible;
                this.passBox.Visibility = Visibility.Visible;
                this.InspectDate.Visibility = Visibility.Visible;
                this.InspectText.Visibility = Visibility.Collapsed;
                this.btnSign.Content = "점검";
                // In mode 0, signing is enabled if either CurrentPreserveFileInfo.FileId or
                // CurrentNoteInfo.PreserveFile is present. If both are empty, the button, password
                // box and date picker are all disabled.
                if (string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                {
                    if(CurrentNoteInfo != null && !string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
                    {
                        this.btnSign.IsEnabled = true;
                        this.passBox.IsEnabled = true;
                        this.InspectDate.IsEnabled = true;
                    }
                    else
                    {
                        this.btnSign.IsEnabled = false;
                        this.passBox.IsEnabled = false;
                        this.InspectDate.IsEnabled = false;
                    }
                }
                else
                {
                    this.btnSign.IsEnabled = true;
                    this.passBox.IsEnabled = true;
                    this.InspectDate.IsEnabled = true;
                }
            }
            else if(selectedNoteIndex == 1)
            {
                // Mode 1 clears the displayed file name and enables the PDF picker, together with
                // the password and date controls.
                this.textBox5.IsEnabled = true;
                this.textBox5.IsReadOnly = true;
                this.textBox5.Text = "";
                this.btnFind.IsEnabled = true;
                this.passBox.IsEnabled = true;
                this.InspectDate.IsEnabled = true;

                this.textBlock6.Visibility = Visibility.Visible;
                this.textBlock7.Visibility = Visibility.Visible;
                this.passBox.Visibility = Visibility.Visible;
                this.InspectDate.Visibility = Visibility.Visible;
                this.InspectText.Visibility = Visibility.Collapsed;
                this.btnSign.Content = "점검";
            }
            else
            {
                // Owner must already be a MainWindow when mode 2 is chosen, because its note
                // status is read here.
                MainWindow mainWindow = (MainWindow)Owner;

                this.textBlock6.Visibility = Visibility.Collapsed;
                this.textBlock7.Visibility = Visibility.Collapsed;
                this.passBox.Visibility = Visibility.Collapsed;
                this.InspectDate.Visibility = Visibility.Collapsed;
                this.InspectText.Visibility = Visibility.Visible;
                this.btnSign.Content = "적용";
                this.textBox5.Text = "";
                if (mainWindow.GetCurNoteStatus() == 2)
                {
                    this.textBox5.IsEnabled = false;
                    this.btnFind.IsEnabled = false;
                }
                else
                {
                    this.textBox5.IsEnabled = true;
                    this.textBox5.IsReadOnly = true;
                    this.btnFind.IsEnabled = true;
                }
                // This check runs after the status check and sets the same two controls, so the
                // PDF picker's final state in mode 2 depends only on whether
                // CurrentPreserveFileInfo.FileId is present.
                if (string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                {
                    this.textBox5.IsEnabled = false;
                    this.btnFind.IsEnabled = false;
                }
                else
                {
                    this.textBox5.IsEnabled = true;
                    this.textBox5.IsReadOnly = true;
                    this.btnFind.IsEnabled = true;
                }
            }            
        }
    }
}
