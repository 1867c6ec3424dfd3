using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// SharedWarningWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SharedWarningWindow : Window
    {
        public SharedWarningWindow()
        {
            InitializeComponent();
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
