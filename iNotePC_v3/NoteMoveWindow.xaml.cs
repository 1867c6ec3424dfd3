using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using iNotePC_v3.util;
using iNotePC_v3.data;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NoteMoveWindow.xaml
    /// </summary>
    public partial class NoteMoveWindow : Window
    {
        List<ProjectInfoClass> listPerson;
        List<ProjectInfoClass> listShared;
        string noteid;
        string prjid;
        int selectedPersonIndex;
        int selectedSharedIndex;
        int iType;

        public List<ComboBoxItem> itemsPerson { get; set; }
        public List<ComboBoxItem> itemsShared { get; set; }

        public NoteMoveWindow()
        {
            InitializeComponent();
            comboBoxPerson.SelectedIndex = 0;
            comboBoxShared.SelectedIndex = 0;
        }

        public NoteMoveWindow(NoteCopyDirection direction, string noteid, string prjid) : this()
        {
            this.noteid = noteid;
            this.prjid = prjid;
            this.iType = (direction == NoteCopyDirection.PersonalMoveToShared) ? 0 : 1;
        }

        public void SetComboBox(List<ProjectInfoClass> listPerson, List<ProjectInfoClass> listShared)
        {
            SetComboBox(ref listPerson, ref listShared, noteid, prjid, iType);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// type 0 offers listShared as destinations and any other value offers listPerson. The
        /// second box always starts with a placeholder whose value is "0", so a selected index i
        /// above 0 maps to entry i-1 of the offered list. The lists are stored by reference and are
        /// not copied.
        /// </summary>
        public void SetComboBox(ref List<ProjectInfoClass> listPerson,
                                ref List<ProjectInfoClass> listShared,
                                string noteid, string prjid, int type)
        {
            InitializeComponent();

            //순서를 정렬하여야 하나, 이전 순서 그대로 유지할 때, 더 잘 보이고 편리한 것 같아서 정렬하지 않는다.
            this.listPerson = listPerson;
            this.listShared = listShared;
            this.noteid = noteid;
            this.prjid = prjid;
            this.iType = type;

            itemsPerson = new List<ComboBoxItem>();
            itemsShared = new List<ComboBoxItem>();

            if (type == 0)  // 공유노트에서 개인노트로의 이동
            {
                itemsPerson.Add(new ComboBoxItem()
                { name = "공용폴더", value = "0" });

                itemsShared.Add(new ComboBoxItem()
                { name = "과제를 선택하세요", value = "0" });

                for (int i = 0; i < this.listShared.Count; i++)
                {
                    itemsShared.Add(new ComboBoxItem()
                    { name = this.listShared[i].Title, value = this.listShared[i].PrjId });
                }
            }
            else    // 개인노트에서 공유노트로의 이동
            {
                itemsPerson.Add(new ComboBoxItem()
                { name = "개인폴더", value = "0" });

                itemsShared.Add(new ComboBoxItem()
                { name = "과제를 선택하세요", value = "0" });

                for (int i = 0; i < listPerson.Count; i++)
                {
                    itemsShared.Add(new ComboBoxItem()
                    { name = listPerson[i].Title, value = listPerson[i].PrjId });
                }
            }

            // 같은 폴더의 다른 과제로 이동: SelectionChanged 가 1 은 개인 과제, 2 는 공유 과제를 보인다
            itemsPerson.Add(new ComboBoxItem() { name = "개인폴더", value = "1" });
            if (type != 0)
            {
                itemsPerson.Add(new ComboBoxItem() { name = "공용폴더", value = "2" });
            }

            if((type == 0 ? this.listShared : this.listPerson).Count > 0)
            {
                comboBoxShared.IsEnabled = true;
            }
            else
            {
                comboBoxShared.IsEnabled = false;
            }

            comboBoxPerson.ItemsSource = itemsPerson;
            comboBoxShared.ItemsSource = itemsShared;
        }

        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is the placeholder, and the field stays 0 until the second box reports a
            // selection, so a move needs a real project pick first.
            if (selectedSharedIndex == 0)
            {
                MessageBox.Show("과제를 선택해주십시오.", "과제 선택 오류");
                return;
            }

            // The value is the PrjId of the chosen project. The note's own folder (index 1 for a
            // personal note, 2 for a shared one) moves it to another project of that folder;
            // otherwise MoveNote moves it to the other folder, taking the direction from the
            // current folder.
            ComboBoxItem dataShared = (ComboBoxItem)comboBoxShared.Items[selectedSharedIndex];
            MainWindow w = (MainWindow)Owner;
            if (this.iType == 0 && selectedPersonIndex == 1)    // 개인노트를 다른 개인 과제로 이동
            {
                w.MoveToInterPersonFolder(dataShared.value);
            }
            else if (this.iType != 0 && selectedPersonIndex == 2)    // 공유노트를 다른 공유 과제로 이동
            {
                w.MoveToInterSharedFolder(dataShared.value);
            }
            else    // 다른 폴더로 이동
            {
                w.MoveNote(this, dataShared.value, this.noteid);
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Index 0 offers the other folder's projects again, as SetComboBox does; indexes 1 and 2
        /// offer the personal and shared projects, leaving out the project the note is already in.
        /// </summary>
        private void comboBoxPerson_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedPersonIndex = comboBoxPerson.SelectedIndex;

            // 공유 과제 선택한 경우
            if (selectedPersonIndex == 1)   // 개인노트에서 공유노트로
            {
                // A List<T> raises no change notifications, so the source is detached while the
                // list is rebuilt and attached again afterwards to make the box read it anew.
                itemsShared.Clear();
                comboBoxShared.ItemsSource = null;
                itemsShared.Add(new ComboBoxItem() { name = "과제를 선택하세요", value = "0" });

                if (listPerson.Count > 0)
                {
                    for(int i=0;i< listPerson.Count;i++)
                    {
                        if(this.listPerson[i].PrjId != this.prjid)// 이동하지 않고 원래 소속한 과제는 이동 리스트 제외
                        {
                            itemsShared.Add(new ComboBoxItem() { name = listPerson[i].Title, value = listPerson[i].PrjId });
                        }                        
                    }

                    comboBoxShared.IsEnabled = true;
                }
                else    // 공유 과제가 없다.
                {
                    comboBoxShared.IsEnabled = false;
                }

                comboBoxShared.ItemsSource = itemsShared;
                // Going back to the placeholder also resets selectedSharedIndex to 0, so a pick
                // from the old list cannot be used by the move.
                comboBoxShared.SelectedIndex = 0;
            }
            else if (selectedPersonIndex == 2)   // 공유노트에서 개인노트로
            {
                itemsShared.Clear();
                comboBoxShared.ItemsSource = null;
                itemsShared.Add(new ComboBoxItem() { name = "과제를 선택하세요.", value = "0" });

                if (listShared.Count > 0)
                {
                    for (int i = 0; i < listShared.Count; i++)
                    {
                        if (this.listShared[i].PrjId != this.prjid)// 이동하지 않고 원래 소속한 과제는 이동 리스트 제외
                        {
                            itemsShared.Add(new ComboBoxItem() { name = listShared[i].Title, value = listShared[i].PrjId });
                        }
                    }

                    comboBoxShared.IsEnabled = true;
                }
                else    // 공유 과제가 없다.
                {
                    comboBoxShared.IsEnabled = false;
                }

                comboBoxShared.ItemsSource = itemsShared;
                comboBoxShared.SelectedIndex = 0;
            }
            else if (selectedPersonIndex == 0)   // 다른 폴더로 이동
            {
                List<ProjectInfoClass> list = (this.iType == 0) ? listShared : listPerson;
                itemsShared.Clear();
                comboBoxShared.ItemsSource = null;
                itemsShared.Add(new ComboBoxItem() { name = "과제를 선택하세요", value = "0" });
                for (int i = 0; i < list.Count; i++)
                {
                    itemsShared.Add(new ComboBoxItem() { name = list[i].Title, value = list[i].PrjId });
                }
                comboBoxShared.IsEnabled = list.Count > 0;
                comboBoxShared.ItemsSource = itemsShared;
                comboBoxShared.SelectedIndex = 0;
            }
        }

        private void comboBoxShared_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedSharedIndex = comboBoxShared.SelectedIndex;
        }
    }
}
