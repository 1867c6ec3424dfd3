/*
 * Shows product and license details and routes license actions to the owning MainWindow. SetData
 * fills the text blocks from application settings and from the passed dates, key and type. The
 * license button opens a LicenseWindow owned by this window. UpdateLicenseKey closes a given
 * LicenseWindow and forwards the key to MainWindow.UpdateLicense.
 */
using System;
using System.Windows;
using Utils;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for ProductInfoWindow.xaml
    /// </summary>
    public partial class ProductInfoWindow : Window
    {
        public ProductInfoWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
        public void SetData(string startdate, string enddate, string license, String type)
        {
            // Type "R" or "E" appends a suffix to the app name, and any other type leaves it bare;
            // a null type throws on Equals.
            string LicenseType = "";
            if (type.Equals("R"))
                LicenseType = " (ReadOnly)";
            else if (type.Equals("E"))
                LicenseType = " (체험판)";            
            
            textBlock14.Text = iNotePC_v3.Properties.Settings.Default.AppName + LicenseType;
            textBlock15.Text = iNotePC_v3.Properties.Settings.Default.Version + " (" + iNotePC_v3.Properties.Settings.Default.VersionDate + ")";
            textBlock16.Text = iNotePC_v3.Properties.Settings.Default.Copyright;
            textBlock17.Text = iNotePC_v3.Properties.Settings.Default.User;
            textBlock18.Text = iNotePC_v3.Properties.Settings.Default.Company;
            textBlock19.Text = startdate;
            textBlock20.Text = enddate;
            if (!string.IsNullOrWhiteSpace(license))
            {
                // Dashes are spaced out for display, so "AB-CD" becomes "AB - CD"; a null, empty
                // or whitespace key shows as blank.
                string temp = license.Replace("-", " - ");
                textBlock21.Text = temp;
            }
            else
            {
                textBlock21.Text = "";
            }
		}

        /// <summary>
        /// Closes the license dialog before passing this window and the key to
        /// MainWindow.UpdateLicense.
        /// </summary>
        public void UpdateLicenseKey(LicenseWindow window, string key)
        {
            window.Close();

            MainWindow w = (MainWindow)Owner;

            w.UpdateLicense(this, key);
        }

        private void btnLicenseSend_Click(object sender, RoutedEventArgs e)
        {
            MainWindow w = (MainWindow)Owner;

            if (w.getLoginStatus() == true)
            {
                w.SendLicenseKey(this);                     // 라이선스 전송
            }
            else
            {
                System.Windows.MessageBox.Show("라이선스 키 전송은 공용폴더 로그인 후 사용 가능합니다.", "라이선스 전송 오류");
                // Returning here skips Close, so the window stays open after the warning when the
                // user is not logged in.
                return;
            }

            this.Close();
        }

        private void btnLicense_Click(object sender, RoutedEventArgs e)
        {
            LicenseWindow window = new LicenseWindow();
            window.Owner = this;
            window.ShowDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void linkFileName_Click(object sender, RoutedEventArgs e)
        {
            // Resolved against the application base directory; any failure to start it is
            // swallowed, so nothing visible happens.
            string path = AppDomain.CurrentDomain.BaseDirectory + @"Plugin\TimeStamp Verifier for Adobe Reader.exe";

            try
            {
                System.Diagnostics.Process.Start(path);
            }
            catch(Exception)
            {
            }
        }
    }
}
