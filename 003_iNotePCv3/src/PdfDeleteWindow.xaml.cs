/*
 * Confirms a PDF deletion. The delete button passes this dialog to the owning MainWindow's
 * ProcessPdfDelete and then closes, while cancel closes without calling it.
 */
using System;
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for PdfDeleteWindow.xaml
    /// </summary>
    public partial class PdfDeleteWindow : Window
    {
        public PdfDeleteWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            MainWindow w = (MainWindow)Owner;
            w.ProcessPdfDelete(this);

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
