/*
 * Shows a dialog reporting how many days remain on the product license; the caller supplies the
 * day count through SetData, and the single button closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.Windows.Interop;
using log4net;

namespace iNotePC_v3 {
    /// <summary>
    /// ExpiredDateWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ExpiredDateWindow : Window {
        public ExpiredDateWindow() =>
            InitializeComponent();

        protected override void OnSourceInitialized(EventArgs e) =>
            IconHelper.RemoveIcon(this);

        public void SetData(int expiredDate)
        {
            // For example, SetData(7) produces the message with 7 as the remaining day count.
            this.licenseTxt.Text = "제품의 라이선스 기간이 "+ expiredDate + "일 남았습니다.";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
