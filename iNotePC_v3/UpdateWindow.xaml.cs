/*
 * Shows the update status dialog. SetDefaultData puts it in a "searching" state, and SetData later
 * reports whether a newer version exists, formats its date and shows or hides the update button.
 * Both fill the text box from an XML file of saved release notes, read by ReadXml. Confirming the
 * update passes this window to the owning MainWindow.
 */
using iNotePC_v3.util;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace iNotePC_v3
{
    /// <summary>
    /// UpdateWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UpdateWindow : Window
    {
        /// <summary>
        /// Full path of the saved update notes, under the user's roaming application data folder;
        /// only ReadXml reads it.
        /// </summary>
        string updateXml = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                           + System.IO.Path.DirectorySeparatorChar + "JALDEVIA-i" + System.IO.Path.DirectorySeparatorChar
                           + "i-Note PC v3.1" + System.IO.Path.DirectorySeparatorChar + "Update"
                           + System.IO.Path.DirectorySeparatorChar + "UpdateInfo.xml";

        public UpdateWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        public void SetDefaultData(string curVersion, string curDate)
        {
            textBlock15.Text = curVersion + " (" + curDate + ")";
            textBlock3.Text = "업데이트 버전을 찾는 중입니다.";
            textBlock3.Foreground = new SolidColorBrush(Colors.Black);
            btnUpdate.Visibility = Visibility.Hidden;

            // Any notes saved from an earlier check are shown while the lookup is still running.
            string savedList = ReadXml();
            if (!string.IsNullOrWhiteSpace(savedList))
                textBox.Text = savedList;
            else
                textBox.Text = "";
        }

        public void SetData(bool update, string curVersion, string curDate, string finalVersion, string finalDate, string description)
        {
            textBlock15.Text = curVersion + " (" + curDate + ")";

            // When update is false, a null finalVersion means the lookup found no version, and a
            // non-null one means the installed version is current.
            if (update)
            {
                textBlock3.Text = "업데이트 버전이 있습니다.";
                textBlock3.Foreground = new SolidColorBrush(Colors.Blue);

                string date = finalDate;
                // finalDate must hold at least eight characters, split into 4-2-2 groups joined by
                // hyphens. A shorter string throws ArgumentOutOfRangeException, and null throws
                // NullReferenceException.
                date = date.Substring(0, 4) + "-" + date.Substring(4, 2) + "-" + date.Substring(6, 2);
                textBlock16.Text = finalVersion + " (" + date + ")";
                btnUpdate.Visibility = Visibility.Visible;

                // Both branches replace description with the saved notes, so the text box always
                // shows the file's contents, not the passed-in text.
                description = ReadXml();
            }
            else
            {
                if (finalVersion == null)
                {
                    textBlock3.Text = "업데이트 버전을 찾을 수 없습니다.";
                    textBlock3.Foreground = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    textBlock3.Text = "업데이트 버전이 없습니다.";
                    textBlock3.Foreground = new SolidColorBrush(Colors.Black);
                    textBlock16.Text = textBlock15.Text;
                }
                btnUpdate.Visibility = Visibility.Hidden;

                description = ReadXml();
            }

            if (!string.IsNullOrWhiteSpace(description))
                textBox.Text = description;
            else
                textBox.Text = "";
        }

        /// <summary>
        /// Returns the inner text of the last "list" child of the root element. A missing file, bad
        /// XML or any other exception gives an empty string.
        /// </summary>
        private string ReadXml()
        {
            string savedList = "";
            try
            {
                XmlDocument doc = new XmlDocument();
                if (File.Exists(updateXml))
                {
                    doc.Load(updateXml);
                    foreach (XmlNode parent in doc.DocumentElement.ChildNodes)
                    {
                        if (parent.Name == "list")
                            savedList = parent.InnerText;
                    }
                }
            }
            catch (Exception) { }

            return savedList;
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("업데이트 진행을 위해 프로그램을 종료합니다.\n업데이트를 진행하시겠습니까?", "프로그램 업데이트", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                ((MainWindow)Owner).ProcessUpdate(this);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
