/*
 * A confirmation dialog for deleting a PDF. The delete button passes this dialog to the owning
 * MainWindow's ProcessPdfDelete and then closes, while cancel closes without calling the owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// PdfDeleteWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PdfDeleteWindow : Window
    {
        public PdfDeleteWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            util.IconHelper.RemoveIcon(this);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The owner must be a MainWindow, or this cast throws.
            MainWindow mainWindow = ((MainWindow)this.Owner);
            mainWindow.ProcessPdfDelete(this);

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
