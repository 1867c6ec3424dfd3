/*
 * Edit form for a project. SetProjectData fills the text boxes and date pickers, keeps the id, and
 * checks the radio button whose name matches the status. rbChecked copies the checked button's
 * Name into rbStatus, so those names double as status codes. On Save the title and date order are
 * checked, a new ProjectInfoClass is built from the form with the kept id, and it is handed to the
 * owning MainWindow's UpdateProject. SetProjectData must run before Save, or the id is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.util;
using iNotePC_v3.data;

namespace iNotePC_v3
{
    /// <summary>
    /// ProjectModifyWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProjectModifyWindow : Window
    {
        /// <summary>
        /// Name of the last checked radio button, such as "R" or "E"; it stays null until rbChecked
        /// runs.
        /// </summary>
        string rbStatus;
        string prjId;
        public ProjectModifyWindow()
        {
            InitializeComponent();
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
        public void SetProjectData(ProjectInfoClass projectinfo,string prjId)
        {
            this.prjId = prjId;
            textBox1.Text = projectinfo.Title;
            textBox2.Text = projectinfo.Description;
            textBox3.Text = projectinfo.PrjCode;
            textBox4.Text = projectinfo.MajorDept;
            textBox5.Text = projectinfo.ManagerName;
            StartDate.Text = projectinfo.prjStrtDate;
            EndDate.Text = projectinfo.prjEndDate;
            // Any status that is not R, C, P, S or E, null included, is shown as R; for example,
            // "X" checks the R button.
            if (projectinfo.Status == "R")
            {
                R.IsChecked = true;
            }else if(projectinfo.Status == "C")
            {
                C.IsChecked = true;
            }else if(projectinfo.Status == "P")
            {
                P.IsChecked = true;
            }else if(projectinfo.Status == "S")
            {
                S.IsChecked = true;
            }else if(projectinfo.Status == "E")
            {
                E.IsChecked = true;
            }else
            {
                R.IsChecked = true;
            }
            textBox6.Text = projectinfo.OrderDept;
            textBox7.Text = projectinfo.BusinessName;
            textBox8.Text = projectinfo.Partner1;
            textBox9.Text = projectinfo.Partner2;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // A title made only of spaces is rejected just like an empty one.
            if (string.IsNullOrWhiteSpace(textBox1.Text))
            {
                MessageBox.Show("과제명을 입력하여 주십시오.", "과제명 오류");
                return;
            }
            // The order of the dates is compared only when both date pickers have a date.
            if (StartDate.SelectedDate.HasValue && EndDate.SelectedDate.HasValue
                && DateTime.Compare(StartDate.SelectedDate.Value, EndDate.SelectedDate.Value) > 0)
            {
                // Equal start and end dates pass, since Compare returns 0 for them and only a
                // result above 0 is refused.
                MessageBox.Show("시작 날짜가 종료 날짜보다 큽니다.", "날짜 오류");
                return;
            }
            // The object is rebuilt from the form, keyed by the id saved in SetProjectData.
            ProjectInfoClass projectinfo = new ProjectInfoClass(prjId);
            projectinfo.Title = textBox1.Text;
            projectinfo.Description = textBox2.Text;
            projectinfo.PrjCode = textBox3.Text;
            projectinfo.MajorDept = textBox4.Text;
            projectinfo.ManagerName = textBox5.Text;
            // The dates are stored as the pickers' displayed text, which is empty when no date is
            // chosen.
            projectinfo.prjStrtDate = StartDate.Text;
            projectinfo.prjEndDate = EndDate.Text;
            // The status comes from rbChecked rather than from the buttons directly.
            projectinfo.Status = rbStatus;
            projectinfo.OrderDept = textBox6.Text;
            projectinfo.BusinessName = textBox7.Text;
            projectinfo.Partner1 = textBox8.Text;
            projectinfo.Partner2 = textBox9.Text;
            MainWindow owner = (MainWindow)Owner;
            owner.UpdateProject(projectinfo);
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void rbChecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            
            // The control name is used as the status code as it is, so renaming a radio button
            // changes the saved status.
            rbStatus = rb.Name;
        }
    }
}
