/*
 * A dialog that builds a new project record from its text boxes, date pickers and status radio
 * buttons, passes it to the owning MainWindow's CreateProject, then closes. Create first checks
 * the name and both dates. Any failure shows a message and leaves the window open. Each optional
 * text field is stored as an empty string when it is blank or whitespace, and the record gets a
 * fresh GUID as its id.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.data;
using iNotePC_v3.util;

namespace iNotePC_v3;

public partial class NewProjectWindow
{
    /// <summary>
    /// Holds the name of the status radio button last checked. It stays null until one is checked,
    /// and in that case Create stores "R".
    /// </summary>
    private string rbStatus;

    public NewProjectWindow()
    {
        InitializeComponent();
        this.textBox1.Focus();
    }

    #region remove system menu and icon ---------------------------------------------------------------

    protected override void OnSourceInitialized(EventArgs e)
    {
        IconHelper.RemoveIcon(this);
    }

    #endregion

    private void btnCreate_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(textBox1.Text))
        {
            MessageBox.Show("과제명을 입력하여 주십시오.", "과제명 오류");
            return;
        }

        // Both DatePickers need a date. Equal dates pass, since only a start later than the end is
        // rejected.
        if (StartDate.SelectedDate == null || EndDate.SelectedDate == null)
        {
            MessageBox.Show("시작 날짜와 종료 날짜를 입력하여 주십시오.", "날짜 오류");
            return;
        }
        // A result above zero means the start is later than the end. For example, a start on the
        // 10th and an end on the 9th is rejected.
        if (DateTime.Compare((DateTime)StartDate.SelectedDate, (DateTime)EndDate.SelectedDate) > 0)
        {
            MessageBox.Show("시작 날짜가 종료 날짜보다 큽니다.", "날짜 오류");
            return;
        }

        ProjectInfoClass proInfo = new ProjectInfoClass(Guid.NewGuid().ToString());
        proInfo.Title = textBox1.Text;
        if (!string.IsNullOrWhiteSpace(textBox2.Text))
            proInfo.Description = textBox2.Text;
        else
            proInfo.Description = "";
        if (!string.IsNullOrWhiteSpace(textBox3.Text))
            proInfo.PrjCode = textBox3.Text;
        else
            proInfo.PrjCode = "";
        if (!string.IsNullOrWhiteSpace(textBox4.Text))
            proInfo.MajorDept = textBox4.Text;
        else
            proInfo.MajorDept = "";
        if (!string.IsNullOrWhiteSpace(textBox5.Text))
            proInfo.ManagerName = textBox5.Text;
        else
            proInfo.ManagerName = "";
        // The dates are stored as the pickers' display text, not as DateTime values.
        proInfo.prjStrtDate = StartDate.Text;
        proInfo.prjEndDate = EndDate.Text;
        if (!string.IsNullOrWhiteSpace(rbStatus))
            proInfo.Status = rbStatus;
        else
            proInfo.Status = "R";
        if (!string.IsNullOrWhiteSpace(textBox6.Text))
            proInfo.OrderDept = textBox6.Text;
        else
            proInfo.OrderDept = "";
        if (!string.IsNullOrWhiteSpace(textBox7.Text))
            proInfo.BusinessName = textBox7.Text;
        else
            proInfo.BusinessName = "";
        if (!string.IsNullOrWhiteSpace(textBox8.Text))
            proInfo.Partner1 = textBox8.Text;
        else
            proInfo.Partner1 = "";
        if (!string.IsNullOrWhiteSpace(textBox9.Text))
            proInfo.Partner2 = textBox9.Text;
        else
            proInfo.Partner2 = "";

        ((MainWindow)this.Owner).CreateProject(proInfo);

        this.Close();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// The radio button's Name becomes the project status code.
    /// </summary>
    private void rbChecked(object sender, RoutedEventArgs e)
    {
        RadioButton rb = (RadioButton)sender;
        rbStatus = rb.Name;
    }
}
