/*
 * Dialog that validates a new project form and passes the result to the owning MainWindow's
 * CreateProject, then closes. Validation stops at the first problem with a message box: an empty
 * title, a missing start or end date, or a start later than the end. Optional text fields become
 * empty strings when they are blank or whitespace-only, so none of them is left null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for NewProjectWindow.xaml
    /// </summary>
    public partial class NewProjectWindow : Window
    {
        /// <summary>
        /// Name of the checked status radio button. If none was checked, btnCreate_Click stores
        /// "R".
        /// </summary>
        private string rbStatus;

        public NewProjectWindow()
        {
            InitializeComponent();

            textBox1.Focus();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textBox1.Text))
            {
                MessageBox.Show("과제명을 입력하여 주십시오.", "과제명 오류");
                return;
            }

            if (!this.StartDate.SelectedDate.HasValue || !this.EndDate.SelectedDate.HasValue)
            {
                MessageBox.Show("시작 날짜와 종료 날짜를 선택하여 주십시오.", "날짜 오류");
                return;
            }

            // Compare > 0 rejects only a start after the end, so a project whose start and end
            // dates are equal passes.
            if (DateTime.Compare(this.StartDate.SelectedDate.Value, this.EndDate.SelectedDate.Value) > 0)
            {
                MessageBox.Show("시작 날짜가 종료 날짜보다 큽니다.", "날짜 오류");
                return;
            }

            // Each project gets a fresh GUID string as its id.
            StructProjectInfo _project = new StructProjectInfo(Guid.NewGuid().ToString());
            _project.Title = textBox1.Text;
            // Non-blank text is stored as typed, without trimming.
            if (!string.IsNullOrWhiteSpace(textBox2.Text))
            {
                _project.Description = textBox2.Text;
            }
            else
            {
                _project.Description = "";
            }
            if (!string.IsNullOrWhiteSpace(textBox3.Text))
            {
                _project.PrjCode = textBox3.Text;
            }
            else
            {
                _project.PrjCode = "";
            }
            if (!string.IsNullOrWhiteSpace(textBox4.Text))
            {
                _project.MajorDept = textBox4.Text;
            }
            else
            {
                _project.MajorDept = "";
            }
            if (!string.IsNullOrWhiteSpace(textBox5.Text))
            {
                _project.ManagerName = textBox5.Text;
            }
            else
            {
                _project.ManagerName = "";
            }
            // Dates are stored as the pickers' display text, not the DateTime values checked
            // above, so their format follows the DatePicker's display settings.
            _project.prjStrtDate = StartDate.Text;
            _project.prjEndDate = EndDate.Text;
            if (!string.IsNullOrWhiteSpace(rbStatus))
            {
                _project.Status = rbStatus;
            }
            else
            {
                _project.Status = "R";
            }

            if (!string.IsNullOrWhiteSpace(textBox6.Text))
            {
                _project.OrderDept = textBox6.Text;
            }
            else
            {
                _project.OrderDept = "";
            }
            if (!string.IsNullOrWhiteSpace(textBox7.Text))
            {
                _project.BusinessName = textBox7.Text;
            }
            else
            {
                _project.BusinessName = "";
            }
            if (!string.IsNullOrWhiteSpace(textBox8.Text))
            {
                _project.Partner1 = textBox8.Text;
            }
            else
            {
                _project.Partner1 = "";
            }
            if (!string.IsNullOrWhiteSpace(textBox9.Text))
            {
                _project.Partner2 = textBox9.Text;
            }
            else
            {
                _project.Partner2 = "";
            }

            // Owner must be set to a MainWindow before this dialog is shown, or this cast or the
            // call after it fails.
            MainWindow pWindow = (MainWindow)Owner;
            pWindow.CreateProject(_project);
            Close();
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void rbChecked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            rbStatus = rb.Name;
        }

    }
}
