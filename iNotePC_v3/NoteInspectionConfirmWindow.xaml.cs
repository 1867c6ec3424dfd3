/*
 * Modal yes/no dialog used either to request an inspection or to cancel a pending request. Each
 * static helper builds the window and adjusts its XAML elements for its mode. It then returns the
 * DialogResult that one of the buttons sets.
 */
using iNotePC_v3.data;
using iNotePC_v3.util;
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// NoteInspectionConfirmWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NoteInspectionConfirmWindow : Window
    {
        private readonly MainWindow mainWindow;
        private readonly RequestMode requestMode;

        public NoteInspectionConfirmWindow(MainWindow mainWindow, RequestMode requestMode)
        {
            this.mainWindow = mainWindow;
            this.requestMode = requestMode;

            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult ends the modal ShowDialog call, and the helper returns false.
            this.DialogResult = false;
            Close();
        }

        public static bool ShowInspectionDialog(MainWindow owner, string inspectorName)
        {
            // Nested initializers such as InspectorName = { Text = ... } set properties on
            // elements that InitializeComponent already created in the constructor. The
            // inspector's name follows the fixed label prefix.
            return new NoteInspectionConfirmWindow(owner, RequestMode.Request)
            {
                Owner = owner,
                InspectorName = {  Text = "점검자 : " + inspectorName},
                Title = "점검 요청"
            }.ShowDialog().Value;
        }

        public static bool ShowCancelInspectionDialog(MainWindow owner)
        {
            // Cancel mode hides the image and notice, reuses the name text for the question and
            // relabels the confirm button, so one layout serves both dialogs.
            return new NoteInspectionConfirmWindow(owner, RequestMode.Cancel)
            {
                Owner = owner,
                image = { Visibility = Visibility.Collapsed },
                NoticeText = { Visibility = Visibility.Collapsed },
                Title = "점검 요청 취소",
                InspectorName = { Text = "점검 요청을 취소하시겠습니까?" },
                btnRequestInspect = { Content = "요청취소" }
            }.ShowDialog().Value;
        }

        private void btnRequestInspectClick(object sender, RoutedEventArgs e)
        {
            // This true value is what makes either static helper return true.
            this.DialogResult = true;
            Close();
        }
    }
}
