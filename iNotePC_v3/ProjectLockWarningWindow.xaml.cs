/*
 * Warning dialog that shows one of two locked messages, chosen through SetData, and closes when
 * Cancel is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    /// <summary>
    /// ProjectLockWarningWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ProjectLockWarningWindow : Window
    {
        public ProjectLockWarningWindow()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// A type of 1 selects the project message; any other value, including the default 0,
        /// selects the research-note message.
        /// </summary>
        public void SetData(int type = 0) {
            if (type == 1)
            {
               
                lockText.Text = "선택하신 연구과제는 잠금처리 되어있습니다.";
            }
            else
            {
                lockText.Text = "선택하신 연구노트는 잠금처리 되어있습니다.";
            }
         
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
