/*
 * Warning dialog shown before a note is edited. It stores the note id given to SetData and, when
 * confirmed, passes it to the owning MainWindow's EditNote.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// EditWarning1Window.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class EditWarning1Window : Window
    {
        private string noteid;

        public EditWarning1Window()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Must be called before the dialog is shown. Otherwise EditNote receives null.
        /// </summary>
        public void SetData(string noteid)
        {
            this.noteid = noteid;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Owner as MainWindow;
            mainWindow.EditNote(noteid, this);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
