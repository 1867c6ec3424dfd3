/*
 * A small dialog that strips its title-bar icon once its native window exists and closes itself
 * when the cancel button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// NotSupportWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NotSupportWindow : Window
    {
        public NotSupportWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            util.IconHelper.RemoveIcon(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
