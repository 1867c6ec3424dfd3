/*
 * Notice dialog that reports how many license days remain. ShowExpiredDateWindow builds it, fills
 * the text through SetData, attaches the given parent as owner and blocks until the user closes
 * it.
 */
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// ExpiredDateWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ExpiredDateWindow : Window
    {
        public ExpiredDateWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            iNotePC_v3.util.IconHelper.RemoveIcon(this);
        }

        public void SetData(int expiredDate)
        {
            // A value of 7 is shown as 7 days left; zero or negative values are shown unchanged.
            licenseTxt.Text = "제품의 라이선스 기간이 "+ expiredDate.ToString() + "일 남았습니다.";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public static void ShowExpiredDateWindow(Window parent, int expireDate)
        {
            ExpiredDateWindow window = new ExpiredDateWindow();
            window.SetData(expireDate);
            window.Owner = parent;
            window.ShowDialog();
        }
    }
}
