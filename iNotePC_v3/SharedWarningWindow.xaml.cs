/*
 * Modal notice window that has only a close action. ShowPopupDialog creates it and sets the owner.
 */
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.util;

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

        /// <summary>
        /// Setting Owner before ShowDialog ties the popup to the owner window, and the call blocks
        /// until the popup closes.
        /// </summary>
        public static void ShowPopupDialog(Window owner)
        {
            SharedWarningWindow window = new SharedWarningWindow();
            window.Owner = owner;
            window.ShowDialog();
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
