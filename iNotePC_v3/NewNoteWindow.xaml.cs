/*
 * A dialog that collects a note title and description and passes them to the owning MainWindow,
 * either to open a note (save type 1) or to save a note under another project (save type 2). The
 * caller sets it up after construction. SetNoteData, SetOpenNoteData or SetSaveAsNoteData fill the
 * project, user and note-type fields. SetSaveType then picks the mode and, for mode 2, fills the
 * project combo box. On Create the title is validated, the mode chooses which MainWindow method
 * runs, and the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.data;
using iNotePC_v3.util;

namespace iNotePC_v3;

public partial class NewNoteWindow
{
    /// <summary>
    /// Note-type code, taken either from a setup method or from the name of the radio button last
    /// checked; it is passed to the owner on the open path.
    /// </summary>
    private string rbStatus;
    private string strPrjid;
    private string fileName;
    /// <summary>
    /// A value of 1 opens a note and 2 saves the note as another project's note. The constructor
    /// sets 0, and with 0 Create only closes the window.
    /// </summary>
    private int iSaveType;
    private List<ProjectInfoClass> listPerson;


    public List<ComboBoxItem> itemsPerson { get; set; }
    /// <summary>
    /// Mirrors the combo box selection. Index 0 is the prompt entry, not a project.
    /// </summary>
    private int selectedPersonIndex;

    public NewNoteWindow()
    {
        InitializeComponent();
        iSaveType = 0;
        comboBoxPerson.SelectedIndex = 0;
        this.textBox1.Focus();
    }

    #region remove system menu and icon ---------------------------------------------------------------

    protected override void OnSourceInitialized(EventArgs e)
    {
        IconHelper.RemoveIcon(this);

    }

    #endregion

    public void SetNoteData(string prjId, string prjTitle, string userName)
    {
        strPrjid = prjId;
        this.textBox3.Text = prjTitle;
        this.textBox4.Text = userName;
    }

    /// <summary>
    /// Keeps the file name for the open path and checks the radio button that matches the type.
    /// Types other than e, w or f, including null, fall back to p.
    /// </summary>
    public void SetOpenNoteData(string notetype, string prjId, string prjTitle, string userName, string filename)
    {
        strPrjid = prjId;
        fileName = filename;
        this.textBox3.Text = prjTitle;
        this.textBox4.Text = userName;
        rbStatus = notetype;
        switch (notetype)
        {
            case "e":
                e.IsChecked = true;
                break;
            case "w":
                w.IsChecked = true;
                break;
            case "f":
                f.IsChecked = true;
                break;
            default:
                p.IsChecked = true;
                break;
        }

        // The buttons are disabled after one is checked, so the chosen type stays visible but
        // can't be changed here.
        p.IsEnabled = false;
        e.IsEnabled = false;
        w.IsEnabled = false;
        f.IsEnabled = false;
    }

    /// <summary>
    /// Works like the open setup but prefills the title and description from the existing note and
    /// stores no file name.
    /// </summary>
    public void SetSaveAsNoteData(NoteInfoClass noteinfo, string prjId, string prjTitle, string userName)
    {
        strPrjid = prjId;
        this.textBox1.Text = noteinfo.NoteTitle;
        this.textBox2.Text = noteinfo.Description;
        this.textBox3.Text = prjTitle;
        this.textBox4.Text = userName;
        rbStatus = noteinfo.NoteType;
        switch (noteinfo.NoteType)
        {
            case "e":
                e.IsChecked = true;
                break;
            case "w":
                w.IsChecked = true;
                break;
            case "f":
                f.IsChecked = true;
                break;

            default:
                p.IsChecked = true;
                break;
        }

        p.IsEnabled = false;
        e.IsEnabled = false;
        w.IsEnabled = false;
        f.IsEnabled = false;
    }

    /// <summary>
    /// In mode 2 the list holds a prompt at index 0 followed by one entry per project, in list
    /// order, and the combo box replaces the project text box. In any other mode the text box is
    /// shown and the combo box is hidden.
    /// </summary>
    public void SetSaveType(int itype, List<ProjectInfoClass> list)
    {
        iSaveType = itype;
        if (iSaveType == 2)
        {
            this.Title = "다른 노트로 저장";
            listPerson = list;
            itemsPerson = new List<ComboBoxItem>();
            itemsPerson.Add(new ComboBoxItem { name = "과제를 선택하세요", value = "0" });
            for (var i = 0; i < listPerson.Count; i++)
            {
                itemsPerson.Add(new ComboBoxItem { name = listPerson[i].Title, value = listPerson[i].PrjId });
            }

            // The count includes the prompt entry, so this branch is taken even when the project
            // list is empty.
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
            this.Title = "불러오기";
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

        // Titles that the checker flags are rejected, and the window stays open.
        if (ReservedFilenameChecker.HasInvalidChars(textBox1.Text))
        {
            MessageBox.Show(
                "노트 제목에 사용할 수 없는 특수 문자(<, >, :, ?, *, \\, /, \", 예약어)가 포함되어 있습니다. 변경 후 생성해주십시오",
                "노트제목 오류");
            return;
        }

        string title = this.textBox1.Text;
        MainWindow win = (MainWindow)this.Owner;

        switch (iSaveType)
        {
            case 1:
                win.InitializeOpenNote(this, title, textBox2.Text, strPrjid, rbStatus, fileName);
                break;
            case 2:
                // Index 0 means only the prompt is selected, so the save is refused and the window
                // stays open.
                if (selectedPersonIndex == 0)
                {
                    MessageBox.Show("과제를 선택해주십시오.", "과제 선택 오류");
                    return;
                }

                // The chosen project's id overwrites strPrjid, so the save goes to the selected
                // project rather than the one given at setup.
                ComboBoxItem comboBoxItem = (ComboBoxItem)this.comboBoxPerson.Items[selectedPersonIndex];
                strPrjid = comboBoxItem.value;
                win.SaveAsNote(this, title, textBox2.Text, strPrjid);
                break;
            default:
                break;
        }

        // Reached for every save type once validation passes, including 0, where nothing is handed
        // to the owner.
        this.Close();
    }
    

    private void comboBoxPerson_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        selectedPersonIndex = this.comboBoxPerson.SelectedIndex;
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// Shared handler for the note-type radio buttons. The button's Name becomes the stored type
    /// code, so the names p, e, w and f are the values used.
    /// </summary>
    private void rbChecked(object sender, RoutedEventArgs e)
    {
        RadioButton rb = (RadioButton)sender;
        rbStatus = rb.Name;
    }

    private void textBox1_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
    }
}
