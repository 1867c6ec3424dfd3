/*
 * Collects a user name, an affiliation, a type taken from the checked radio button's Name, and a
 * license key typed as four parts, then passes them to the owning MainWindow's CertificateLicense
 * and turns the returned code into a message. The key boxes move focus forward once a part holds
 * four characters. The bCertificate flag ties the handlers together: btnApply_Click and
 * btnCancel_Click set it, and Window_Closed offers to shut the application down only when it is
 * still false. The window's Owner must be a MainWindow, or the casts fail.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace iNotePC_v3
{
    /// <summary>
    /// LicenseCertificationWindow.xaml 바호화
    /// </summary>
    public partial class LicenseCertificationWindow : Window
    {
        public LicenseCertificationWindow()
        {
            InitializeComponent();
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        //라이선스 입력창 1의 text가 바뀜
        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            //글자수를 확인한다
            if (textBox1.Text.Trim().Length == 4)
            {
                //포커스옮기기
                Keyboard.Focus(textBox2);

                // If the next part already holds text, it is selected so the following keystrokes
                // overwrite it instead of appending to it.
                if (!String.IsNullOrWhiteSpace(textBox2.Text))
                {
                    //전체 선택하기
                    textBox2.SelectAll();
                }
            }
        }

        //라이선스 입력창 2의 text가 바뀜
        private void textBox2_KeyUp(object sender, KeyEventArgs e)
        {
            //글자수를 확인한다
            if (textBox2.Text.Trim().Length == 4)
            {
                //포커스옮기기
                Keyboard.Focus(textBox3);

                // Same rule as the first box: a full second part sends focus to the third and
                // selects any text already there.
                if (!String.IsNullOrWhiteSpace(textBox3.Text))
                {
                    //전체 선택하기
                    textBox3.SelectAll();
                }
            }
        }

        //라이선스 입력창 3의 text가 바뀜
        private void textBox3_KeyUp(object sender, KeyEventArgs e)
        {
            //글자수를 확인한다
            if (textBox3.Text.Trim().Length == 4)
            {
                //포커스옮기기
                Keyboard.Focus(textBox4);

                // The fourth box has no KeyUp handler here, so focus stays in it after it is
                // filled.
                if (!String.IsNullOrWhiteSpace(textBox4.Text))
                {
                    //전체선택하기
                    textBox4.SelectAll();
                }
            }
        }

        /// <summary>
        /// False until a certification attempt passes validation or the user cancels; Window_Closed
        /// reads it to decide whether to offer an application exit.
        /// </summary>
        private bool bCertificate = false;
        //라이선 인증 버튼
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            //사용자명 체크
            if (String.IsNullOrWhiteSpace( textBox7.Text ))
            {
                // The user name is checked before the affiliation and the key, so only the first
                // problem found is reported and the window stays open.
                MessageBox.Show("사용자명을 입력하세요.", "사용자명 오류");
                return;
            }
            //소속 체크
            else if (String.IsNullOrWhiteSpace(textBox8.Text))
            {
                MessageBox.Show("소속을 입력하세요.", "소속 오류");
                return;
            }

            //텍스트박스1을 체크한다
            if (String.IsNullOrWhiteSpace(textBox1.Text) || textBox1.Text.Replace(" ","").Length < 4)
            {                
                // Only spaces are removed before counting, so "AB C" counts as 3 and is rejected,
                // while "ABCDE" passes because no upper limit is checked.
                MessageBox.Show("첫번째 라이선스 키를 정확히 입력하세요.", "라이선스 오류");
                return;
            }


            //텍스트박스2을 체크한다
            if (String.IsNullOrWhiteSpace(textBox2.Text) || textBox2.Text.Replace(" ", "").Length < 4)
            {                
                MessageBox.Show("두번째 라이선스 키를 정확히 입력하세요.", "라이선스 오류");
                return;
            }
            //텍스트박스3을 체크한다
            if (String.IsNullOrWhiteSpace(textBox3.Text) || textBox3.Text.Replace(" ", "").Length < 4)
            {               
                MessageBox.Show("세번째 라이선스 키를 정확히 입력하세요.", "라이선스 오류");
                return;
            }
            //텍스트박스4을 체크한다
            if (String.IsNullOrWhiteSpace(textBox4.Text) || textBox4.Text.Replace(" ", "").Length < 4)
            {                
                // Each part fails on its own, so the user is told which of the four parts to
                // correct.
                MessageBox.Show("네번째 라이선스 키를 정확히 입력하세요.", "라이선스 오류");
                return;
            }

            // Set before the server call, so once validation passes, closing the window later
            // skips the exit prompt in Window_Closed whatever the result.
            bCertificate = true;
            //라이선스를 체크한다
            MainWindow mainWindow = (MainWindow)this.Owner;
            // The raw texts are joined with hyphens without trimming, e.g. ABCD, EFGH, IJKL and
            // MNOP become "ABCD-EFGH-IJKL-MNOP"; type is null if no radio button has been checked.
            string result = mainWindow.CertificateLicense(this, this.textBox7.Text, this.textBox8.Text , type, textBox1.Text + "-" + textBox2.Text + "-" + textBox3.Text + "-" + textBox4.Text);

            if (String.IsNullOrWhiteSpace(result))
            {
                // A null, empty or blank result gets the same [000] text as an explicit "000"
                // code.
                MessageBox.Show("[000] 알수 없는 오류가 발생하였습니다.\n관리자를 통한 확인이 필요합니다.", "서버 오류");                
            }
            else
            {
                // Only the exact string "success" closes the window; Window_Closed then finds
                // bCertificate true and does not prompt.
                if (result == "success")
                {
                    //정상이면 창을 닫아준다
                    this.Close();
                }
                else
                {
                    string msg;

                    // Each known code from "000" to "009" maps to its own numbered message.
                    if (result.Equals("000"))
                    {
                        msg = "[000] 알수 없는 오류가 발생하였습니다.\n관리자를 통한 확인이 필요합니다.";
                    }
                    else if (result.Equals("001"))
                    {
                        msg = "[001] 허용되지 않은 접속입니다.\n관리자에게 문의하세요.";
                    }
                    else if (result.Equals("002"))
                    {
                        msg = "[002] 라이선스키가 맞지 않습니다.\n확인 후 다시 입력하세요";
                    }
                    else if (result.Equals("003"))
                    {
                        msg = "[003] 라이선스키가 사용중이 아닙니다.\n유효한 라이선스 키를 입력하세요";
                    }
                    else if (result.Equals("004"))
                    {
                        msg = "[004] 라이선스 기간이 만료되었습니다.\n유효한 라이선스 키를 입력하세요";
                    }
                    else if (result.Equals("005"))
                    {
                        msg = "[005] 라이선스 유효기간 시작일이 도래하지 않음.\n유효기간 시작 후 사용하여 주세요.";
                    }
                    else if (result.Equals("006"))
                    {
                        msg = "[006] 사용자정보가 맞지 않거나, 이미 사용중인 라이선스키입니다.\n확인 후 다시 입력하세요";
                    }
                    else if (result.Equals("007"))
                    {
                        msg = "[007] 제품이 설치되지 않았습니다.\n관리자에게 문의하세요.";
                    }
                    else if (result.Equals("008"))
                    {
                        msg = "[008] 라이선스 사용자가 일치하지 않습니다.\n라이선스 사용자를 확인하여 주세요.";
                    }
                    else if (result.Equals("009"))
                    {
                        msg = "[009] MAC Address가 일치하지 않습니다.\n관리자에게 문의하세요.";
                    }
                    else
                    {
                        // Any other non-blank string falls through to the generic [999] message.
                        msg = "[999] 일반 에러.\n관리자에게 문의하세요.";
                    }
                    // On failure the window stays open, so the user can correct the input and try
                    // again.
                    MessageBox.Show(msg, "라이선스 오류");
                }
            }
        }

        //취소버튼 클릭
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //프로그램 시작창에서 프로그램을 종료시킨다
            MainWindow mainWindow = (MainWindow)this.Owner;

            // Set before Close so that Window_Closed, which runs during this.Close(), does not
            // show the exit prompt a second time.
            bCertificate = true;
            //Dialog를 호출한다
            if (MessageBox.Show("프로그램을 종료합니다.", "프로그램 종료", MessageBoxButton.OK) == MessageBoxResult.OK)
            {
                // The prompt offers only an OK button, so clicking it always leads to
                // ApplicationClose.
                mainWindow.ApplicationClose(this);
            }

            //현재창을 닫는다
            this.Close();
        }

        //창이 닫힘
        private void Window_Closed(object sender, EventArgs e)
        {
            //인증하지 않고 창을 닫은경우에
            if (!bCertificate)
            {
                // Reached only when the window closes without a validated attempt or a cancel,
                // e.g. through the title-bar close button.
                MainWindow mainWindow = (MainWindow)this.Owner;
                //Dialog를 호출한다
                if (MessageBox.Show("프로그램을 종료합니다.", "프로그램 종료", MessageBoxButton.OK) == MessageBoxResult.OK)
                {
                    mainWindow.ApplicationClose(this);
                }

                //현재창을 닫는다
                this.Close();
            }
        }

        /// <summary>
        /// Holds the Name of the most recently checked radio button and stays null until one is
        /// checked.
        /// </summary>
        private string type = null;
        //radion button
        private void rbChecked(object sender, RoutedEventArgs e)
        {
            // The cast requires this handler to be attached only to RadioButton controls.
            var rb = (RadioButton)sender;
            type = rb.Name;            
        }        
    }
}
