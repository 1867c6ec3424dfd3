/*
 * Confirmation dialog for locking a project: Lock asks the owning MainWindow to run
 * ProcessProjectLock and then closes, and Cancel only closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// ProjectLockWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProjectLockWindow : Window
    {
        public ProjectLockWindow()
        {
            InitializeComponent();
            
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnLock_Click(object sender, RoutedEventArgs e)
        {
            // Owner must be a MainWindow set before showing, or this cast or the call fails.
            MainWindow owner = (MainWindow)Owner;
            owner.ProcessProjectLock();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
