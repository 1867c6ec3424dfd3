/*
 * Timestamp-connection settings dialog. Three combo boxes each offer a single fixed choice. The
 * fourth combo box (comboBox4) chooses between a direct link ("0") and a link through a shared
 * server ("1"). It offers the second option only when a server IP and port are both stored in the
 * settings. Save writes the chosen link type to Settings.Default.LinkType, persists it, and passes
 * it to the owning MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.Properties;

namespace iNotePC_v3
{
    /// <summary>
    /// CertificateSettingWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CertificateSettingWindow : Window
    {
        private string strServerIP;
        private string strServerPort;
        private string strTimestampLinkType;
        /// <summary>
        /// Mirrors comboBox4's index. It starts at 0 and changes only when
        /// comboBoxType_SelectionChanged runs, so saving without a selection change stores "0".
        /// </summary>
        private int selectedTypeIndex;

        public List<ComboBoxItem> listPosition { get; set; }
        public List<ComboBoxItem> listShape { get; set; }
        public List<ComboBoxItem> listCompany { get; set; }
        public List<ComboBoxItem> listLinkPath { get; set; }

        public CertificateSettingWindow()
        {
            InitializeComponent();

            comboBox1.SelectedIndex = 0;
            listCompany = new List<ComboBoxItem>();
            listCompany.Add(new ComboBoxItem() { name = "코스콤(SIGNKOREA)", value = "0" });
            comboBox1.ItemsSource = listCompany;

            comboBox2.SelectedIndex = 0;
            listShape = new List<ComboBoxItem>();
            listShape.Add(new ComboBoxItem() { name = "원형", value = "0" });
            comboBox2.ItemsSource = listShape;

            comboBox3.SelectedIndex = 0;
            listPosition = new List<ComboBoxItem>();
            listPosition.Add(new ComboBoxItem() { name = "왼쪽 상단", value = "0" });
            comboBox3.ItemsSource = listPosition;

            // Settings are read here only to decide which link options comboBox4 shows and which
            // one it preselects.
            strTimestampLinkType = Settings.Default.LinkType;
            strServerIP = Settings.Default.ServerIP;
            strServerPort = Settings.Default.ServerPort;

            // If either the IP or the port is blank or whitespace, only the direct option is
            // listed and the box is disabled, so the saved link type can only be "0".
            if (string.IsNullOrWhiteSpace(strServerIP) || string.IsNullOrWhiteSpace(strServerPort))
            {
                comboBox4.SelectedIndex = 0;

                // listPosition is reassigned, so after construction the property holds comboBox4's
                // list. comboBox3 stays bound to the list object it was given earlier.
                listPosition = new List<ComboBoxItem>();
                listPosition.Add(new ComboBoxItem() { name = "직접 접속", value = "0" });
                comboBox4.ItemsSource = listPosition;
                comboBox4.IsEnabled = false;
            }
            else
            {
                // Both options are listed. A stored LinkType of exactly "0" preselects the direct
                // link, and any other value preselects the shared-server link.
                if (strTimestampLinkType.Equals("0"))
                {
                    comboBox4.SelectedIndex = 0;

                    listPosition = new List<ComboBoxItem>();
                    listPosition.Add(new ComboBoxItem() { name = "직접 접속", value = "0" });
                    listPosition.Add(new ComboBoxItem() { name = "공용서버를 통해서 접속", value = "1" });
                    comboBox4.ItemsSource = listPosition;
                }
                else
                {
                    comboBox4.SelectedIndex = 1;

                    listPosition = new List<ComboBoxItem>();
                    listPosition.Add(new ComboBoxItem() { name = "직접 접속", value = "0" });
                    listPosition.Add(new ComboBoxItem() { name = "공용서버를 통해서 접속", value = "1" });
                    comboBox4.ItemsSource = listPosition;
                }
            }
        }
        private void comboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedTypeIndex = comboBox4.SelectedIndex;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The direct cast runs before any setting changes, so an owner of another type throws
            // InvalidCastException with LinkType untouched.
            MainWindow mainWindow = (MainWindow)Owner;

            // Index 0 maps to "0" and any other index maps to "1". With the two-entry list, index
            // 1 gives "1".
            if (selectedTypeIndex == 0)
            {
                Settings.Default.LinkType = "0";
            }
            else
            {
                Settings.Default.LinkType = "1";
            }

            Properties.Settings.Default.Save();

            // Called after Save so that MainWindow receives the value that was just persisted.
            mainWindow.SetTimestampServerURL(Settings.Default.LinkType);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
