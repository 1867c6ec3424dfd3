/*
 * Shows an error popup built from a causation and up to two solutions, where type 2 chooses a
 * different heading from every other type. The cancel button hides rather than closes the window,
 * so the same instance can be shown again.
 */
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for PopupMsgWindow.xaml
    /// </summary>
    public partial class PopupMsgWindow : Window
    {
        public PopupMsgWindow()
        {
            InitializeComponent();
        }

        public void SetMessage(string causation, string solution, string solution2, int type=0)
        {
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

            // Clearing the field keeps text from an earlier SetMessage call from lingering.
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
            this.Hide();
        }
    }
}
