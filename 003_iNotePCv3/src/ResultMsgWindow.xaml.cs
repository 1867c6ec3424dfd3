using System;
using System.Windows;
using System.Windows.Controls;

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
        /// <summary>
        /// The title argument replaces the window caption.
        /// </summary>
        public void SetData(string title, string txtData)
        {
            Title = title;
            textBlock1.Text = txtData;
        }

        /// <summary>
        /// Runs after the handle exists so the icon can be removed.
        /// </summary>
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
