/*
 * Dialog that collects a note title and description and hands them to the owning MainWindow,
 * either to open a note file or to save the current note under another project. The caller sets
 * the mode with SetSaveType, which also builds the project combo for save-as, and fills the fields
 * with SetOpenNoteData or SetSaveAsNoteData. Those methods lock the type radio buttons, so the
 * type stays the one passed in. On Create, mode 1 calls CreateOpenNote, mode 2 calls SaveAsNote
 * with the chosen project, and mode 0 only closes after the title check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;


namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NewNoteWindow.xaml
    /// </summary>
    public partial class NewNoteWindow : Window
    {
        /// <summary>
        /// Holds the Name of the checked radio button ("p", "e" or "w"), set by rbChecked or by the
        /// two Set...Data methods.
        /// </summary>
        private string rbStatus;
        private string strPrjid;
        private string fileName;
        private int iSaveType;//0 : new , 1 : open, 2 : saveAs

        private List<StructProjectInfo> listPerson;

        public List<ComboBoxItem> itemsPerson
        {
            get;
            set;
        }

        /// <summary>
        /// Mirrors comboBoxPerson's selection. Index 0 is the placeholder entry, which
        /// btnCreate_Click rejects.
        /// </summary>
        private int selectedPersonIndex;
        
        public NewNoteWindow()
        {
            InitializeComponent();
            
            iSaveType = 0;//0 : new , 1 : open, 2 : saveAs
            comboBoxPerson.SelectedIndex = 0;

            textBox1.Focus();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        public void SetNoteData(string prjId, string prjTitle, string userName)
        {
            strPrjid = prjId;
            textBox3.Text = prjTitle;
            textBox4.Text = userName;
        }
        public void SetOpenNoteData(string notetype, string prjId, string prjTitle, string userName, string filename)
        {
            strPrjid = prjId;
            fileName = filename;
            textBox3.Text = prjTitle;
            textBox4.Text = userName;

            rbStatus = notetype;
            // "e" and "w" check their own buttons. Any other value, null included, checks "p",
            // while rbStatus keeps the raw value passed in.
            if (notetype == "e")
            {
                e.IsChecked = true;
            }
            else if (notetype == "w")
            {
                w.IsChecked = true;
            }
            else
            {
                p.IsChecked = true;
            }
            
            p.IsEnabled = false;
            e.IsEnabled = false;
            w.IsEnabled = false;
        }
        public void SetSaveAsNoteData(StructNoteInfo noteinfo, string prjId, string prjTitle, string userName)
        {
            strPrjid = prjId;
            textBox1.Text = noteinfo.NoteTitle;
            textBox2.Text = noteinfo.Description;
            textBox3.Text = prjTitle;
            textBox4.Text = userName;

            rbStatus = noteinfo.NoteType;
            if (noteinfo.NoteType == "e")
            {
                e.IsChecked = true;
            }
            else if (noteinfo.NoteType == "w")
            {
                w.IsChecked = true;
            }
            else
            {
                p.IsChecked = true;
            }
            p.IsEnabled = false;
            e.IsEnabled = false;
            w.IsEnabled = false;            
        }

        public void SetSaveType(int itype, ref List<StructProjectInfo> list)
        {
            iSaveType = itype;

            if (iSaveType == 2)
            {
                Title = "다른 노트로 저장";
                listPerson = list;
                itemsPerson = new List<ComboBoxItem>();
                // Index 0 is a placeholder with value "0", and projects follow in list order, each
                // shown by Title with its PrjId as value. For example, two projects give three
                // items, and SelectedIndex 1 below picks the first project.
                itemsPerson.Add(new ComboBoxItem() { name = "과제를 선택하세요", value = "0" });
                for (int x = 0; x < listPerson.Count; x++)
                {
                    itemsPerson.Add(new ComboBoxItem() { name = listPerson[x].Title, value = listPerson[x].PrjId});
                }

                if (itemsPerson.Count > 0)
                {
                    comboBoxPerson.IsEnabled = true;
                    comboBoxPerson.SelectedIndex = 1;
                }
                else
                {
                    comboBoxPerson.IsEnabled = false;
                }

                textBox3.Visibility = Visibility.Hidden;
                comboBoxPerson.Visibility = Visibility.Visible;

                comboBoxPerson.ItemsSource = itemsPerson;
            }
            else
            {
                // Any mode other than 2 shows the fixed project title box instead of the combo.
                Title = "불러오기";
                textBox3.Visibility = Visibility.Visible;
                comboBoxPerson.IsEditable = false;
                comboBoxPerson.Visibility = Visibility.Hidden;
            }
        }

        
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textBox1.Text))
            {
                MessageBox.Show("노트제목을 입력하여 주십시오.", "노트제목 오류");
                return;
            }
            MainWindow pWindow = (MainWindow)Owner;

            string newNoteTitle;

            newNoteTitle = textBox1.Text;

            if (iSaveType == 1)
            {
                pWindow.CreateOpenNote(this, newNoteTitle, textBox2.Text, strPrjid, rbStatus, fileName);
            }
            else if (iSaveType == 2)
            {
                if (selectedPersonIndex == 0)
                {
                    MessageBox.Show("과제를 선택해주십시오.", "과제 선택 오류");
                    return;
                }

                // Reads the item at the tracked index and replaces strPrjid with its PrjId, so
                // save-as targets the chosen project rather than the one passed to a Set...Data
                // method.
                var item = (ComboBoxItem)comboBoxPerson.Items[selectedPersonIndex];
                strPrjid = item.value;
                pWindow.SaveAsNote(this, newNoteTitle, textBox2.Text, strPrjid);
            }
            Close();
        }

        private void comboBoxPerson_SelectionChanged(object sender, SelectionChangedEventArgs e) 
        {
            selectedPersonIndex = comboBoxPerson.SelectedIndex;
        }
        

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shared Checked handler. The radio buttons' Names are the stored type codes.
        /// </summary>
        private void rbChecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            rbStatus = rb.Name;
        }
    }

    /// <summary>
    /// Inside this namespace the name resolves to this class, not the WPF control of the same name.
    /// name is the shown text and value the project id.
    /// </summary>
    public class ComboBoxItem
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
