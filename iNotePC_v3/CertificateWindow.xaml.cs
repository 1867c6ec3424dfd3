/*
 * Shows which timestamp provider is configured and starts certification through the owning main
 * window. Its setup button opens the link-type settings window, passing along the same
 * ServerRequest.
 */
using iNotePC_v3.util;
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// CertificateWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CertificateWindow : Window
    {
        private readonly ServerRequest serverRequest;

        public CertificateWindow(ServerRequest serverRequest)
        {
            this.serverRequest = serverRequest;
            InitializeComponent();

            // Only an exact "KISTA" setting shows KISTA. Any other value, including an empty one,
            // shows the SIGNKOREA label.
            if (Properties.Settings.Default.ts_provider  == "KISTA") textBox1.Text = "KISTA";
            else textBox1.Text = "코스콤(SIGNKOREA)";
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Owner must be a MainWindow, or the cast throws. This window closes after the
        /// certification call returns.
        /// </summary>
        private void btnCertificate_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).ProcessCetificateKOSCOM(this);
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SetupClicked(object sender, RoutedEventArgs e)
        {
            // Shown modeless with this window as owner, so this window stays usable while settings
            // are open.
            new CertificateSettingWindow(serverRequest)
            {
                Owner = this
            }.Show();
        }

    }
}
