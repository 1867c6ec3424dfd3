/*
 * Shows two NoteInfoClass records side by side and remembers a project id and a note id. Overwrite
 * and Overwrite All pass those ids to the owning MainWindow's MoveNoteOverwrite or
 * MoveNoteOverwriteAll and then close, while Cancel only closes. SetData must run first, since
 * both ids start out null.
 */
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.util;
using iNotePC_v3.data;
using log4net;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NoteMoveOverwriteWindow.xaml
    /// </summary>
    public partial class NoteMoveOverwriteWindow : Window
    {
        private string prjid;
        private string noteid;

        public NoteMoveOverwriteWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // Remove an icon from a window of application
            IconHelper.RemoveIcon(this);
        }

        public void SetData(int noteCount, string noteid, string prjid, NoteInfoClass orgNoteInfo, NoteInfoClass copyNoteInfo)
        {
            this.prjid = prjid;
            this.noteid = noteid;

            // When noteCount is 0 or 1, Overwrite All is hidden and Overwrite gets a margin of
            // left 140, top 257. Hidden, unlike Collapsed, still keeps the hidden button's layout
            // space.
            if(noteCount <= 1)
            {
                this.btnOverwriteAll.Visibility = Visibility.Hidden;
                this.btnOverwrite.Margin = new Thickness(140, 257, 10, 0);
            }

            // Boxes 1 to 3 show copyNoteInfo and boxes 4 to 6 show orgNoteInfo, each in the order
            // title, user name, modify date.
            this.textBox1.Text = copyNoteInfo.NoteTitle;
            this.textBox2.Text = copyNoteInfo.UserName;
            this.textBox3.Text = copyNoteInfo.NoteModyDate;
            this.textBox4.Text = orgNoteInfo.NoteTitle;
            this.textBox5.Text = orgNoteInfo.UserName;
            this.textBox6.Text = orgNoteInfo.NoteModyDate;
        }


        private void btnOverwrite_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).MoveNoteOverwrite(this, prjid, noteid);
            Close();
        }

        private void btnOverwriteAll_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).MoveNoteOverwriteAll(this, prjid, noteid);
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
