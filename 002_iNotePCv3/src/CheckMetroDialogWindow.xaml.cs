using System;
using System.Windows;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// CheckMetroDialogWindow.xaml에 대한 상호 작용 논리
    /// 버튼 하나짜리 알림창. onClose는 버튼을 누른 뒤 불린다 (null이면 없음).
    /// </summary>
    public partial class CheckMetroDialogWindow : Window
    {
        private readonly Action onClose;

        public CheckMetroDialogWindow(Window owner, string title, string message, string buttonText, Action onClose)
        {
            InitializeComponent();
            Owner = owner;
            Title = title;
            textBlock1.Text = message;
            btnOk.Content = buttonText;
            this.onClose = onClose;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
            onClose?.Invoke();
        }
    }
}
