/*
 * Confirmation dialog for deleting a project: Delete asks the owning MainWindow to run
 * ProcessProjectDelete and then closes, and Cancel only closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// ProjectDeleteWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProjectDeleteWindow : Window
    {
        public ProjectDeleteWindow()
        {
            InitializeComponent();
             
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Owner must be set to a MainWindow before showing; otherwise this cast or the call
            // fails.
            MainWindow owner = (MainWindow)Owner;
            owner.ProcessProjectDelete();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
