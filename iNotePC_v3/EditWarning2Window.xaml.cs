/*
 * Confirmation dialog for saving an edited note. The save button calls the owning MainWindow's
 * SaveEditNote and closes; cancel only closes.
 */
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// EditWarning2Window.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class EditWarning2Window : Window
    {
        public EditWarning2Window()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            iNotePC_v3.util.IconHelper.RemoveIcon(this);
        }

        /// <summary>
        /// Owner must be a MainWindow, because the cast throws an InvalidCastException otherwise.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).SaveEditNote();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
