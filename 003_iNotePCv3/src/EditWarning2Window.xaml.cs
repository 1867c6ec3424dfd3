/*
 * Warning dialog shown before edits are saved. Confirming calls SaveEditNote on the owning
 * MainWindow and closes, and Cancel closes without saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// EditWarning2Window.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class EditWarning2Window : Window
    {
        public EditWarning2Window()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Owner as MainWindow;
            mainWindow.SaveEditNote();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
