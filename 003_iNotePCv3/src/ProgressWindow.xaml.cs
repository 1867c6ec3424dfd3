using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// Borderless and without buttons, so whoever shows it has to close it.
        /// </summary>
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
