/*
 * A message popup whose three text lines and heading are filled by SetMessage before it is shown.
 * Its cancel button hides it instead of closing it.
 */
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// PopupMsgWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PopupMsgWindow : Window
    {
        public PopupMsgWindow()
        {
            InitializeComponent();
        }

        public void SetMessage(string causation, string solution, string solution2, int type = 0)
        {
            // Type 2 picks the first heading, and every other value, including the default 0,
            // picks the general error heading.
            if (type == 2)
            {
                txtError.Text = "다음과 같은 이유로 프로그램이 정상적으로 동작하지 않습니다.";
            }
            else
            {
                txtError.Text = "프로그램 실행중 다음과 같은 오류가 발생하였습니다.";
            }

            txtCausation.Text = causation;
            txtSolution.Text = solution;

            // A null, empty or whitespace-only solution2 leaves the third line blank.
            if (!string.IsNullOrWhiteSpace(solution2))
            {
                txtSolution2.Text = solution2;
            }
            else
            {
                txtSolution2.Text = "";
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Hiding keeps the instance alive, so the caller can call SetMessage and show it
            // again; a closed WPF window cannot be shown again.
            this.Hide();
        }
    }
}
