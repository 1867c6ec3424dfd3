/*
 * Shows which timestamp provider is configured and, on confirmation, asks the owning MainWindow to
 * run ProcessCetificateKOSCOM with this window as argument before closing itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.Properties;

namespace iNotePC_v3
{
    /// <summary>
    /// CertificateWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CertificateWindow : Window
    {
        public CertificateWindow()
        {
            InitializeComponent();

            // The comparison is exact and case-sensitive. Any other value, including an empty or
            // missing one, shows the SIGNKOREA label.
            if(Settings.Default.ts_provider == "KISTA")
            {
                textBox1.Text = "KISTA";
            }
            else
            {
                textBox1.Text = "코스콤(SIGNKOREA)";
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnCertificate_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Owner as MainWindow;
            mainWindow.ProcessCetificateKOSCOM(this);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
