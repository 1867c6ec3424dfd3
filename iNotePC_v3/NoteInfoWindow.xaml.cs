/*
 * Displays a note's details in a modal dialog owned by a parent window. The static
 * ShowNoteInfoWindow creates the window, fills its text boxes through SetNoteData, then blocks in
 * ShowDialog until the user closes it.
 */
using iNotePC_v3.data;
using iNotePC_v3.util;
using log4net;
using System;
using System.Windows;

namespace iNotePC_v3
{
    public partial class NoteInfoWindow : Window
    {
        public NoteInfoWindow()
        {
            InitializeComponent();
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            // This runs here because WPF raises OnSourceInitialized once the native window handle
            // exists.
            IconHelper.RemoveIcon(this);
        }

        private void SetNoteData(NoteInfoClass   noteinfo, string prjName, string fileName)
        {
            textBox1.Text = noteinfo.NoteTitle;
            textBox2.Text = noteinfo.Description;
            textBox3.Text = prjName;
            textBox4.Text = noteinfo.UserName;
            textBox5.Text = noteinfo.NoteCretDate;
            if (noteinfo.Status == "R") textBox7.Text = "작성중";
            else if (noteinfo.Status == "S") textBox7.Text = "서명완료";
            else if (noteinfo.Status == "I") textBox7.Text = "점검완료";
            else if (noteinfo.Status == "T") textBox7.Text = "인증완료";
            else textBox7.Text = "-";
            textBox8.Text = fileName;
        }

       
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public static NoteInfoWindow ShowNoteInfoWindow(Window parent, NoteInfoClass SelectedNoteInfo, string prjName, string fileName)
        {
            NoteInfoWindow noteInfo = new NoteInfoWindow();
            noteInfo.Owner = parent;
            // Fields must be filled before ShowDialog, which blocks until the window closes.
            noteInfo.SetNoteData(SelectedNoteInfo, prjName, fileName);
            noteInfo.ShowDialog();
            // The returned window has already been closed.
            return noteInfo;
        }

        
    }
}
