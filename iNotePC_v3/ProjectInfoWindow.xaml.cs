using System;
using System.Windows;
using iNotePC_v3.data;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// ProjectInfoWindow.xaml에 대한 상호 작용 논리 (과제 정보 보기, 읽기 전용)
    /// </summary>
    public partial class ProjectInfoWindow : Window
    {
        public ProjectInfoWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// projectinfo must not be null. Every field is copied as it is, with no check for empty
        /// values.
        /// </summary>
        public void SetProjectData(ProjectInfoClass projectinfo)
        {
            textBox1.Text = projectinfo.Title;
            textBox2.Text = projectinfo.Description;
            textBox3.Text = projectinfo.PrjCode;
            textBox4.Text = projectinfo.MajorDept;
            textBox5.Text = projectinfo.ManagerName;
            // Shows the range as start ~ end. The separator appears even when either date is
            // empty.
            textBoxDate.Text = projectinfo.prjStrtDate + " ~ " + projectinfo.prjEndDate;
            textBox6.Text = projectinfo.OrderDept;
            textBox7.Text = projectinfo.BusinessName;
            textBox8.Text = projectinfo.Partner1;
            textBox9.Text = projectinfo.Partner2;
            textBoxStatus.Text = projectinfo.StatusDesc;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
