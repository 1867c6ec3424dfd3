/*
 * WPF window that loads its XAML layout and passes itself to IconHelper.RemoveIcon.
 */
using System;
using System.Windows;
using iNotePC_v3.util;

namespace iNotePC_v3
{
    public partial class IntroWindow : Window
    {
        public IntroWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Called here because the native window handle first exists at this point.
            IconHelper.RemoveIcon(this);
        }
    }
}
