/*
 * Update notice window: SetData fills its text with a fixed message, and the only action closes
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// UpdateAlarmWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UpdateAlarmWindow : Window
    {
        public UpdateAlarmWindow()
        {
            InitializeComponent();
        }

        public void SetData(string version)
        {
            updateText.Text = "최신 업데이트가 존재합니다.";
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
