/*
 * An edit dialog for an existing note. SetNoteData must run first: it keeps the NoteInfoClass and
 * fills the form, showing the project and file names without storing them. Save requires a
 * non-blank title, writes the title, description and date back into that same object, then passes
 * it to the owning MainWindow's UpdateNote before closing. Cancel closes without writing anything.
 */
using System.Windows;
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using System;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NoteModifyWindow.xaml
    /// </summary>
    public partial class NoteModifyWindow : Window
    {
        /// <summary>
        /// Null until SetNoteData runs, and btnSave_Click dereferences it, so SetNoteData must come
        /// first.
        /// </summary>
        NoteInfoClass noteinfo = null;
        public NoteModifyWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // Remove an icon from a window of application
            IconHelper.RemoveIcon(this);
        }

        public void SetNoteData(NoteInfoClass noteinfo, string prjName, string fileName)
        {
            this.noteinfo = noteinfo;
            this.textBox1.Text = noteinfo.NoteTitle;
            this.textBox2.Text = noteinfo.Description;
            this.textBox3.Text = prjName;
            this.textBox4.Text = noteinfo.UserName;
            this.CreateDate.Text = noteinfo.NoteCretDate;
            if (noteinfo.Status == "R")
                this.textBox7.Text = "작성중";
            else if (noteinfo.Status == "S")
                this.textBox7.Text = "서명완료";
            else if (noteinfo.Status == "I")
                this.textBox7.Text = "점검완료";
            else if (noteinfo.Status == "T")
                this.textBox7.Text = "인증완료";
            else
                this.textBox7.Text = "-";
            this.textBox8.Text = fileName;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrWhiteSpace(this.textBox1.Text))
            {
                MessageBox.Show("노트제목을 입력하여 주십시오.", "노트 제목 오류");
                return;
            }

            // Edits go straight into the object received in SetNoteData, so the caller's instance
            // changes before UpdateNote is called.
            noteinfo.NoteTitle = this.textBox1.Text;
            noteinfo.Description = this.textBox2.Text;

            // Appends the current time of day to the date text using the 24-hour clock; for
            // example, saving at 2:05:09 pm appends " 14:05:09".
            noteinfo.NoteCretDate = this.CreateDate.Text + " " + DateTime.Now.ToString("HH:mm:ss");

            ((MainWindow)Owner).UpdateNote(this, noteinfo);

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
