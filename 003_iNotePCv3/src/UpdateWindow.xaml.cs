/*
 * Shows the result of an update check: SetData fills in the current and latest version lines and
 * the release notes, and SetFileData can load a text file into the same text box instead. The
 * release notes come from the list element of an XML file under the roaming application data
 * folder. Confirming the update button passes this window to the owning MainWindow's
 * ProcessUpdate.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows;
using System.Windows.Interop;
using Newtonsoft.Json;

namespace iNotePC_v3
{
    /// <summary>
    /// UpdateWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UpdateWindow : Window
    {
        /// <summary>
        /// Created once per window and never cleared, so each SetFileData call appends to the text
        /// added by earlier calls.
        /// </summary>
        private StringBuilder strData;

        private string strUpdatePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\JALDEVIA-i\\i-Note PC v3.0\\Update\\UpdateInfo.txt";
        private string updateXml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\JALDEVIA-i\\i-Note PC v3.0\\Update\\UpdateInfo.xml";

        public UpdateWindow()
        {
            InitializeComponent();

            strData = new StringBuilder();
        }

        //  Window icon 숨기기
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// In both branches the text box ends up with the XML release notes, or empty when they are
        /// missing or only whitespace.
        /// </summary>
        public void SetData(bool update, string curVersion, string curDate, string finalVersion, string finalDate, string description)
        {
            textBlock15.Text = curVersion + " (" + curDate + ")";

            if (update == true)
            {
                textBlock3.Text = "업데이트 버전이 있습니다.";
                textBlock3.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);

                string date = finalDate;
                // Expects finalDate as at least eight digits in year-month-day order, so
                // 'yyyyMMdd' becomes 'yyyy-MM-dd'; a shorter string makes Substring throw
                // ArgumentOutOfRangeException.
                date = date.Substring(0, 4) + "-" + date.Substring(4, 2) + "-" + date.Substring(6, 2);

                textBlock16.Text = finalVersion + " (" + date + ")";

                btnUpdate.Visibility = Visibility.Visible;

                description = ReadXml();
            }
            else
            {
                textBlock3.Text = "업데이트 버전이 없습니다.";
                textBlock3.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

                textBlock16.Text = textBlock15.Text;

                btnUpdate.Visibility = Visibility.Hidden;

                description = ReadXml();
            }

            if (!String.IsNullOrWhiteSpace(description))
            {
                textBox.Text = description;
            }
            else
            {
                textBox.Text = "";
            }
        }

        /// <summary>
        /// Sets the text of every root-level list element to strData and saves after each match; a
        /// missing file does nothing, and any exception is caught and ignored.
        /// </summary>
        private void WriteXml(string strData)
        {
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // A null resolver keeps Load from fetching external resources, such as DTDs, that
                // the file refers to.
                xmldoc.XmlResolver = null;

                if (File.Exists(updateXml) == true)
                {
                    xmldoc.Load(updateXml);
                    XmlNodeList nodeList = xmldoc.DocumentElement.ChildNodes;
                    foreach (XmlNode node in nodeList)
                    {
                        string name = node.Name;

                        if (name == "list")
                        {
                            node.InnerText = strData;
                            xmldoc.Save(updateXml);
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Returns the inner text of the last root-level list element, or an empty string when the
        /// file is missing, has no such element, or fails to load.
        /// </summary>
        private string ReadXml()
        {
            string strGetMsg = "";

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;

                if (File.Exists(updateXml) == true)
                {
                    xmldoc.Load(updateXml);
                    XmlNodeList nodeList = xmldoc.DocumentElement.ChildNodes;
                    foreach (XmlNode node in nodeList)
                    {
                        string name = node.Name;

                        if (name == "list")
                        {
                            strGetMsg = node.InnerText;
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }

            return strGetMsg;
        }

        public void SetFileData()
        {
            // When the file is missing, the text box is left unchanged.
            if (File.Exists(strUpdatePath) == true)
            {
                // Lines are joined again with '\n' whatever their original line endings were, so
                // two lines 'a' and 'b' become 'a\nb\n'.
                string[] readData = File.ReadAllLines(strUpdatePath);

                if (readData.Length > 0)
                {
                    for (int i = 0; i < readData.Length; i++)
                    {
                        strData.Append(readData[i]);
                        strData.Append("\n");
                    }

                    textBox.Text = strData.ToString();
                }
                else
                {
                    textBox.Text = "";
                }
            }
        }


        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            UpdateWindow updateWindow = this;

            MessageBoxResult result = MessageBox.Show("업데이트 진행을 위해 프로그램을 종료합니다.\n" + "업데이트를 진행하시겠습니까?", "프로그램 업데이트", MessageBoxButton.OKCancel);
            // Only OK proceeds, and the cast needs Owner to be a MainWindow, otherwise the click
            // throws.
            if (result == MessageBoxResult.OK)
            {
                ((MainWindow)Owner).ProcessUpdate(updateWindow);
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
