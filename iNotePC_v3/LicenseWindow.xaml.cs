/*
 * Lets the user enter a license key in four parts and hands it to the owning ProductInfoWindow.
 * Filling a part with four characters moves focus to the next part. Applying checks that each part
 * has at least four non-space characters, joins the parts with hyphens, calls UpdateLicenseKey on
 * the owner and closes. Cancelling closes without passing anything on. The Owner must be a
 * ProductInfoWindow, or the cast fails.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// LicenseDlg.xaml 바호화
    /// </summary>
    public partial class LicenseWindow : Window
    {
        public LicenseWindow()
        {
            // The constructor also requests focus on the first part, so typing can start in it
            // right away.
            InitializeComponent();
            //포커스 전환
            textBox1.Focus();
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        //라이선스 입력창 1의 text가 바뀜
        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
            //글자수를 확인한다
            if ( textBox1.Text.Trim().Length == 4)
            {
                //포커스옮기기
                Keyboard.Focus(textBox2);

                // Selecting existing text in the next part means new keystrokes replace it; an
                // empty part is left as is.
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

                if (!String.IsNullOrWhiteSpace(textBox4.Text))
                {
                    //전체선택하기
                    textBox4.SelectAll();
                }  
            }
        }

        //라이선 인증 버튼
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            //텍스트박스1을 체크한다
            if (String.IsNullOrWhiteSpace(textBox1.Text) || textBox1.Text.Replace(" ","").Length < 4)
            {                
                // Reached when the part is blank or, with spaces removed, shorter than four
                // characters, e.g. "AB C"; longer parts are not rejected here.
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
                MessageBox.Show("네번째 라이선스 키를 정확히 입력하세요.", "라이선스  오류");
                return;
            }

            // The raw, untrimmed texts are joined in order, e.g. ABCD, EFGH, IJKL and MNOP become
            // "ABCD-EFGH-IJKL-MNOP".
            StringBuilder sb = new StringBuilder();
            sb.Append(this.textBox1.Text);
            sb.Append("-");
            sb.Append(this.textBox2.Text);
            sb.Append("-");
            sb.Append(this.textBox3.Text);
            sb.Append("-");
            sb.Append(this.textBox4.Text);
            ((ProductInfoWindow)Owner).UpdateLicenseKey(this, sb.ToString());
            // The window closes after UpdateLicenseKey returns, whatever that call did with the
            // key.
            this.Close();
        }

        //취소버튼 클릭
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            
            // Unlike the certification window, cancelling here only closes this window and does
            // not offer to exit the application.
            this.Close();
        }
    }
}
