/*
 * Dialog whose only action is Cancel, which closes it. No unlock call is made from this window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// ProjectUnLockWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProjectUnLockWindow : Window
    {
        public ProjectUnLockWindow()
        {
            InitializeComponent();
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Closing is the only outcome the code shown here offers.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
