/*
 * Collects a user name, affiliation, license type and a four-part license key, asks the owning
 * MainWindow to certify them, and reports the outcome. The key boxes move focus forward as each
 * one fills to four characters. The apply handler checks every field, joins the key parts with
 * dashes and turns the returned code into a message. The apply, cancel and closed handlers share
 * the bCertificate flag: if the window closes while it is false, the owner is told to shut the
 * application down. Owner must be a MainWindow, because every handler that uses it casts it
 * directly.
 */
using System;
using System.Windows;
using System.Windows.Input;

using System.Reflection;
using log4net;

namespace iNotePC_v3 {

  public partial class LicenseCertificationWindow : Window {

    /// <summary>
    /// Logger for this class; it records each certification attempt and any failure while closing
    /// the dialog.
    /// </summary>
    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Name of the checked radio button, passed to the owner as the license type; it stays null
    /// until rbChecked first runs.
    /// </summary>
    private string type;
    /// <summary>
    /// True once the window may close without ending the application, that is after a successful
    /// certification or a cancel.
    /// </summary>
    private bool bCertificate = false;

    /// <summary>
    /// Runs once the native window exists, so the icon can be removed from it here.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e) {
      iNotePC_v3.util.IconHelper.RemoveIcon(this);
    }

    public LicenseCertificationWindow() {
      InitializeComponent();
    }

    /// <summary>
    /// Once the trimmed text reaches exactly four characters, focus moves to the next box and any
    /// text already there is selected, so typing replaces it. The second and third boxes repeat
    /// this down to textBox4.
    /// </summary>
    private void textBox1_KeyUp(object sender, KeyEventArgs e) {
      if (textBox1.Text.Trim().Length == 4) {
        Keyboard.Focus(textBox2);
        if (!string.IsNullOrWhiteSpace(textBox2.Text)) {
            textBox2.SelectAll();
        }
      }
    }

    private void textBox2_KeyUp(object sender, KeyEventArgs e) {
      if (textBox2.Text.Trim().Length == 4) {
        Keyboard.Focus(textBox3);
        if (!string.IsNullOrWhiteSpace(textBox3.Text)) {
            textBox3.SelectAll();
        }
      }
    }

    private void textBox3_KeyUp(object sender, KeyEventArgs e) {
      if (textBox3.Text.Trim().Length == 4) {
        Keyboard.Focus(textBox4);
        if (!string.IsNullOrWhiteSpace(textBox4.Text)) {
            textBox4.SelectAll();
        }
      }
    }


    /// <summary>
    /// Checking stops at the first failing field and shows that field's message. Key parts are
    /// counted after spaces are removed, so " ABC" becomes "ABC", has length 3 and is rejected.
    /// </summary>
    private void btnApply_Click(object sender, RoutedEventArgs e) {

      if ( string.IsNullOrWhiteSpace(textBox7.Text) ) {
        MessageBox.Show("사용자명을 입력하세요.", "사용자명 오류");
        return;
      }
      if ( string.IsNullOrWhiteSpace(textBox8.Text) ) {
        MessageBox.Show("소속을 입력하세요.", "소속 오류");
        return;
      }
      if ( string.IsNullOrWhiteSpace(textBox1.Text) ||  textBox1.Text.Replace(" ", "").Length < 4 ) {
        MessageBox.Show("첫번째 라이선스 키를 정확히 입력하세요.", "라이선스 오류");
        return;
      }
      if ( string.IsNullOrWhiteSpace(textBox2.Text) ||  textBox2.Text.Replace(" ", "").Length < 4 ) {
        MessageBox.Show("두번째 라이선스 키를 정확히 입력하세요.", "라이선스 오류");
        return;
      }
      if ( string.IsNullOrWhiteSpace(textBox3.Text) ||  textBox3.Text.Replace(" ", "").Length < 4 ) {
        MessageBox.Show("세번째 라이선스 키를 정확히 입력하세요.", "라이선스 오류");
        return;
      }
      if ( string.IsNullOrWhiteSpace(textBox4.Text) ||  textBox4.Text.Replace(" ", "").Length < 4 ) {
        MessageBox.Show("네번째 라이선스 키를 정확히 입력하세요.", "라이선스 오류");
        return;
      }

      // Raised before the owner call, so a Closed event fired while the call runs skips the
      // shutdown prompt; the real outcome overwrites it afterwards.
      bCertificate = true;

      MainWindow owner = (MainWindow)this.Owner;

      string result;
      // Joins the raw box texts, so ABCD, EFGH, IJKL and MNOP give ABCD-EFGH-IJKL-MNOP; spaces
      // inside a box are kept.
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      sb.Append(textBox1.Text);
      sb.Append("-");
      sb.Append(textBox2.Text);
      sb.Append("-");
      sb.Append(textBox3.Text);
      sb.Append("-");
      sb.Append(textBox4.Text);
      result = owner.CertificateLicense(this, textBox7.Text, textBox8.Text, type, sb.ToString());
      bCertificate = (result == "success");

      //result 
      // success : 라이선스 등록성공
      // 000 : 에러 기타 
      // 001 : 허용되지 않은 접속
      // 002 : 라이선스 키 맞지않음
      // 003 : 사용중이지 않은 라이선스
      // 004 : 마감일 지난 라이센스
      // 005 : 유효기간 시작일이 도래하지 않음
      // 006 : 사용자 또는 회사정보 다름
      // 007 : 소스 설치되지 않음
      // 008 : 라이선스 사용자가 일치하지 않음
      // 009 : Mac Address 일치하지 않음

      logger.Info("type = " + type + ", user = " +  textBox7.Text + ", company = " + textBox8.Text + " ==> " + result);

      // bCertificate is already true here, so closing does not trigger the shutdown path in
      // Window_Closed.
      if (result == "success") {
          try {
              Close();
          } catch (Exception ce) {
              logger.Error("error while closing this dialog", ce);
          }

          return;
      }
      else if (string.IsNullOrWhiteSpace(result)) {
        // A blank or empty result gets the generic unknown-error message.
        MessageBox.Show("[000] 알수 없는 오류가 발생하였습니다.\n관리자를 통한 확인이 필요합니다.", "서버 오류");
        return;
      }
      else {
          string msg;
          // Codes missing from the table, such as 010, fall back to a message that includes the
          // raw code.
          if (!_resultMessages.TryGetValue(result, out msg))
          {
              msg = "[999] 일반 에러.\n관리자에게 문의하세요. 에러 = " + result;
          }

          MessageBox.Show(msg, "라이선스 오류" );
      }

    }

    private void btnCancel_Click(object sender, RoutedEventArgs e) {
      MainWindow owner = (MainWindow)this.Owner;
      // Set first so the Closed handler does not repeat the exit notice and the ApplicationClose
      // call.
      bCertificate = true;
      if (MessageBox.Show("프로그램을 종료합니다.", "프로그램 종료", MessageBoxButton.OK) == MessageBoxResult.OK) {
        owner.ApplicationClose(this);
      }
      this.Close();
    }

    private void Window_Closed(object sender, System.EventArgs e) {
      // Reached when the window closes without a success or a cancel, for example after a failed
      // attempt.
      if (bCertificate == false) {
        MainWindow owner = (MainWindow)this.Owner;
        if (MessageBox.Show("프로그램을 종료합니다.", "프로그램 종료", MessageBoxButton.OK) == MessageBoxResult.OK) {
          owner.ApplicationClose(this);
        }
        this.Close();
      }
    }

    private void rbChecked(object sender, RoutedEventArgs e) {
      // The control's Name becomes the type sent to CertificateLicense.
      System.Windows.Controls.RadioButton rb = (System.Windows.Controls.RadioButton)sender;
      type = rb.Name;
    }

    /// <summary>
    /// Maps codes 000 to 009 returned by CertificateLicense to the text shown to the user.
    /// </summary>
    static private readonly System.Collections.Generic.Dictionary<string, string> _resultMessages = new System.Collections.Generic.Dictionary<string, string>() {
        { "000", "[000] 알수 없는 오류가 발생하였습니다.\n관리자를 통한 확인이 필요합니다." },
        { "001", "[001] 허용되지 않은 접속입니다.\n관리자에게 문의하세요." },
        { "002", "[002] 라이선스키가 맞지 않습니다.\n확인 후 다시 입력하세요" },
        { "003", "[003] 라이선스키가 사용중이 아닙니다.\n유효한 라이선스 키를 입력하세요" },
        { "004", "[004] 라이선스 기간이 만료되었습니다.\n유효한 라이선스 키를 입력하세요" },
        { "005", "[005] 라이선스 유효기간 시작일이 도래하지 않음.\n유효기간 시작 후 사용하여 주세요." },
        { "006", "[006] 사용자정보가 맞지 않거나, 이미 사용중인 라이선스키입니다.\n확인 후 다시 입력하세요" },
        { "007", "[007] 제품이 설치되지 않았습니다.\n관리자에게 문의하세요." },
        { "008", "[008] 라이선스 사용자가 일치하지 않습니다.\n라이선스 사용자를 확인하여 주세요." },
        { "009", "[009] MAC Address가 일치하지 않습니다.\n관리자에게 문의하세요." }
    };

  }
}
