/*
 * Lets the user choose how timestamp certification connects, either directly or through a shared
 * server, and stores that choice as the LinkType setting. The constructor fills the combo boxes
 * and reads the saved settings. It then decides which link options to offer and whether the choice
 * is locked. The selection handler copies comboBox4's index into selectedTypeIndex, which Save
 * turns into "0" or "1".
 */
using iNotePC_v3.data;
using iNotePC_v3.util;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Windows;
using System.Windows.Controls;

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
        /// Mirrors comboBox4's selected index. It stays 0 until the selection handler runs, and
        /// Save then writes "0".
        /// </summary>
        private int selectedTypeIndex = 0;
        /// <summary>
        /// Used only in the constructor, to ask whether timestamping already goes through the
        /// server.
        /// </summary>
        private readonly ServerRequest serverRequest;

        public List<ComboBoxItem> listPosition { get; set; }
        public List<ComboBoxItem> listShape { get; set; }
        public List<ComboBoxItem> listCompany { get; set; }
        public List<ComboBoxItem> listLinkPath { get; set; }

        public CertificateSettingWindow(ServerRequest serverRequest)
        {
            this.serverRequest = serverRequest;

            InitializeComponent();
            comboBox1.SelectedIndex = 0;
            // The company, shape and position lists each hold a single fixed entry whose value is
            // "0".
            listCompany = new List<ComboBoxItem>();
            listCompany.Add(new ComboBoxItem { name = "코스콤(SIGNKOREA)", value = "0" });
            comboBox1.ItemsSource = listCompany;

            comboBox2.SelectedIndex = 0;
            listShape = new List<ComboBoxItem>();
            listShape.Add(new ComboBoxItem { name = "원형", value = "0" });
            comboBox2.ItemsSource = listShape;

            comboBox3.SelectedIndex = 0;
            listPosition = new List<ComboBoxItem>();
            listPosition.Add(new ComboBoxItem { name = "왼쪽 상단", value = "0" });
            comboBox3.ItemsSource = listPosition;

            strTimestampLinkType = Properties.Settings.Default.LinkType;
            strServerIP = Properties.Settings.Default.ServerIP;
            strServerPort = Properties.Settings.Default.ServerPort;

            // Without both a server IP and a port, only the direct entry is offered and the box is
            // disabled, so the server route cannot be picked.
            if (string.IsNullOrWhiteSpace(strServerIP) || string.IsNullOrWhiteSpace(strServerPort))
            {
                comboBox4.SelectedIndex = 0;

                // listPosition is reassigned here, so from now on it holds the link-type entries
                // instead of the position entry.
                listPosition = new List<ComboBoxItem>();
                listPosition.Add(new ComboBoxItem { name = "직접 접속", value = "0" });
                comboBox4.ItemsSource = listPosition;

                comboBox4.IsEnabled = false;
            }
            else
            {
                listPosition = new List<ComboBoxItem>();
                listPosition.Add(new ComboBoxItem { name = "직접 접속", value = "0" });
                listPosition.Add(new ComboBoxItem { name = "공용서버를 통해서 접속", value = "1" });
                comboBox4.ItemsSource = listPosition;

                // A saved "0" selects the direct entry. Any other value, for example "1", selects
                // the server entry.
                if (strTimestampLinkType.Equals("0"))
                {
                    comboBox4.SelectedIndex = 0;
                }
                else
                {
                    comboBox4.SelectedIndex = 1;
                }

                // When CheckTimestamp returns true, the server route is forced and locked,
                // overriding the saved LinkType.
                if(serverRequest.CheckTimestamp())
                {
                    comboBox4.SelectedIndex = 1;
                    comboBox4.IsEnabled = false;
                }
            }

        }

        private void comboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads comboBox4's index directly, whatever control raised the event.
            selectedTypeIndex = comboBox4.SelectedIndex;
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // OnSourceInitialized runs after the native window handle is created, and at that
            // point IconHelper strips the window icon.
            IconHelper.RemoveIcon(this);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Any index other than 0, including -1 for no selection, is saved as "1".
            if (selectedTypeIndex == 0)
            {
                Properties.Settings.Default.LinkType = "0";
            }
            else
            {
                Properties.Settings.Default.LinkType = "1";
            }
            // Persists the user settings so the next time this window opens, the constructor reads
            // the new LinkType.
            Properties.Settings.Default.Save();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without changing any setting.
            Close();
        }
    }
}
