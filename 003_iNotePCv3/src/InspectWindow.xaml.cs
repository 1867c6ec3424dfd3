/*
 * Collects the inspector's password and an inspection mode, checks the open note's state, and asks
 * the owning MainWindow to run the inspection. SetInspectInfo must be called first: it stores the
 * inspector, note and preserve-file data in fields and fills the mode list.
 * comboBoxNote_SelectionChanged stores the mode in selectedNoteIndex and reshapes the form, and
 * btnFind_Click stores a chosen PDF path in filePath. btnSign_Click and the Enter key in passBox
 * both run the checks and then call ProcessInspect with the mode. A failed check shows a message
 * and keeps the dialog open; the dialog closes only after ProcessInspect returns.
 */
using System;
using System.Collections.Generic;

using System.Windows;

using WinForm = System.Windows.Forms;
using iNotePC_v3.Properties;
using System.IO;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Xml.Serialization;
using AxOfficeViewer;
using System.Security.Policy;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;

namespace iNotePC_v3
{
    /// <summary>
    /// InspectWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InspectWindow : Window
    {
        /// <summary>
        /// Mode entries whose value strings "0", "1" and "2" match the combo box indexes that
        /// selectedNoteIndex switches on.
        /// </summary>
        public List<ComboBoxItem> itemsNote { get; set; }
        /// <summary>
        /// Stored inspection password from the inspector info; passBox input is compared to it as a
        /// plain string, so an empty stored password matches only an empty box.
        /// </summary>
        string signPassword;
        string inspectorName;
        /// <summary>
        /// fileId is the inspector's signature image id and is empty when none is set. filePath is
        /// the full path of a PDF chosen with btnFind and stays null until one is picked.
        /// </summary>
        string fileId, filePath;

        /// <summary>
        /// Set by SetInspectInfo; the checks read FileId, PreserveFile, Status and Status2 from
        /// these fields.
        /// </summary>
        StructFileInfo CurrentPreserveFileInfo;
        StructNoteInfo CurrentNoteInfo;
        /// <summary>
        /// 0 is the currently open note, 1 is an inspection-request note given as a chosen PDF, and
        /// any other value is handled as mode 2, the inspection-complete note. It stays 0 until the
        /// combo box raises SelectionChanged.
        /// </summary>
        int selectedNoteIndex;



        public InspectWindow()
        {
            InitializeComponent();
            comboBoxNote.SelectedIndex = 0;

        }

        protected override void OnSourceInitialized(EventArgs e)
        {

            IconHelper.RemoveIcon(this);
        }

        public void SetInspectInfo(StructInspectorInfo inspectinfo, string fileName, StructNoteInfo CurrentNoteInfo, StructFileInfo CurrentPreserveFileInfo)
        {
            this.CurrentNoteInfo = CurrentNoteInfo;
            this.CurrentPreserveFileInfo = CurrentPreserveFileInfo;
            // inspectorName is the first guard in both btnSign_Click and Passbox_KeyDown, so an
            // empty Name blocks both.
            textBox1.Text = inspectorName = inspectinfo.Name;
            fileId = inspectinfo.FileId;
            // With no signature image id the field shows "(없음)" in red; otherwise it shows
            // fileName in black.
            if (string.IsNullOrWhiteSpace(inspectinfo.FileId))
            {
                textBox3.Text = "(없음)";
                textBox3.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
            }
            else
            {
                textBox3.Text = fileName;
                textBox3.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
            }
            textBox4.Text = Settings.Default.InspectType;
            signPassword = inspectinfo.Password;

            this.itemsNote = new List<ComboBoxItem>();
            itemsNote.Add(new ComboBoxItem() { name = "현재열린노트", value = "0" });
            itemsNote.Add(new ComboBoxItem() { name = "점검요청노트", value = "1" });
            itemsNote.Add(new ComboBoxItem() { name = "점검완료노트", value = "2" });

            // textBox5 and btnFind start disabled to match mode 0; comboBoxNote_SelectionChanged
            // enables them for the other modes.
            comboBoxNote.IsEnabled = true;
            textBox5.IsEnabled = false;
            btnFind.IsEnabled = false;

            comboBoxNote.ItemsSource = itemsNote;
            // Focus goes to passBox so that pressing Enter submits through Passbox_KeyDown.
            passBox.Focus();


        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

            Close();
        }

        /// <summary>
        /// Runs the shared checks, then the checks for the selected mode, and only then calls
        /// ProcessInspect and closes.
        /// </summary>
        private void btnSign_Click(object sender, RoutedEventArgs e)
        {

            if (string.IsNullOrWhiteSpace(inspectorName))
            {
                MessageBox.Show("점검자 정보가 없습니다.", "점검자 오류");
                return;
            }

            // Mode 2 hides passBox, so the password match is waived there; in modes 0 and 1 a
            // mismatch stops here.
            if (signPassword != passBox.Password && this.selectedNoteIndex != 2)
            {
                MessageBox.Show("점검 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                return;
            }


            // A missing signature image is only a warning: OK continues and Cancel aborts. Mode 2
            // skips the prompt.
            if (string.IsNullOrWhiteSpace(fileId))
            {
                if (this.selectedNoteIndex != 2)
                {
                    if (MessageBox.Show("서명이미지가 없습니다.\n서명을 진행하시겠습니까?", "서명 이미지 확인", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                        return;
                }
            }

            MainWindow mw = (MainWindow)Owner; ;
            switch (selectedNoteIndex)
            {
                case 0:
                    // Which field proves a preserve file exists depends on GetCurNoteStatus():
                    // status 1 checks CurrentPreserveFileInfo.FileId, and any other status checks
                    // CurrentNoteInfo.PreserveFile.
                    if (mw.GetCurNoteStatus() == 1)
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


                    // Status2 "L" marks a locked note. Status "R", "I" and "T" each block mode 0
                    // with their own message, and any other Status passes.
                    if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.Status2) && CurrentNoteInfo.Status2.Equals("L"))
                    {
                        MessageBox.Show("현재 노트가 잠겨있습니다.\n잠금 해제 후 시도하세요.", "오류");
                        return;
                    }

                    if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.Status))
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

                    // Mode 0 passes no path argument to ProcessInspect.
                    mw.ProcessInspect(this, 0);
                    break;
                case 1:
                    // Mode 1 relies only on the chosen PDF, which must be selected and must still
                    // exist on disk at click time. The note status checks of the other modes are
                    // not applied.
                    if (string.IsNullOrWhiteSpace(filePath))
                    {
                        MessageBox.Show("보존(PDF) 파일을 선택하세요.", "오류");
                        return;
                    }
                    if (!File.Exists(filePath))
                    {
                        MessageBox.Show("보존(PDF) 파일이 존재하지 않습니다.", "오류");
                        return;
                    }
                    mw.ProcessInspect(this, 1, filePath);
                    break;
                // Reached for index 2 and for any other value such as -1. Unlike mode 0, only
                // locked notes and Status "T" are refused, so "R" and "I" notes pass.
                default:
                    // A GetCurNoteStatus() result of 2 is refused; the message says only
                    // personal-folder notes can be used.
                    if (mw.GetCurNoteStatus() == 2)
                    {
                        MessageBox.Show("개인폴더 노트만 사용 가능합니다.", "오류");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                    {
                        MessageBox.Show("보존파일(PDF) 정보가 없습니다.", "오류");
                        return;
                    }
                    if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.Status2) && CurrentNoteInfo.Status2.Equals("L"))
                    {
                        MessageBox.Show("현재 노트가 잠겨있습니다.\n잠금 해제 후 시도하세요.", "오류");
                        return;
                    }

                    if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.Status) && CurrentNoteInfo.Status.Equals("T"))
                    {
                        MessageBox.Show("인증 완료된 노트입니다.\n파일 삭제 후 시도하세요.", "오류");
                        return;
                    }

                    // filePath is not checked in this mode, so it is passed as chosen, or as null
                    // when no PDF was picked.
                    mw.ProcessInspect(this, 2, filePath);
                    break;
            }
            // Reached only after ProcessInspect; each failed check above returned early and left
            // the dialog open.
            Close();
        }

        /// <summary>
        /// Enter in passBox repeats the btnSign_Click sequence, except that here the password must
        /// match in every mode. The two copies must be kept in step by hand.
        /// </summary>
        private void Passbox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (string.IsNullOrWhiteSpace(inspectorName))
                {
                    MessageBox.Show("점검자 정보가 없습니다.", "점검자 오류");
                    return;
                }
                if (signPassword != passBox.Password)
                {
                    MessageBox.Show("점검 비밀번호가 일치하지 않습니다.", "비밀번호 오류");
                    return;

                }


                if (string.IsNullOrWhiteSpace(fileId))
                {
                    if (this.selectedNoteIndex != 2)
                    {
                        if (MessageBox.Show("서명이미지가 없습니다.\n서명을 진행하시겠습니까?", "서명 이미지 확인", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            return;
                    }
                }

                MainWindow mw = (MainWindow)Owner; ;
                switch (selectedNoteIndex)
                {
                    case 0:
                        if (mw.GetCurNoteStatus() == 1)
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
                        if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.Status2) && CurrentNoteInfo.Status2.Equals("L"))
                        {
                            MessageBox.Show("현재 노트가 잠겨있습니다.\n잠금 해제 후 시도하세요.", "오류");
                            return;
                        }

                        if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.Status))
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

                        mw.ProcessInspect(this, 0);
                        break;
                    case 1:
                        if (string.IsNullOrWhiteSpace(filePath))
                        {
                            MessageBox.Show("보존(PDF) 파일을 선택하세요.", "오류");
                            return;
                        }
                        if (!File.Exists(filePath))
                        {
                            MessageBox.Show("보존(PDF) 파일이 존재하지 않습니다.", "오류");
                            return;
                        }
                        mw.ProcessInspect(this, 1, filePath);
                        break;
                    default:
                        if (mw.GetCurNoteStatus() == 2)
                        {
                            MessageBox.Show("개인폴더 노트만 사용 가능합니다.", "오류");
                            return;
                        }
                        if (string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                        {
                            MessageBox.Show("보존파일(PDF) 정보가 없습니다.", "오류");
                            return;
                        }
                        if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.Status2) && CurrentNoteInfo.Status2.Equals("L"))
                        {
                            MessageBox.Show("현재 노트가 잠겨있습니다.\n잠금 해제 후 시도하세요.", "오류");
                            return;
                        }

                        if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.Status) && CurrentNoteInfo.Status.Equals("T"))
                        {
                            MessageBox.Show("인증 완료된 노트입니다.\n파일 삭제 후 시도하세요.", "오류");
                            return;
                        }

                        mw.ProcessInspect(this, 2, filePath);
                        break;
                }
                Close();



            }
        }

        /// <summary>
        /// Only one PDF can be picked. The full path goes to filePath for ProcessInspect, while
        /// textBox5 shows just the file name. A cancelled dialog keeps the previous filePath.
        /// </summary>
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            WinForm.OpenFileDialog opfd = new WinForm.OpenFileDialog();

            opfd.Multiselect = false;

            opfd.Filter = "pdf file (*.pdf;)|*.pdf";

            if (opfd.ShowDialog() == WinForm.DialogResult.OK)
            {
                filePath = opfd.FileName;
                textBox5.Text = Path.GetFileName(filePath);
                textBox5.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Stores the new index in selectedNoteIndex and reshapes the form. Modes 0 and 1 show the
        /// password box; mode 2 hides it, shows InspectText and relabels the button "적용".
        /// </summary>
        private void comboBoxNote_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedNoteIndex = comboBoxNote.SelectedIndex;
            switch (selectedNoteIndex)
            {
                case 0:
                    textBox5.IsEnabled = false;
                    btnFind.IsEnabled = false;
                    textBlock6.Visibility = Visibility.Visible;
                    passBox.Visibility = Visibility.Visible;
                    InspectText.Visibility = Visibility.Hidden;
                    btnSign.Content = "점검";
                    // Without a preserve file id the password box is disabled, so no password can
                    // be typed in mode 0.
                    if (string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                    {
                        passBox.IsEnabled = false;
                    }
                    else passBox.IsEnabled = true;
                    break;
                case 1:
                    textBox5.IsEnabled = true;
                    textBox5.IsReadOnly = true;
                    // The displayed name is cleared but filePath is not, so a PDF picked earlier
                    // is still what btnSign_Click checks and sends.
                    textBox5.Text = "";
                    btnFind.IsEnabled = true;
                    passBox.IsEnabled = true;
                    textBlock6.Visibility = Visibility.Visible;
                    passBox.Visibility = Visibility.Visible;
                    InspectText.Visibility = Visibility.Hidden;
                    btnSign.Content = "점검";

                    break;
                default:
                    MainWindow mw = (MainWindow)Owner;
                    textBlock6.Visibility = Visibility.Hidden;
                    passBox.Visibility = Visibility.Hidden;
                    InspectText.Visibility = Visibility.Visible;
                    btnSign.Content = "적용";
                    textBox5.Text = "";
                    // The FileId check below sets the same properties again, so it alone decides
                    // the final state. For example, status 2 with a FileId still ends with the
                    // picker enabled.
                    if (mw.GetCurNoteStatus() == 2)
                    {
                        textBox5.IsEnabled = false;
                        btnFind.IsEnabled = false;
                    }
                    else
                    {
                        textBox5.IsEnabled = true;
                        textBox5.IsReadOnly = true;
                        btnFind.IsEnabled = true;
                    }
                    if (string.IsNullOrWhiteSpace(CurrentPreserveFileInfo.FileId))
                    {
                        textBox5.IsEnabled = false;
                        btnFind.IsEnabled = false;
                    }
                    else
                    {
                        textBox5.IsEnabled = true;
                        textBox5.IsReadOnly = true;
                        btnFind.IsEnabled = true;
                    }
                    break;
            }
        }
    }
}
