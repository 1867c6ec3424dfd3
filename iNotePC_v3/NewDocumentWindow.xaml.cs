/*
 * Lets the user fill in a new note's title and content and pick a template of a chosen type
 * (PowerPoint, Word or Excel) before handing everything to the owning MainWindow. Each type keeps
 * a JSON file in a per-user folder that lists user-added template file names and the default combo
 * position. SetNoteData must run first: it reads the JSON files and fills itemsDocuments. After
 * that, the radio buttons, the add, remove and default buttons and the combo selection all go
 * through RefreshComboBox, selectedDocIndex and the JSON helpers. In every list, positions 0 to 3
 * are fixed built-in templates and user templates follow from position 4.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using iNotePC_v3.util;
using System.Windows.Input;
using Path = System.IO.Path;

namespace iNotePC_v3
{
    /// <summary>
    /// NewDocumentWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NewDocumentWindow : Window
    {
        /// <summary>
        /// Holds the Name of the last checked radio button: "e" picks the xls lists and files, "w"
        /// the doc ones, and any other value, including null before a button is checked, falls
        /// through to ppt.
        /// </summary>
        private string rbStatus;
        /// <summary>
        /// Folder under the roaming application data folder that holds doc.json, xls.json and
        /// ppt.json plus copies of user-added template files; each JSON has a "list" array of file
        /// names and a "default" combo position.
        /// </summary>
        private string strUserDocsPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\JALDEVIA-i\\i-Note PC v3.1\\UserDocs";

        private string strPrjid;
        private string userFile;
        /// <summary>
        /// User template names per type, in file order; entry i appears in the combo at position 4
        /// + i.
        /// </summary>
        private List<string> docLists;
        private List<string> xlsLists;
        private List<string> pptLists;
        /// <summary>
        /// Bound to comboBoxDoc.ItemsSource; it stays null until SetNoteData, and RefreshComboBox
        /// does nothing while it is null. Being a plain List, it raises no change events, so edits
        /// need Items.Refresh or rebinding.
        /// </summary>
        public List<ComboBoxItem> itemsDocuments { get; set; }
        /// <summary>
        /// Mirrors comboBoxDoc.SelectedIndex: 0 to 3 are built-ins, 4 and up are user entries, and
        /// -1 is possible while ItemsSource is null.
        /// </summary>
        private int selectedDocIndex = 0;

        public NewDocumentWindow()
        {
            InitializeComponent();
            comboBoxDoc.SelectedIndex = 0;
        }
        /// <summary>
        /// Runs once the native window handle exists, which IconHelper.RemoveIcon receives through
        /// this window.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
        /// <summary>
        /// Entry point after construction: stores the project id, shows the project title and user
        /// name, and builds the PowerPoint combo list. All three JSON files must exist, because
        /// File.ReadAllText throws otherwise.
        /// </summary>
        public void SetNoteData(string prjId, string prjTitle, string userName)
        {
            int comboIndex = 0;
            strPrjid = prjId;
            textBox3.Text = prjTitle;
            textBox4.Text = userName;

            //초기화 - 사용자 지정 양식 읽어오기
            docLists = ReadUserDocs("doc");
            xlsLists = ReadUserDocs("xls");
            pptLists = ReadUserDocs("ppt");

            //기본 양식 읽어오면서 선택 처리
            comboIndex = ReadDefaultDocIndex("ppt");

            //콤보박스 아이템 채우기
            itemsDocuments = new List<ComboBoxItem>();
            itemsDocuments.Add(new ComboBoxItem
            {
                name = "빈문서.pptx",
                value = "0"
            });
            itemsDocuments.Add(new ComboBoxItem
            {
                name = "연구노트양식_1.pptx",
                value = "1"
            });
            itemsDocuments.Add(new ComboBoxItem
            {
                name = "연구노트양식_2.pptx",
                value = "2"
            });
            itemsDocuments.Add(new ComboBoxItem
            {
                name = "연구노트양식_3.pptx",
                value = "3"
            });
            // User templates are numbered from 4: with pptLists ["a.pptx", "b.pptx"], "a.pptx"
            // gets value "4" and "b.pptx" gets "5", matching their positions.
            for (int i = 0; i < pptLists.Count; i++)
            {
                int value = 4 + i;
                itemsDocuments.Add(new ComboBoxItem
                {
                    name = pptLists[i],
                    value = value.ToString()
                });
            }
            comboBoxDoc.ItemsSource = itemsDocuments;

            //기본 양식 변경
            comboBoxDoc.SelectedIndex = comboIndex;

            textBox1.Focus();
        }

        /// <summary>
        /// The explicit int conversion accepts both a JSON number and a numeric string such as the
        /// "5" that WriteDefaultDocIndex stores. A missing "default" key or a non-numeric value
        /// throws.
        /// </summary>
        private int ReadDefaultDocIndex(string type)
        {
            string json = File.ReadAllText(strUserDocsPath + "\\" + type + ".json");
            JObject jsonObject = JObject.Parse(json);
            return (int)jsonObject["default"];
        }
        /// <summary>
        /// Does a read-modify-write of the whole JSON, so "list" and any other keys are kept. It
        /// always returns true, and the confirmation box appears only when bPopup is set.
        /// </summary>
        private bool WriteDefaultDocIndex(string type, int index, bool bPopup)
        {
            string filePath = strUserDocsPath + "\\" + type + ".json";
            string json = File.ReadAllText(filePath);
            dynamic jsonObj = JsonConvert.DeserializeObject(json);

            // Stored as a string, for example "5"; ReadDefaultDocIndex converts it back to int.
            jsonObj["default"] = index.ToString();
            string output = JsonConvert.SerializeObject(jsonObj, Newtonsoft.Json.Formatting.Indented); // JSON 문자열로 변환
            File.WriteAllText(filePath, output); // 파일에 JSON 문자열 쓰기

            if(bPopup)
            {
                MessageBox.Show("기본 양식이 변경되었습니다.", "기본 양식 변경");
            }
            return true;
        }

        /// <summary>
        /// Returns each "list" entry as a string in file order, which fixes combo positions 4, 5
        /// and so on; an empty array gives an empty list.
        /// </summary>
        private List<string> ReadUserDocs(string type)
        {
            List<string> lists = new List<string>();

            string json = File.ReadAllText(strUserDocsPath + "\\" + type + ".json");
            JObject jsonObject = JObject.Parse(json);
            JArray jsonListArray = (JArray)jsonObject["list"];
            foreach (JToken item in jsonListArray)
            {
                lists.Add(item.ToString());
            }
            return lists;
        }

        /// <summary>
        /// Appends fileName to the type's "list" and saves. If the name is already there (exact,
        /// case-sensitive match), it returns false without writing or showing a message. The caller
        /// has already copied the file, so a duplicate only replaces the file's contents.
        /// </summary>
        private bool AddUserDocs(string type, string fileName) 
        {
            string filePath = strUserDocsPath + "\\" + type + ".json";

            string json = File.ReadAllText(filePath);
            JObject jsonData = JObject.Parse(json);
            JArray jsonListArray = (JArray)jsonData["list"];

            if (jsonListArray.Count == 0)
            {
                jsonListArray.Add(fileName);
            }
            else 
            {
                foreach (JToken item in jsonListArray)
                {
                    if (item.ToString() == fileName) 
                    {
                        return false;
                    }
                }
                jsonListArray.Add(fileName);
            }

            // JObject.ToString writes indented JSON, so the file layout matches what
            // WriteDefaultDocIndex produces.
            File.WriteAllText(filePath, jsonData.ToString());
            MessageBox.Show("'" + fileName + "' 양식이 추가되었습니다.", "사용자 양식 추가");
            return true;
        }

        /// <summary>
        /// Removes the first "list" entry equal to fileName, but only after a Yes in the confirm
        /// box. It then deletes the copied file, fixes the stored default and rebuilds the combo.
        /// An empty list, no match or a No answer leaves everything as it was.
        /// </summary>
        private void RemoveUserDocs(string type, string fileName)
        {
            string filePath = strUserDocsPath + "\\" + type + ".json";

            string json = File.ReadAllText(filePath);
            JObject jsonData = JObject.Parse(json);
            JArray jsonListArray = (JArray)jsonData["list"];

            if (jsonListArray.Count > 0)
            {
                int removeIndex = -1;
                for (int i = 0; i < jsonListArray.Count; i++) 
                {
                    if (jsonListArray[i].ToString() == fileName) 
                    {
                        removeIndex = i;
                        break;
                    }
                }

                if (removeIndex > -1)
                {
                    MessageBoxResult result = MessageBox.Show("'" + fileName + "' 양식을 삭제하시겠습니까?", "사용자 양식 삭제", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        jsonListArray.Remove(jsonListArray[removeIndex]);
                        File.WriteAllText(filePath, jsonData.ToString());
                        // The copy lives directly in strUserDocsPath under the bare file name, as
                        // btnAddDoc_Click placed it.
                        if (File.Exists(strUserDocsPath + "\\" + fileName))
                        {
                            File.Delete(strUserDocsPath + "\\" + fileName);
                        }
                        //기본값이 삭제된 값이라면, Default로 돌림
                        int savedDefaultIndex = ReadDefaultDocIndex(type);
                        if (savedDefaultIndex == selectedDocIndex)
                        {
                            WriteDefaultDocIndex(type, 0, false);
                        }
                        else if (savedDefaultIndex > selectedDocIndex)
                        {
                            WriteDefaultDocIndex(type, savedDefaultIndex - 1, false);
                        }
                        RefreshComboBox();
                        MessageBox.Show("'" + fileName + "' 양식을 삭제하였습니다.", "사용자 양식 삭제");
                    }
                }
            }
        }

        /// <summary>
        /// Blocks creation when the title is blank or whitespace, or when ReservedFilenameChecker
        /// reports characters or reserved names unusable in a file name. Otherwise it hands the
        /// data to the owner and closes.
        /// </summary>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textBox1.Text))
            {
                MessageBox.Show("노트제목을 입력하여 주십시오.", "노트제목 오류");
            }
            else if (ReservedFilenameChecker.HasInvalidChars(textBox1.Text))
            {
                MessageBox.Show("노트 제목에 사용할 수 없는 특수 문자(<, >, :, ?, *, \\, /, \", 예약어)가 포함되어 있습니다\n변경 후 생성해주십시오", "노트제목 오류");
            }
            else
            {
                // Owner must be set to a MainWindow before this window is shown; any other owner
                // type makes the cast throw.
                MainWindow main = (MainWindow)this.Owner;

                string title = textBox1.Text;
                string strContent = textBox2.Text;

                // Both the combo position (selectedDocIndex) and the selected item's name go to
                // CreateNote, together with the rbStatus type code.
                ComboBoxItem cbi = (ComboBoxItem)comboBoxDoc.SelectedItem;
                userFile = cbi.name; 
                
                main.CreateNote(this, title, strContent, strPrjid, rbStatus, selectedDocIndex, userFile);
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets the user pick one file of the active type, copies it into strUserDocsPath,
        /// registers it in that type's JSON and appends it to the combo. Cancelling the dialog
        /// changes nothing.
        /// </summary>
        private void btnAddDoc_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            dlg.Multiselect = false;
            dlg.Title = "양식 추가하기";

            if (rbStatus == "e")
            {
                // Each filter has a display part and a semicolon-separated pattern part after the
                // pipe.
                dlg.Filter = "모든 Excel 파일 (*.xlsx; *.xls)|;*.xlsx;*.xls";
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fullName = dlg.FileName;
                    string fileName = Path.GetFileName(fullName);
                    // The copy overwrites any same-named file and happens before AddUserDocs
                    // checks for duplicates.
                    File.Copy(fullName, Path.Combine(strUserDocsPath, fileName), true);
                    if (File.Exists(Path.Combine(strUserDocsPath, fileName)))
                    {
                        if (AddUserDocs("xls", fileName))
                        {
                            // Count is read before Add, so the value equals the new item's
                            // position: 4 built-ins plus 2 user entries give "6".
                            itemsDocuments.Add(new ComboBoxItem
                            {
                                name = fileName,
                                value = itemsDocuments.Count.ToString()
                            });
                            // Needed because the bound List raises no collection change events.
                            comboBoxDoc.Items.Refresh();
                        }
                    }
                }
            }
            else if (rbStatus == "w")
            {
                dlg.Filter = "모든 Word 파일 (*.docx; *.doc)|;*.docx; *.doc";
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fullName = dlg.FileName;
                    string fileName = Path.GetFileName(fullName);
                    File.Copy(fullName, Path.Combine(strUserDocsPath, fileName), true);
                    if (File.Exists(Path.Combine(strUserDocsPath, fileName)))
                    {
                        if (AddUserDocs("doc", fileName))
                        {
                            itemsDocuments.Add(new ComboBoxItem
                            {
                                name = fileName,
                                value = itemsDocuments.Count.ToString()
                            });
                            comboBoxDoc.Items.Refresh();
                        }
                    }
                }
            }
            else
            {
                dlg.Filter = "모든 PowerPoint 파일 (*.pptx; *.ppt)|;*.pptx; *.ppt";
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fullName = dlg.FileName;
                    string fileName = Path.GetFileName(fullName);
                    File.Copy(fullName, Path.Combine(strUserDocsPath, fileName), true);
                    if (File.Exists(Path.Combine(strUserDocsPath, fileName)))
                    {
                        if (AddUserDocs("ppt", fileName))
                        {
                            itemsDocuments.Add(new ComboBoxItem
                            {
                                name = fileName,
                                value = itemsDocuments.Count.ToString()
                            });
                            comboBoxDoc.Items.Refresh();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected template of the active type by its display name. The remove button
        /// is enabled only for positions above 3, so built-ins are not reached through it.
        /// </summary>
        private void btnRemoveDoc_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxItem cbi = (ComboBoxItem)comboBoxDoc.SelectedItem;
            string userDoc = cbi.name;
            
            if (!string.IsNullOrWhiteSpace(userDoc))
            {
                if (rbStatus == "e")
                {
                    RemoveUserDocs("xls", userDoc);
                }
                else if (rbStatus == "w")
                {
                    RemoveUserDocs("doc", userDoc);
                }
                else
                {
                    RemoveUserDocs("ppt", userDoc);
                }
            }
        }

        /// <summary>
        /// Saves the current combo position as the active type's default, built-ins included, and
        /// confirms with a message box.
        /// </summary>
        private void btnDefaultDoc_Click(object sender, RoutedEventArgs e) 
        {
            if (rbStatus == "e")
            {
                WriteDefaultDocIndex("xls", selectedDocIndex, true);
            }
            else if (rbStatus == "w")
            {
                WriteDefaultDocIndex("doc", selectedDocIndex, true);
            }
            else
            {
                WriteDefaultDocIndex("ppt", selectedDocIndex, true);
            }
        }

        /// <summary>
        /// Rebuilds the combo for the type in rbStatus: it re-reads that type's user list and
        /// default, adds the four built-ins for that extension, then the user entries, and selects
        /// the stored default.
        /// </summary>
        void RefreshComboBox()
        {
            if (itemsDocuments != null)
            {
                int defaultIndex = 0;

                if (itemsDocuments.Count > 0)
                {
                    itemsDocuments.Clear();
                    // Clearing ItemsSource before reassigning the same list object makes the combo
                    // rebind to the rebuilt contents. It also raises SelectionChanged, which sets
                    // selectedDocIndex to -1 for a moment.
                    comboBoxDoc.ItemsSource = null;
                }

                if (rbStatus == "e")
                {
                    xlsLists = ReadUserDocs("xls");
                    defaultIndex = ReadDefaultDocIndex("xls");

                    //콤보박스 아이템 채우기
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "빈문서.xlsx",
                        value = "0"
                    });
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "연구노트양식_1.xlsx",
                        value = "1"
                    });
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "연구노트양식_2.xlsx",
                        value = "2"
                    });
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "연구노트양식_3.xlsx",
                        value = "3"
                    });
                    // Same numbering as in SetNoteData: xlsLists entry i gets value and position 4
                    // + i.
                    for (int i = 0; i < xlsLists.Count; i++)
                    {
                        int value = 4 + i;
                        itemsDocuments.Add(new ComboBoxItem
                        {
                            name = xlsLists[i],
                            value = value.ToString()
                        });
                    }
                }
                else if (rbStatus == "w")
                {
                    docLists = ReadUserDocs("doc");
                    defaultIndex = ReadDefaultDocIndex("doc");

                    //콤보박스 아이템 채우기
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "빈문서.docx",
                        value = "0"
                    });
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "연구노트양식_1.docx",
                        value = "1"
                    });
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "연구노트양식_2.docx",
                        value = "2"
                    });
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "연구노트양식_3.docx",
                        value = "3"
                    });
                    for (int i = 0; i < docLists.Count; i++)
                    {
                        int value = 4 + i;
                        itemsDocuments.Add(new ComboBoxItem
                        {
                            name = docLists[i],
                            value = value.ToString()
                        });
                    }
                }
                else
                {
                    pptLists = ReadUserDocs("ppt");
                    defaultIndex = ReadDefaultDocIndex("ppt");

                    //콤보박스 아이템 채우기
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "빈문서.pptx",
                        value = "0"
                    });
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "연구노트양식_1.pptx",
                        value = "1"
                    });
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "연구노트양식_2.pptx",
                        value = "2"
                    });
                    itemsDocuments.Add(new ComboBoxItem
                    {
                        name = "연구노트양식_3.pptx",
                        value = "3"
                    });
                    for (int i = 0; i < pptLists.Count; i++)
                    {
                        int value = 4 + i;
                        itemsDocuments.Add(new ComboBoxItem
                        {
                            name = pptLists[i],
                            value = value.ToString()
                        });
                    }
                }
                // Rebinding fires SelectionChanged, which updates selectedDocIndex and the remove
                // button state.
                comboBoxDoc.ItemsSource = itemsDocuments;
                comboBoxDoc.SelectedIndex = defaultIndex;
            }
        }

        /// <summary>
        /// rbStatus takes the radio button's Name, which is "p", "w" or "e" per the click handlers
        /// below. The combo is then rebuilt for that type.
        /// </summary>
        private void rbChecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            rbStatus = rb.Name;
            RefreshComboBox();
        }

        private void comboBoxDoc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedDocIndex = comboBoxDoc.SelectedIndex;

            // Only user entries (position 4 and up) may be removed; built-ins and the unbound -1
            // state disable the button.
            if (selectedDocIndex > 3)
            {
                btnRemoveDoc.IsEnabled = true;
            }
            else 
            {
                btnRemoveDoc.IsEnabled = false;
            }
        }

        /// <summary>
        /// The parameter is named me, so e here refers to the radio button named e, not to event
        /// args. Each of these three handlers checks exactly one of p, w and e.
        /// </summary>
        private void ppt_MouseClick(object sender, MouseButtonEventArgs me)
        {
            p.IsChecked = true;
            w.IsChecked = false;
            e.IsChecked = false;
        }
        private void doc_MouseClick(object sender, MouseButtonEventArgs me)
        {
            p.IsChecked = false;
            w.IsChecked = true;
            e.IsChecked = false;
        }
        private void xls_MouseClick(object sender, MouseButtonEventArgs me)
        {
            p.IsChecked = false;
            w.IsChecked = false;
            e.IsChecked = true;
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void textBox1_TextInput(object sender, TextCompositionEventArgs e)
        {
        }
    }
}
