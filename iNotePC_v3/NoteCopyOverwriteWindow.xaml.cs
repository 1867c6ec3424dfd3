/*
 * Asks whether a copied note should overwrite an existing one: SetData shows both notes' title,
 * user and modified date side by side, and each overwrite button hands the stored ids back to the
 * owning MainWindow before closing.
 */
using log4net;
using iNotePC_v3.data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Web.Script.Serialization;

namespace iNotePC_v3
{
    /// <summary>
    /// NoteCopyOverwriteWindow.xaml에 대한 상호 작용 논리
    /// </summary>

    public partial class NoteCopyOverwriteWindow : Window
    {
        /// <summary>
        /// Stay empty until SetData runs, so it must be called before a button is clicked.
        /// </summary>
        private string prjid = "";
        private string noteid = "";

        public NoteCopyOverwriteWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once the native window handle exists, which the icon helper acts on.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            util.IconHelper.RemoveIcon(this);
        }

        public void SetData(int noteCount, string noteid, string prjid,
            NoteInfoClass orgNoteInfo, NoteInfoClass copyNoteInfo)
        {
            this.prjid = prjid;
            this.noteid = noteid;

            // With one note or none, overwrite-all is hidden and the single overwrite button is
            // moved to a fixed position.
            if (noteCount <= 1)
            {
                btnOverwriteAll.Visibility = Visibility.Hidden;
                btnOverwrite.Margin = new Thickness(140, 257, 10, 0);
            }

            // Boxes 1–3 show the copy and boxes 4–6 the original note.
            textBox1.Text = copyNoteInfo.NoteTitle;
            textBox2.Text = copyNoteInfo.UserName;
            textBox3.Text = copyNoteInfo.NoteModyDate;

            textBox4.Text = orgNoteInfo.NoteTitle;
            textBox5.Text = orgNoteInfo.UserName;
            textBox6.Text = orgNoteInfo.NoteModyDate;
        }

        /// <summary>
        /// The owner must be a MainWindow, or the cast throws; the window closes only after the
        /// owner's call returns.
        /// </summary>
        private void btnOverwrite_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).CopyNoteOverwrite(this, this.prjid, noteid);
            this.Close();
        }

        private void btnOverwriteAll_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).CopyNoteOverwriteAll(this, this.prjid, noteid);
            this.Close();
        }

        /// <summary>
        /// Closes without notifying the owner, so nothing is overwritten.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
