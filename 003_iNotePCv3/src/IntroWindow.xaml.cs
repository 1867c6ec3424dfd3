/*
 * Shows the window defined in its XAML and, once the native window source exists, passes itself to
 * IconHelper.RemoveIcon.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using WinForm = System.Windows.Forms;
using iNotePC_v3.Properties;

namespace iNotePC_v3
{
    /// <summary>
    /// IntroWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class IntroWindow : Window
    {
        public IntroWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            IconHelper.RemoveIcon(this);
        }
    }
}
