/*
 * Warning dialog shown before a note is edited. SetData stores the note id. Confirming passes that
 * id and this window to the owning MainWindow's EditNote, then closes.
 */
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// EditWarning1Window.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class EditWarning1Window : Window
    {
        string noteid;

        public EditWarning1Window()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            iNotePC_v3.util.IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Must be called before the edit button is clicked, otherwise noteid is still null.
        /// </summary>
        public void SetData(string noteid)
        {
            this.noteid = noteid;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).EditNote(noteid, this);
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
