/*
 * Asks how a note being moved should be handled against an existing original. SetData stores the
 * project and note ids and fills the copy's and the original's title, user and modified date. Each
 * overwrite button passes those ids to the owning MainWindow and then closes. SetData must run
 * before a button is clicked, and Owner must be a MainWindow or the cast throws.
 */
using System;
using System.Windows;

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

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        public void SetData(int noteCount, string noteid, string prjid, StructNoteInfo orgNoteInfo, StructNoteInfo copyNoteInfo)
        {
            this.prjid = prjid;
            this.noteid = noteid;

            // With a count of one or fewer, the overwrite-all button is hidden and the single
            // overwrite button gets a fixed margin instead.
            if (noteCount <= 1)
            {
                btnOverwriteAll.Visibility = Visibility.Hidden;
                btnOverwrite.Margin = new Thickness(140, 257, 10, 0);
            }

            // Boxes 1 to 3 show the incoming copy, and boxes 4 to 6 show the original.
            textBox1.Text = copyNoteInfo.NoteTitle;
            textBox2.Text = copyNoteInfo.UserName;
            textBox3.Text = copyNoteInfo.NoteModyDate;

            textBox4.Text = orgNoteInfo.NoteTitle;
            textBox5.Text = orgNoteInfo.UserName;
            textBox6.Text = orgNoteInfo.NoteModyDate;
        }

        private void btnOverwrite_Click(object sender, RoutedEventArgs e)
        {
            MainWindow w = (MainWindow)Owner;

            w.MoveNoteOverwrite(this, prjid, noteid);

            this.Close();
        }

        private void btnOverwriteAll_Click(object sender, RoutedEventArgs e)
        {
            MainWindow w = (MainWindow)Owner;

            w.MoveNoteOverwriteAll(this, prjid, noteid);

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
