/*
 * Collects the settings for a new note and hands them to the owning MainWindow's CreateNote.
 * SetNoteData stores the project id, fills the project title and user name, and builds the
 * template list. A radio button's Name ("p", "w" or "e") chooses the document kind, and rbChecked
 * rebuilds the four template entries with the matching extension. The selected template's index,
 * not its value string, is what gets passed on. The window closes after CreateNote returns, and
 * the Owner must be a MainWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.Generic;

namespace iNotePC_v3
{
    /// <summary>
    /// NewDocumentWindow.xaml 바호화
    /// </summary>
    public partial class NewDocumentWindow : Window
    {
        /// <summary>
        /// Name of the last checked radio button; stays null until one is checked, and is passed to
        /// CreateNote as it is.
        /// </summary>
        string rbStatus;
        public List<ComboBoxItem> itemsDocuments { get; set; }
        string strPrjid;
        /// <summary>
        /// Mirrors comboBoxDoc.SelectedIndex and starts at 0, so the first template is used if the
        /// selection is never changed.
        /// </summary>
        int selectedDocIndex;
        public NewDocumentWindow()
        {
            InitializeComponent();
            // Runs before any ItemsSource is set, so at this point there are no items for index 0
            // to select.
            comboBoxDoc.SelectedIndex = 0;
        }

        protected override void OnSourceInitialized(EventArgs e)
        { 
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Must be called before rbChecked can rebuild the template list, because rbChecked does
        /// nothing while itemsDocuments is null.
        /// </summary>
        public void SetNoteData(string prjId, string prjTitle, string userName)
        {
            strPrjid = prjId;
            textBox3.Text = prjTitle;
            textBox4.Text = userName;
            itemsDocuments = new List<ComboBoxItem>();
            // The default list uses .pptx templates, the same set that rbChecked builds for any
            // name other than "e" or "w".
            itemsDocuments.Add(new ComboBoxItem { name = "빈문서.pptx", value = "0" });
            itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_1.pptx", value = "1" });
            itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_2.pptx", value = "2" });
            itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_3.pptx", value = "3" });
            comboBoxDoc.ItemsSource = itemsDocuments;
            this.textBox1.Focus();
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(textBox1.Text))
            {
                MessageBox.Show("노트제목을 입력하여 주십시오.", "노트제목 오류");
                return;
            }

            MainWindow mainWindow = (MainWindow)this.Owner;

            var title = this.textBox1.Text;            

            // The title has already been checked for blanks, but textBox2 may be empty.
            mainWindow.CreateNote(this, title, textBox2.Text,strPrjid ,rbStatus , selectedDocIndex);
            this.Close();



        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //보고서,문서,시트를 체크하는 radion button의 상태를 챙김
        private void rbChecked(object sender, RoutedEventArgs e)
        {
            var rb = (RadioButton)sender;

            
            // Any name other than "e" or "w", "p" included, falls through to the .pptx list below.
            rbStatus = rb.Name;

            if (itemsDocuments != null) { 
                if (itemsDocuments.Count > 0)
                {
                    // List<T> raises no change notifications, so ItemsSource is cleared here and
                    // set again below to make the combo box show the new entries.
                    itemsDocuments.Clear();
                    comboBoxDoc.ItemsSource = null;
                }

                // "e" selects .xlsx templates and "w" selects .docx templates; each kind has a
                // blank document followed by three forms, with values "0" to "3".
                if (rbStatus == "e")
                {
                    itemsDocuments.Add(new ComboBoxItem { name = "빈문서.xlsx", value = "0" });
                    itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_1.xlsx", value = "1" });
                    itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_2.xlsx", value = "2" });
                    itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_3.xlsx", value = "3" });
                }
                else if (rbStatus == "w")
                {
                    itemsDocuments.Add(new ComboBoxItem { name = "빈문서.docx", value = "0" });
                    itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_1.docx", value = "1" });
                    itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_2.docx", value = "2" });
                    itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_3.docx", value = "3" });
                }
                else
                {
                    itemsDocuments.Add(new ComboBoxItem { name = "빈문서.pptx", value = "0" });
                    itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_1.pptx", value = "1" });
                    itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_2.pptx", value = "2" });
                    itemsDocuments.Add(new ComboBoxItem { name = "연구노트양식_3.pptx", value = "3" });
                }
                comboBoxDoc.ItemsSource = itemsDocuments;
                // Detaching ItemsSource drops the selection to -1, which briefly sets
                // selectedDocIndex to -1; resetting to 0 here puts it back to the blank document.
                comboBoxDoc.SelectedIndex = 0;
            }            
        }

        
        private void comboBoxDoc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the position in the list, which is the same number as the entry's value
            // string because the entries are added in order.
            selectedDocIndex = comboBoxDoc.SelectedIndex;
        }

        private void ppt_MouseClick(object sender, MouseButtonEventArgs me)
        {
            // Each click handler checks one button and unchecks the other two; setting IsChecked
            // to true raises that button's Checked event.
            this.p.IsChecked = true;
            this.w.IsChecked = false;
            this.e.IsChecked = false;
        }

        private void doc_MouseClick(object sender, MouseButtonEventArgs me)
        {
            this.p.IsChecked = false;
            this.w.IsChecked = true;
            this.e.IsChecked = false;
        }

        private void xls_MouseClick(object sender, MouseButtonEventArgs me)
        {
            this.p.IsChecked = false;
            this.w.IsChecked = false;
            this.e.IsChecked = true;
        }
    }
}
