/*
 * Message dialog with a settable title and text. DrawResultMsgWindow builds one, sets its owner
 * and contents, and shows it modally.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// ResultMsgWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ResultMsgWindow : Window
    {
        public ResultMsgWindow()
        {
            InitializeComponent();
            
        }
        public void SetData(string title, string txtData)
        {
            // Title is the window's caption, and textBlock1 holds the message body.
            Title = title;
            textBlock1.Text = txtData;
        }

        /// <summary>
        /// ShowDialog blocks the caller until the user closes the window, so code after this call
        /// runs only once the message is dismissed.
        /// </summary>
        public static void DrawResultMsgWindow(Window owner, string title, string message)
        {
            ResultMsgWindow window = new ResultMsgWindow();
            window.Owner = owner;
            window.SetData(title, message);
            window.ShowDialog();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
