using iNotePC_v3.data;
using iNotePC_v3.util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// noteCopyWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NoteCopyWindow : Window
    {
        public List<ComboBoxItem> itemsPerson { get; set; }
        public List<ComboBoxItem> itemsShared { get; set; }
        private List<ProjectInfoClass> listPerson;
        private List<ProjectInfoClass> listShared;
        private string noteid;
        private string prjid;
        private int selectedPersonIndex;
        private int selectedSharedIndex;

        private NoteCopyDirection currentNoteCopyDirection;  // 복사 방향

        public NoteCopyWindow()
        {
            InitializeComponent();
            comboBoxPerson.SelectedIndex = 0;
            comboBoxShared.SelectedIndex = 0;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }


        /// <summary>
        /// Fills both boxes and must run before the window is shown. The second box always starts
        /// with a prompt entry with value "0", followed by one entry per project in the list that
        /// the copy direction picks.
        /// </summary>
        public void SetComboBox(List<ProjectInfoClass> listPerson, List<ProjectInfoClass> listShared, string noteid, string prjid, NoteCopyDirection noteCopyDirection)
        {
            // XAML에 있는 UI 요소를 초기화한다.
            InitializeComponent();
            // 매개변수로 받아온 NoteCopyWindow가 출력할 리스트 변수를 초기화한다.
            this.listPerson = listPerson;
            this.listShared = listShared;
            this.noteid = noteid;
            this.prjid = prjid;
            currentNoteCopyDirection = noteCopyDirection;

            //콤보박스에 출력할 원소가 들어있는 리스트를 초기화한다.
            itemsPerson = new List<ComboBoxItem>();
            itemsShared = new List<ComboBoxItem>();

            // 개인폴더로 복사할 경우
            if (noteCopyDirection == NoteCopyDirection.SharedToPersonal)
            {
                // 개인폴더 콤보박스 리스트 다중에서 개인폴더 선택 시 표시될 객체/문자열 설정
                itemsPerson.Add(new ComboBoxItem() { name = "개인폴더", value = "0" });
                // 초기 문구 설정
                itemsShared.Add(new ComboBoxItem() { name = "과제를 선택하세요", value = "0" });

                // person 리스트(과제) 만큼 과제 콤보박스 리스트에 추가한다.
                for (int i = 0; i < this.listPerson.Count; i++)
                {
                    itemsShared.Add(new ComboBoxItem() { name = this.listPerson[i].Title, value = this.listPerson[i].PrjId });
                }
            }
            else // 공용폴더로 복사할 경우
            {
                // 공용폴더 콤보박스 리스트 다중에서 공용폴더 선택 시 화면에 표시될 객체/문자열 설정
                itemsPerson.Add(new ComboBoxItem() { name = "공용폴더", value = "0" });
                // 초기 문구 설정
                itemsShared.Add(new ComboBoxItem() { name = "과제를 선택하세요", value = "0" });

                // shared 리스트(과제) 만큼 과제 콤보박스 리스트에 추가한다.
                for (int i = 0; i < this.listShared.Count; i++)
                {
                    itemsShared.Add(new ComboBoxItem() { name = this.listShared[i].Title, value = this.listShared[i].PrjId });
                }
            }
            if (this.listShared.Count > 0)
            {
                comboBoxShared.IsEnabled = true; // 활성화
            }
            else
            {
                comboBoxShared.IsEnabled = false; // 비활성화
            }

            comboBoxPerson.ItemsSource = itemsPerson;
            comboBoxShared.ItemsSource = itemsShared;
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is always the prompt entry, so copying stops until a real project is chosen.
            if (selectedSharedIndex == 0)
            {
                System.Windows.MessageBox.Show("과제를 선택해주십시오.", "과제선택 오류");
                return;
            }

            // The owner must be the MainWindow. Any other owner makes this cast throw, and a null
            // owner fails at the call below.
            MainWindow mw = (MainWindow)this.Owner;
            // The entry's value is the PrjId of the target project, taken from the listed project.
            ComboBoxItem cbi = (ComboBoxItem)comboBoxShared.Items[selectedSharedIndex];
            // The direction is passed as a number: 0 for SharedToPerson, 1 for any other
            // direction.
            mw.CopyNote(this, cbi.value, noteid, currentNoteCopyDirection == NoteCopyDirection.SharedToPersonal ? 0 : 1);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <param name="sender"></param> 이동창에서 개인폴더를 선택했을 때
        /// <param name="e"></param>
        private void comboBoxPerson_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedPersonIndex = comboBoxPerson.SelectedIndex; // 현재 선택한 인덱스
            // 공용폴더 다중에 개인폴더 선택
            if (selectedPersonIndex == 1) // 1 과제 폴더
            {
                // 공용폴더 다중 리스트 초기화
                itemsShared.Clear();
                // 화면에 나타나는 공용폴더 리스트 초기화
                comboBoxShared.ItemsSource = null;
                // 콤보박스 초기 문구 설정
                itemsShared.Add(new ComboBoxItem() { name = "과제를 선택하세요", value = "0" });

                // 화면에 표시할 개인폴더 리스트가 있으면
                if (listPerson.Count > 0)
                {
                    // A project whose PrjId equals prjid is left out, so the note's current
                    // project is never offered as a target.
                    for (int i = 0; i < listPerson.Count; i++)
                    {
                        // 이전과 같은 프로젝트 값 뺀 나머지만 개인폴더에 표시
                        if (listPerson[i].PrjId != prjid)
                        {
                            // 개인폴더에 표시할 개인 폴더의 텍스트, 개인폴더 선택 시 표시되는 프로젝트 값
                            itemsShared.Add(new ComboBoxItem() { name = listPerson[i].Title, value = listPerson[i].PrjId });
                        }
                    }
                    comboBoxShared.IsEnabled = true;
                }
                else
                {
                    comboBoxShared.IsEnabled = false;
                }

                comboBoxShared.ItemsSource = itemsShared;
                // Going back to the prompt entry sets selectedSharedIndex to 0 through the
                // selection handler, so an earlier choice cannot be copied to.
                comboBoxShared.SelectedIndex = 0;
            }
            // 개인폴더 다중에 공용폴더 선택
            else if (selectedPersonIndex == 2)
            {
                itemsShared.Clear();
                // A plain List sends no change notice, so the source is detached here and set
                // again after the rebuild to make the box show the new entries.
                comboBoxShared.ItemsSource = null;
                itemsShared.Add(new ComboBoxItem() { name = "과제를 선택하세요.", value = "0" });

                if (listShared.Count > 0)
                {
                    for (int i = 0; i < listShared.Count; i++)
                    {
                        // 이전과 같은 프로젝트 값 뺀 나머지만 공용폴더에 표시
                        if (listShared[i].PrjId != prjid)
                        {
                            // 공용폴더에 표시할 텍스트, 선택 시 표시되는 프로젝트 값
                            itemsShared.Add(new ComboBoxItem() { name = listShared[i].Title, value = listShared[i].PrjId });
                        }
                    }
                    comboBoxShared.IsEnabled = true;
                }
                else
                {
                    comboBoxShared.IsEnabled = false;
                }
                comboBoxShared.ItemsSource = itemsShared;
                comboBoxShared.SelectedIndex = 0;
            }
        }

        /// <param name="sender"></param> 이동창에서 특정 폴더를 선택했을 때
        /// <param name="e"></param>
        private void comboBoxShared_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the index for the copy button. A value of 0 means only the prompt is
            // selected.
            selectedSharedIndex = comboBoxShared.SelectedIndex;
        }
    }
}
