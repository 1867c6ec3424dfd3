/*
 * Shows product and license details and starts license actions. SetData fills the text blocks from
 * its arguments, two registry values and the application settings. The license button opens a
 * LicenseWindow owned by this window, and UpdateLicenseKey closes such a window and passes the key
 * to the owning MainWindow. Sending a key goes through the MainWindow only while it reports a
 * login, and the links launch a bundled plug-in installer.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace iNotePC_v3
{
    /// <summary>
    /// ProductInfoWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProductInfoWindow : Window
    {
        public ProductInfoWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            util.IconHelper.RemoveIcon(this);
        }

        public void SetData(string startdate, string enddate, string license, string type)
        {
            string mode = "";

            // A null type or "R" adds " (ReadOnly)", "E" adds the trial label, and any other type
            // adds no suffix. The null check comes first, so Equals is never called on null.
            if (type == null || type.Equals("R"))
            {
                mode = " (ReadOnly)";
            }
            else if (type.Equals("E"))
            {
                mode = " (체험판)";
            }

            string installVesion = RegistryClass.ReadRegistry("201");
            string versionType = RegistryClass.ReadRegistry("204");

            textBlock14.Text = Properties.Settings.Default.AppName + mode;
            textBlock15.Text = installVesion + " (" + versionType + ")";
            textBlock16.Text = Properties.Settings.Default.Copyright;
            textBlock17.Text = Properties.Settings.Default.User;
            textBlock18.Text = Properties.Settings.Default.Company;
            textBlock19.Text = startdate;
            textBlock20.Text = enddate;

            if (!string.IsNullOrWhiteSpace(license))
            {
                // This spaces out the dashes for display, so "AB12-CD34" becomes "AB12 - CD34"; a
                // null or blank license clears the field.
                string newLicense = license.Replace("-", " - ");
                textBlock21.Text = newLicense;
            }
            else
            {
                this.textBlock21.Text = "";
            }
        }

        public void UpdateLicenseKey(LicenseWindow window, string key)
        {
            // The license window is closed before the owner updates the license, and the owner
            // must be a MainWindow or the cast throws.
            window.Close();

            ((MainWindow)this.Owner).UpdateLicense(this, key);
        }


        private void btnLicenseSend_Click(object sender, RoutedEventArgs e)
        {
            MainWindow main = ((MainWindow)this.Owner);

            if (main.GetIsLogin())
            {
                main.SendLicenseKey(this);
            }
            else
            {
                // The return skips Close, so the window stays open when the user is not logged in.
                MessageBox.Show("라이선스 키 전송은 공용폴더 로그인 후 사용 가능합니다.", "라이선스 전송 오류");
                return;
            }

            this.Close();
        }

        private void btnLicense_Click(object sender, RoutedEventArgs e)
        {
            LicenseWindow licenseWindow = new LicenseWindow();
            licenseWindow.Owner = this;
            licenseWindow.ShowDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void linkFileName_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                string fileName = "SetupPDFPlugIn_x64.exe";
                // Only the link named linkFileName1 gets the 32-bit installer, and every other
                // link falls back to the 64-bit one.
                if (hyperlink.Name == "linkFileName1")
                {
                    fileName = "SetupPDFPlugIn_x32.exe";
                }

                string PluginFilePath = AppDomain.CurrentDomain.BaseDirectory + @"Plugin\" + fileName;
                // Any exception from starting the installer, such as a missing file, is caught and
                // ignored without a message.
                try
                {
                    System.Diagnostics.Process.Start(PluginFilePath);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
