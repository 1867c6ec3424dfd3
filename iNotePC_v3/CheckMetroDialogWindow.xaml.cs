using System;
using System.Windows;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// CheckMetroDialogWindow.xaml에 대한 상호 작용 논리
    /// 버튼 하나짜리 알림창 (마지막 인자는 쓰지 않는다: 호출하는 곳은 모두 null)
    /// </summary>
    public partial class CheckMetroDialogWindow : Window
    {
        public CheckMetroDialogWindow(Window owner, string title, string message, string buttonText, Action onClose)
        {
            InitializeComponent();
            Owner = owner;
            Title = title;
            textBlock1.Text = message;
            btnOk.Content = buttonText;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
