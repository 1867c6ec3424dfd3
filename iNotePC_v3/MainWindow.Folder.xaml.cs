/*
 * Handles the main window's menu and folder views. It recolours the menu buttons to match their
 * enabled state, classifies the license held in the registry, loads the user and inspector
 * records, builds the window title and turns server result codes into message boxes. A folder
 * click enters through buttonFolder_Click, which routes either to PersonFolderClicked, which works
 * from the locally loaded project list, or to SharedFolderClicked, which may log in on a worker
 * thread before fetching the shared project list from the server. Both folder paths rebuild the
 * project grid, make one project current, load its notes and reselect CurrentNoteInfo when it is
 * still listed. CurFolderStatus, isLogin, CurrentUserInfo and the strErrorCode/strStatusCode pair
 * are class state shared with the rest of the window, and GetInspectorConfig reads the
 * CurrentUserInfo.Name that GetUserConfig fills.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using log4net;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>  

    public partial class MainWindow : Window
    {
        #region    private functions        
        /// <summary>
        /// Reads IsEnabled on each menu button and gives its label and icon the matching enabled or
        /// disabled brush and image, so the visuals only follow IsEnabled when this runs. The
        /// buttons are handled independently, and a new menu button needs its own block here with
        /// an image pair from imageHolder.
        /// </summary>
        private void SetMenuButtonColor()
        {
            if (btnNewNote.IsEnabled)
            {
                btnNewNoteText.Foreground = data.CommonBrush.colorEnable;
                btnNewNoteImg.Source = imageHolder.imgNewNoteEnable;
            }
            else
            {
                btnNewNoteText.Foreground = data.CommonBrush.colorDiable;
                btnNewNoteImg.Source = imageHolder.imgNewNoteDisable;
            }

            if (btnSave.IsEnabled)
            {
                btnSaveText.Foreground = data.CommonBrush.colorEnable;
                btnSaveImg.Source = imageHolder.imgSaveEnable;
            }
            else
            {
                btnSaveText.Foreground = data.CommonBrush.colorDiable;
                btnSaveImg.Source = imageHolder.imgSaveDisable;
            }

            if (btnOpenNote.IsEnabled)
            {
                btnOpenNoteText.Foreground = data.CommonBrush.colorEnable;
                btnOpenNoteImg.Source = imageHolder.imgOpenEnable;
            }
            else
            {
                btnOpenNoteText.Foreground = data.CommonBrush.colorDiable;
                btnOpenNoteImg.Source = imageHolder.imgOpenDisable;
            }

            if (btnSaveAs.IsEnabled)
            {
                btnSaveAsText.Foreground = data.CommonBrush.colorEnable;
                btnSaveAsImg.Source = imageHolder.imgSaveAsEnable;
            }
            else
            {
                btnSaveAsText.Foreground = data.CommonBrush.colorDiable;
                btnSaveAsImg.Source = imageHolder.imgSaveAsDisable;
            }

            if (btnPrint.IsEnabled)
            {
                btnPrintText.Foreground = data.CommonBrush.colorEnable;
                btnPrintImg.Source = imageHolder.imgPrintEnalbe;
            }
            else
            {
                btnPrintText.Foreground = data.CommonBrush.colorDiable;
                btnPrintImg.Source = imageHolder.imgPrintDisable;
            }

            if (btnNewContent.IsEnabled)
            {
                btnNewContentText.Foreground = data.CommonBrush.colorEnable;
                btnNewContentImg.Source = imageHolder.imgNewProjectEnable;
            }
            else
            {
                btnNewContentText.Foreground = data.CommonBrush.colorDiable;
                btnNewContentImg.Source = imageHolder.imgNewProjectDisable;
            }

            if (btnContentImport.IsEnabled)
            {
                btnContentImportText.Foreground = data.CommonBrush.colorEnable;
                btnContentImportImg.Source = imageHolder.projectOpenEnable;
            }
            else
            {
                btnContentImportText.Foreground = data.CommonBrush.colorDiable;
                btnContentImportImg.Source = imageHolder.projectOpenDisable;
            }

            if (btnContentExport.IsEnabled)
            {
                btnContentExportText.Foreground = data.CommonBrush.colorEnable;
                btnContentExportImg.Source = imageHolder.imgExportEnable;
            }
            else
            {
                btnContentExportText.Foreground = data.CommonBrush.colorDiable;
                btnContentExportImg.Source = imageHolder.imgExportDisable;
            }

            if (btnSign.IsEnabled)
            {
                btnSignText.Foreground = data.CommonBrush.colorEnable;
                btnSignImg.Source = imageHolder.imgSignEnabled;
            }
            else
            {
                btnSignText.Foreground = data.CommonBrush.colorDiable;
                btnSignImg.Source = imageHolder.imgSignDisabled;
            }

            if (btnInspect.IsEnabled)
            {
                btnInspectText.Foreground = data.CommonBrush.colorEnable;
                btnInspectImg.Source = imageHolder.imgInspectEnabled;
            }
            else
            {
                btnInspectText.Foreground = data.CommonBrush.colorDiable;
                btnInspectImg.Source = imageHolder.imgInspectDisabled;
            }

            if (btnCertificate.IsEnabled)
            {
                btnCertificateText.Foreground = data.CommonBrush.colorEnable;
                btnCertificateImg.Source = imageHolder.imgTimestampEnabled;
            }
            else
            {
                btnCertificateText.Foreground = data.CommonBrush.colorDiable;
                btnCertificateImg.Source = imageHolder.imgTimestampDisabled;
            }

            if (btnProductInfo.IsEnabled)
            {
                btnProductInfoText.Foreground = data.CommonBrush.colorEnable;
                btnProductInfoImg.Source = imageHolder.imgProductInfoEnable;
            }
            else
            {
                btnProductInfoText.Foreground = data.CommonBrush.colorDiable;
                btnProductInfoImg.Source = imageHolder.imgProductInfoDisable;
            }

            // Only the text colour separates the two states of the update button, because both
            // branches assign imgUpdateCheck.
            if (btnUpdate.IsEnabled)
            {
                btnUpdateText.Foreground = data.CommonBrush.colorEnable;
                btnUpdateImg.Source = imageHolder.imgUpdateCheck;
            }
            else
            {
                btnUpdateText.Foreground = data.CommonBrush.colorDiable;
                btnUpdateImg.Source = imageHolder.imgUpdateCheck;
            }

            if (btnBackup.IsEnabled)
            {
                btnBackupText.Foreground = data.CommonBrush.colorEnable;
                btnBackupImg.Source = imageHolder.imgBackupEnable;
            }
            else
            {
                btnBackupText.Foreground = data.CommonBrush.colorDiable;
                btnBackupImg.Source = imageHolder.imgBackupDisable;
            }
        }

        /// <summary>
        /// Classifies the license stored in the registry and returns the result as a
        /// SecurityCompareResultEnum value. Along the way it copies the license fields into
        /// data.AppData and the user settings. Any exception, including a date string that
        /// ParseExact rejects, is logged and becomes Initial, and a blank start or end date also
        /// gives Initial. On Ok it also leaves the number of whole days remaining in expireDate.
        /// </summary>
        private data.SecurityCompareResultEnum SecurityCompareDate()
        {
            try
            {
                bool isUserName = RegistryClass.CheckRegistryExists("UserName");
                bool isCompany = RegistryClass.CheckRegistryExists("Company");
                bool isType = RegistryClass.CheckRegistryExists("Type");

                // UserName, Compnay, Type 등 옛날 레지스트리 값이 있으면 모든 레지스트리를 삭제한다.
                if (isUserName || isCompany || isType)
                {
                    // Every numbered value that this method and GetUserConfig read is removed, and
                    // the update XML is written out empty. The result is Initial whatever those
                    // values held.
                    RegistryClass.DeleteRegistry("100");
                    RegistryClass.DeleteRegistry("101");
                    RegistryClass.DeleteRegistry("102");
                    RegistryClass.DeleteRegistry("200");
                    RegistryClass.DeleteRegistry("201");
                    RegistryClass.DeleteRegistry("202");
                    RegistryClass.DeleteRegistry("203");
                    RegistryClass.DeleteRegistry("204");
                    RegistryClass.DeleteRegistry("300");
                    RegistryClass.DeleteRegistry("301");
                    fileManage.WriteUpdateXml(string.Empty);
                    return data.SecurityCompareResultEnum.Initial;
                }

                // The license key is stored as-is, unlike the date values and the type, which go
                // through des before use.
                data.AppData.appLicenseKey = RegistryClass.ReadRegistry("301");

                // 라이선스 시작 날짜, 끝날짜는 레지스트리에서 가져온 것을 Decrypt 한다.
                string tempString = RegistryClass.ReadRegistry("100");
                // Trailing NUL padding left by decryption is trimmed, and a time suffix is
                // appended so the license starts at the first second of its start day: a decrypted
                // yyyyMMdd value becomes yyyyMMdd000000.
                string appStartDate = des.result(DesClass.DesType.Decrypt, tempString).Trim('\0') + "000000";

                tempString = RegistryClass.ReadRegistry("101");
                // The 235959 suffix keeps the license valid through the last second of its end
                // day.
                string appEndDate = des.result(DesClass.DesType.Decrypt, tempString).Trim('\0') + "235959";

                // 최근 업데이트 날짜를 체크
                tempString = RegistryClass.ReadRegistry("102");
                // No suffix is added here, because this value is only compared and never parsed.
                string recentDate = des.result(DesClass.DesType.Decrypt, tempString).Trim('\0');

                // Reset before any branch so that every outcome after this point other than Ok
                // leaves expireDate at 0.
                expireDate = 0;

                // An empty decrypted date still reaches this test as its bare suffix, for example
                // 000000. ParseExact below rejects it, and the catch returns Initial.
                if (!string.IsNullOrWhiteSpace(appStartDate) && !string.IsNullOrWhiteSpace(appEndDate))
                {
                    // The pattern needs exactly fourteen digits, so the decrypted part must be an
                    // eight-digit yyyyMMdd value for the suffixed string to parse.
                    DateTime startDate = DateTime.ParseExact(appStartDate, "yyyyMMddHHmmss", null);
                    DateTime endDate = DateTime.ParseExact(appEndDate, "yyyyMMddHHmmss", null);

                    data.AppData.appVersion = RegistryClass.ReadRegistry("201");
                    tempString = RegistryClass.ReadRegistry("202");
                    // The type is decrypted like the dates, while the version, company and version
                    // date are read as plain registry values.
                    data.AppData.appType = des.result(DesClass.DesType.Decrypt, tempString).Trim('\0');
                    data.AppData.appCompany = RegistryClass.ReadRegistry("203");
                    data.AppData.appVersionDate = RegistryClass.ReadRegistry("204");

                    // Version is persisted here because UpdateTitle builds the caption from
                    // Properties.Settings.Default.Version, not from data.AppData.
                    Properties.Settings.Default.Version = data.AppData.appVersion;
                    Properties.Settings.Default.VersionDate = data.AppData.appVersionDate;
                    Properties.Settings.Default.Company = data.AppData.appCompany;
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.Save();

                    // The display copies keep only the date part in yyyy-MM-dd form and drop the
                    // time suffixes added above.
                    data.AppData.appStartDate = string.Format("{0:yyyy-MM-dd}", startDate);
                    data.AppData.appEndDate = string.Format("{0:yyyy-MM-dd}", endDate);

                    if (endDate.CompareTo(DateTime.Now) >= 0)
                    {
                        // TimeSpan.Days truncates. With one day and 23 hours left, expireDate is
                        // 1, and during the final day it is 0 while the result is still Ok.
                        TimeSpan remainDate = endDate - DateTime.Now;
                        expireDate = remainDate.Days;

                        return data.SecurityCompareResultEnum.Ok;
                    }
                    else if (endDate.CompareTo(DateTime.Now) < 0)
                    {
                        // Expired means the end time, 23:59:59 of the end day, has already passed.
                        logger.Error("[Error] expired.");
                        return data.SecurityCompareResultEnum.Expired;
                    }
                    else if (recentDate.CompareTo(DateTime.Now) < 0)
                    {
                        logger.Error("[Error] abnormal.");
                        return data.SecurityCompareResultEnum.Abnormal;
                    }
                }
                else
                {
                    return data.SecurityCompareResultEnum.Initial;
                }
            }
            catch (Exception exception)
            {
                logger.Error("error while checking", exception);

                return data.SecurityCompareResultEnum.Initial;
            }

            return data.SecurityCompareResultEnum.Ok;
        }


        /// <summary>
        /// Takes the current user name from registry value 200 and loads that user's record into
        /// CurrentUserInfo. When the lookup returns false, it inserts a record carrying just that
        /// name. It then saves the name to the User setting that UpdateTitle and SetWindowTitle
        /// display. When the registry holds no name, only an error is logged and CurrentUserInfo
        /// keeps its previous contents.
        /// </summary>
        private void GetUserConfig()
        {
            try
            {
                List<data.UserInfoClass> users = new List<data.UserInfoClass>();
                string curUser = RegistryClass.ReadRegistry("200");

                if (!string.IsNullOrWhiteSpace(curUser))
                {
                    // SelectUserInfo fills CurrentUserInfo through ref. A false return sends the
                    // insert below a CurrentUserInfo with Name set to the registry value.
                    if (!db.SelectUserInfo(ref CurrentUserInfo, curUser))
                    {
                        CurrentUserInfo.Name = curUser;
                        db.InsertUserInfo(CurrentUserInfo);
                    }
                    Properties.Settings.Default.User = curUser;
                    Properties.Settings.Default.Save();
                }
                else
                {
                    logger.Error("Error msg => Not exist username in registry");
                }
            }
            catch (Exception ex)
            {
                logger.Error("error while reading user config", ex);
            }
        }

        /// <summary>
        /// Makes the current inspector carry CurrentUserInfo.Name and inserts it when needed, so it
        /// must run after GetUserConfig. A failed lookup, or an inspector found under a different
        /// name, has its name overwritten with the user's and is then inserted. A blank user name
        /// skips the insert, and the lookup also fills inspectorCount.
        /// </summary>
        private void GetInspectorConfig()
        {
            try
            {
                if (!db.SelectInspectorInfo(ref CurrentInspectorInfo, ref inspectorCount, CurrentUserInfo.Name))
                {
                    CurrentInspectorInfo.Name = CurrentUserInfo.Name;

                    if (!string.IsNullOrWhiteSpace(CurrentInspectorInfo.Name))
                    {
                        db.InsertInspectorInfo(CurrentInspectorInfo);
                    }
                }
                else
                {
                    // 한 DB에 다른 사용자들로 로그인하는 경우 검증자 이름 보장
                    if (CurrentInspectorInfo.Name != CurrentUserInfo.Name)
                    {
                        CurrentInspectorInfo.Name = CurrentUserInfo.Name;

                        if (!string.IsNullOrWhiteSpace(CurrentInspectorInfo.Name))
                        {
                            db.InsertInspectorInfo(CurrentInspectorInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged as message and stack trace only; the caller is not told
                // that the inspector setup failed.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the caption from settings, sets both server URLs and caches the saved ID and
        /// password. The automatic login in SharedFolderClicked later sends those cached values.
        /// </summary>
        private void LoadConfig()
        {
            UpdateTitle();

            SetLicenseServerURL();
            SetUpdateServerURL();

            strUserId = Properties.Settings.Default.UserID;
            strUserPw = Properties.Settings.Default.Password;
        }

        /// <summary>
        /// Builds the caption as Title, AppName and Version separated by spaces, then " - " and the
        /// user. With Title X, AppName Y, Version 1.0 and User user1 the caption is "X Y 1.0 -
        /// user1". Empty settings still leave their separators in place.
        /// </summary>
        private void UpdateTitle()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Properties.Settings.Default.Title);
            sb.Append(" ");
            sb.Append(Properties.Settings.Default.AppName);
            sb.Append(" ");
            sb.Append(Properties.Settings.Default.Version);
            sb.Append(" - ");
            sb.Append(Properties.Settings.Default.User);
            Title = sb.ToString();
        }

        /// <summary>
        /// Produces "ProgramTitleWithVersion (user) - noteName". With a blank noteName it stops
        /// after the closing parenthesis, for example "Title (user1)".
        /// </summary>
        private void SetWindowTitle(string noteName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ProgramTitleWithVersion);
            sb.Append(" (");
            sb.Append(Properties.Settings.Default.User);
            sb.Append(")");

            if (!string.IsNullOrWhiteSpace(noteName))
            {
                sb.Append(" - ");
                sb.Append(noteName);
            }

            Title = sb.ToString();
        }

        /// <summary>
        /// Shows the outcome of a server request in a modal MessageBox. A non-blank
        /// userSpecificMessage wins over everything else and is shown as a warning. Otherwise
        /// msgType picks the table: -1 is a generic server error with optional status, 3 is a
        /// license check, 2 covers general server codes, 4 the license server, 5 timestamping and 6
        /// updates. Any other type, including the default 0, gets a generic error. The folder code
        /// passes each request's iResult as msgType, so the request's return value chooses the
        /// table.
        /// </summary>
        private void DrawPopupMsg(string code, string status, int msgType = 0, string userSpecificMessage = null)
        {
            if (!string.IsNullOrWhiteSpace(userSpecificMessage))
            {
                MessageBox.Show(userSpecificMessage, "서버 오류", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            #region Server Code
            if (msgType == -1)
            {
                // Only this branch uses status, and it shows it in brackets after the generic text
                // when it is present.
                if (string.IsNullOrWhiteSpace(status))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "서버 오류");
                }
                else
                {
                    MessageBox.Show("서버 오류가 발생하였습니다. [" + status + "]", "서버 오류");
                }
            }
            else if (msgType == 3)
            {
                if (string.IsNullOrWhiteSpace(code))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "서버 오류");
                    return;
                }

                // Codes 001 to 003 share one message telling the user to reinstall with a valid
                // license.
                if (code.Equals("001") || code.Equals("002") || code.Equals("003"))
                {
                    MessageBox.Show("라이선스 정보가 유효하지 않습니다.\n" + "정상적인 라이선스로 재설치 후 사용하세요.", "라이선스 체크 오류");
                    return;
                }
                else if (code.Equals("004"))
                {
                    MessageBox.Show("라이선스 기간이 만료되었습니다.\n" + "연장라이선스 구매 후 연장된 라이선스키를 등록하세요.", "라이선스 체크 오류");
                    return;
                }
                else
                {
                    // Any other non-blank code in this table is reported as the license being
                    // unverifiable, pointing at the network or the license server settings.
                    MessageBox.Show("프로그램의 라이선스 정보를 확인 할 수 없습니다.\n" + "네트워크 상태 또는 라이선스 서버정보를 확인하세요.", "라이선스 체크 오류");
                }
            }
            else if (msgType == 2)
            {
                if (string.IsNullOrWhiteSpace(code))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "서버 오류");

                    return;
                }
                else if (code.Equals("000"))
                {
                    MessageBox.Show("[000] 알수 없는 오류가 발생하였습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("001"))
                {
                    MessageBox.Show("[001] 로그인에 실패하였습니다.\n" + "아이디, 비밀번호를 확인해 주세요.", "서버 오류");
                    return;
                }
                else if (code.Equals("002"))
                {
                    MessageBox.Show("[002] 중복된 연구노트 ID입니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("003"))
                {
                    MessageBox.Show("[003] 연구과제가 존재하지 않습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("004"))
                {
                    MessageBox.Show("[004] Date Date String Parsing 에러", "서버 오류");
                    return;
                }
                else if (code.Equals("005"))
                {
                    MessageBox.Show("[005] 연구노트가 존재하지 않습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("006"))
                {
                    MessageBox.Show("[006] 사용자가 존재하지 않습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("007"))
                {
                    MessageBox.Show("[007] 저장소자가 존재하지 않습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("008"))
                {
                    MessageBox.Show("[008] 패스워드가 일치하지 않습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("009"))
                {
                    MessageBox.Show("[009] 저장소 접근 권한이 없습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("010"))
                {
                    MessageBox.Show("[010] 잠금 처리되어 있습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("011"))
                {
                    MessageBox.Show("[011] 잠금 권한이 없습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("012"))
                {
                    MessageBox.Show("[012] 잠금 처리가 되어 있습니다.\n" + "잠금 해제 후 수정하세요.", "서버 오류");
                    return;
                }
                else if (code.Equals("013"))
                {
                    MessageBox.Show("[013] 중복되는 코드입니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("014"))
                {
                    MessageBox.Show("[014] 사용자에게 할당된 저장소가 없습니다.", "서버 오류");
                }
                else if (code.Equals("015"))
                {
                    MessageBox.Show("[015] 파일이 존재하지 않습니다.", "서버 오류");
                    return;
                }
                else if (code.Equals("016"))
                {
                    MessageBox.Show("[016] 아이디가 존재하지 않습니다..", "서버 오류");
                    return;
                }
                else
                {
                    // Codes not listed above are shown under the catch-all label [999].
                    MessageBox.Show("[999] 서버 오류가 발생하였습니다.", "서버 오류");
                    return;
                }
            }
            else if (msgType == 4)
            {
                if (string.IsNullOrWhiteSpace(code))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "라이선스 오류");
                    return;
                }
                else if (code.Equals("000"))
                {
                    MessageBox.Show("[000] 서버 오류가 발생하였습니다." , "라이선스 오류");
                    return;
                }
                else if (code.Equals("001"))
                {
                    MessageBox.Show("[001] 접속 허용이 거부되었습니다.", "라이선스 오류");
                    return;
                }
                else if (code.Equals("002"))
                {
                    MessageBox.Show("[002] 라이선스키가 맞지 않습니다. \n확인 후 다시 입력하세요.", "라이선스 오류");
                    return;
                }
                else if (code.Equals("003"))
                {
                    MessageBox.Show("[003] 라이선스키가 사용중이 아닙니다.", "라이선스 오류");
                    return;
                }
                else if (code.Equals("004"))
                {
                    MessageBox.Show("[004] 라이선스 기간이 만료되었습니다.", "라이선스 오류");
                    return;
                }
                else if (code.Equals("005"))
                {
                    MessageBox.Show("[005] 라이선스 유효기간 시작일이 도래하지 않았습니다.", "라이선스 오류");
                    return;
                }
                else if (code.Equals("006"))
                {
                    MessageBox.Show("[006] 사용자정보가 맞지 않거나, 이미 사용중인 라이선스키입니다.\n" + "확인 후 다시 입력하세요", "라이선스 오류");
                    return;
                }
                else if (code.Equals("007"))
                {
                    MessageBox.Show("[007] 제품 설치 정보가 존재하지 않습니다\n" + "신규 설치로 진행하세요.", "라이선스 오류");
                    return;
                }
                else if (code.Equals("008"))
                {
                    MessageBox.Show("[008] 라이선스 사용자가 일치하지 않습니다.", "라이선스 오류");
                    return;
                }
                else if (code.Equals("009"))
                {
                    MessageBox.Show("[009] MAC Address가 일치하지 않습니다.", "라이선스 오류");
                    return;
                }
                else
                {
                    MessageBox.Show("[999] 서버 오류가 발생하였습니다.", "라이선스 오류");
                    return;
                }
            }
            else if (msgType == 5)
            {
                // Timestamp errors ignore both code and status and always show the same text.
                MessageBox.Show("[001] 시점 인증 처리중 오류가 발생하였습니다.", "시점인증 오류");
                return;
            }
            else if (msgType == 6)
            {
                if (string.IsNullOrWhiteSpace(code))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "업데이트 오류");
                    return;
                }
                else if (code.Equals("000"))
                {
                    MessageBox.Show("[000] 서버 오류가 발생하였습니다.", "업데이트 오류");
                    return;
                }
                else if (code.Equals("001"))
                {
                    MessageBox.Show("[001] 현재 버전을 찾을수 없습니다.", "업데이트 오류");
                    return;
                }
                else if (code.Equals("002"))
                {
                    MessageBox.Show("[002] 업데이트 파일을 찾을수 없습니다.", "업데이트 오류");
                    return;
                }
                else if (code.Equals("003"))
                {
                    MessageBox.Show("[003] 해당 업데이트를 찾을수 없습니다.", "업데이트 오류");
                    return;
                }
                else
                {
                    // An unrecognised update code also writes a message into msgWindow before
                    // showing the box.
                    msgWindow.SetMessage("오류가 발생하였습니다.", "관리자에게 문의하세요.", "", 0);
                    MessageBox.Show("오류가 발생하였습니다.", "업데이트 오류");
                    return;
                }
            }
            else
            {
                // This branch covers any msgType value not tested above.
                MessageBox.Show("오류가 발생하였습니다.", "오류");
            }
            #endregion
        }

        /// <summary>
        /// Switches the view to the personal folder and does nothing if it is already showing. It
        /// clears the project and note views, reloads the personal project list and binds it to the
        /// grid, then records Person in CurFolderStatus. When projects exist, the first one becomes
        /// CurrentProjectInfo and its notes are loaded, and CurrentNoteInfo is reselected if it is
        /// in that list. The folder buttons are restyled on both paths.
        /// </summary>
        private void PersonFolderClicked()
        {
            //개인폴더가 선택되어 있다면 바로 리턴
            if (CurFolderStatus == data.AppStatus.Person)
            {
                return;
            }

            ClearContentListView(data.AppStatus.Person);
            ClearNoteDetailInfo();
            loadPersonalProjectList();
            SetProjectListView(_viewModel.PersonalProjectList, data.AppStatus.Person);
            CurFolderStatus = data.AppStatus.Person;

            if (projectListCount > 0)
            {
                //첫 페이지 contents가져오고 프로젝트 리스트 출력
                data.ContentInfo item = ProjectDataGrid.Items[0] as data.ContentInfo;
                // The first grid row is always used here, whatever project had been open in the
                // other folder.
                CurrentProjectInfo = item.ProjectData.Clone() as data.ProjectInfoClass;
                GetNoteList(item.Uid, data.AppStatus.Person);
                // The grid's own selection is cleared once the notes are loaded, and
                // SetCurrentProjectItem is then called to mark the current project.
                ProjectDataGrid.SelectedIndex = -1;
                SetCurrentProjectItem();
                SetMenuButton();
                ClearNoteDetailInfo();

                if (personalNoteItems.Count > 0)
                {
                    // The loop counts personalNoteItems but reads PersonalNoteDataGrid.Items, so
                    // both must hold the same number of rows.
                    for (int i = 0; i < personalNoteItems.Count; i++)
                    {
                        data.NoteInfo noteInfo = PersonalNoteDataGrid.Items[i] as data.NoteInfo;

                        // CurrentNoteInfo carries over from before the switch, so the earlier note
                        // is shown again only when its NoteId is in this project's notes.
                        if (CurrentNoteInfo.NoteId == noteInfo.Uid)
                        {
                            SetCurrentNoteItem(data.AppStatus.Person);
                            SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                            break;
                        }
                    }
                    ScrollUpListView(PersonalNoteDataGrid);
                }
            }
            else
            {
                SetMenuButton();
            }
            // Restyling runs whether or not any project was found, so the personal button is shown
            // as selected even for an empty folder.
            btnSharedFolder.Background = data.CommonBrush.unselectedFolderBackgroundBrush;
            textSharedFolder.Foreground = data.CommonBrush.unselectedFolderforegroundBrush;
            btnPersonFolder.Background = data.CommonBrush.selectedFolderBackgroundBrush;
            textPersonFolder.Foreground = data.CommonBrush.selectedFolderforegroundBrush;
        }

        /// <summary>
        /// Fetches the shared project list from the server and rebinds the grid. It keeps the
        /// previously selected row when that index is still in range, then loads that project's
        /// info and notes and reselects CurrentNoteInfo if it is listed. When the list request
        /// fails, DrawPopupMsg shows strErrorCode and strStatusCode with the request's result as
        /// the message type.
        /// </summary>
        private void LoadSharedFolderContent()
        {
            // The index is read before the list is cleared and rebound, which is the only point
            // where it still reflects the user's choice.
            int selectedProjectIndex = ProjectDataGrid.SelectedIndex;
            _viewModel.SharedProjectList.Clear();

            List<data.ProjectInfoClass> projectList = null;
            int iResult = serverRequest.GetRequestContentList(out projectList);

            // SharedProjectList is replaced with the request's out value before the result is
            // checked, so a failed request still overwrites it.
            _viewModel.SharedProjectList = projectList;
            if (iResult == 1)
            {
                SetProjectListView(_viewModel.SharedProjectList, data.AppStatus.Shared);
                if (_viewModel.SharedProjectList.Count > 0)
                {
                    // 공유폴더 현재 선택된 프로젝트 유지
                    int newSelectedProjectIndex = (selectedProjectIndex == -1) ?
                        0 : ((selectedProjectIndex < ProjectDataGrid.Items.Count) ? selectedProjectIndex : 0);
                    logger.Info("바로 보여줄 프로젝트 :: index = " + newSelectedProjectIndex.ToString());
                    data.ContentInfo item = ProjectDataGrid.Items[newSelectedProjectIndex] as data.ContentInfo;
                    iResult = serverRequest.GetRequestProjectInfo(ref CurrentProjectInfo, item.Uid);
                    // When the project info request fails, its notes are not loaded and the menu
                    // is not refreshed, and no message is shown for that failure.
                    if (iResult == 1)
                    {
                        GetNoteList(item.Uid, data.AppStatus.Shared);
                        ProjectDataGrid.SelectedIndex = -1;
                        SetCurrentProjectItem();
                        SetMenuButton();
                    }
                    ClearNoteDetailInfo();

                    if (sharedNoteInfoList.Count > 0)
                    {
                        // Unlike the personal path, this loop is bounded by the grid's own item
                        // count.
                        for (int i = 0; i < SharedNoteDataGrid.Items.Count; i++)
                        {
                            data.NoteInfo noteInfo = SharedNoteDataGrid.Items[i] as data.NoteInfo;

                            if (CurrentNoteInfo.NoteId == noteInfo.Uid)
                            {
                                SetCurrentNoteItem(data.AppStatus.Shared);
                                SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                break;
                            }
                        }
                        ScrollUpListView(SharedNoteDataGrid);
                    }
                }
                else
                {
                    SetMenuButton();
                }
            }
            else
            {
                DrawPopupMsg(strErrorCode, strStatusCode, iResult);
            }
        }

        /// <summary>
        /// Opens the shared folder. When that folder is already showing, it only reloads the
        /// content from the server. Otherwise it shows a warning dialog if the shared-folder
        /// information is unavailable. It then takes one of three paths: automatic login on a
        /// worker thread, a direct reload for an existing session, or the login dialog.
        /// </summary>
        private void SharedFolderClicked()
        {
            // The worker thread's lambda captures this local and reuses it for each request it
            // makes.
            int iResult = 0;

            if (CurFolderStatus == data.AppStatus.Shared)
            {
                LoadSharedFolderContent();
                return;
            }

            if (!CheckSharedFolderInformationAvailable())
            {
                SharedWarningWindow.ShowPopupDialog(this);
                return;
            }

            bool isAutoLogIn = Properties.Settings.Default.AutoLogin;
            logger.Info("자동 로그인 여부 = " + isAutoLogIn.ToString() + ", 로그인 완료 여부 = " + isLogin.ToString());

            #region 자동로그인
            if (isAutoLogIn)
            {
                if (!isLogin)
                {
                    // The login and content requests run off the UI thread so the progress window
                    // can be shown. Every UI change inside the thread is marshalled through
                    // Dispatcher.Invoke, which blocks the worker until the UI thread has run it.
                    Thread thread = new Thread(() =>
                    {
                        // Besides the result code, the login request fills userUuid through out.
                        iResult = serverRequest.GetRequestLogin(strUserId, strUserPw, out userUuid);
                        if (iResult == 1)
                        {
                            // Setting isLogin sends later clicks to the already-logged-in
                            // branches, which skip this thread.
                            isLogin = true;
                            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                ClearContentListView(data.AppStatus.Shared);
                                ClearNoteListView();
                                ClearNoteDetailInfo();
                            }));

                            // The shared list is cleared on the worker thread, outside the
                            // dispatcher calls used for the other view changes.
                            _viewModel.SharedProjectList.Clear();

                            iResult = requestServerContentList();
                            if (iResult == 1)
                            {
                                iResult = LoadContentFromServer();
                            }
                            else
                            {
                                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                                {
                                    ProgressWindow.HideProgressWindow();
                                    DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                                }));
                            }
                        }
                        else
                        {
                            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                            {
                                ProgressWindow.HideProgressWindow();
                                DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                            }));
                        }

                        // This hide runs on every path, so the progress window also closes after
                        // success. On the failure paths it follows the earlier hide.
                        Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                        {
                            ProgressWindow.HideProgressWindow();
                        }));
                    });

                    // The thread starts before the progress window is shown. Its hide requests are
                    // queued on the dispatcher, which is the same thread that shows the window.
                    thread.Start();
                    ProgressWindow.ShowProgressWindow(this);
                }
                else
                {
                    // With an existing session, the same clear-and-load sequence runs directly on
                    // the UI thread without a progress window.
                    ClearContentListView(data.AppStatus.Shared);
                    ClearNoteListView(data.AppStatus.Shared);
                    ClearNoteDetailInfo();

                    _viewModel.SharedProjectList.Clear();

                    iResult = requestServerContentList();
                    if (iResult == 1)
                    {
                        iResult = LoadContentFromServer();
                    }
                    else
                    {
                        DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                    }
                }
            }
            #endregion
            #region 수동로그인
            else
            {
                if (!isLogin)
                {
                    // Without a session, the login dialog is opened with the saved user ID.
                    // Loading the content after the dialog is left to code outside this method.
                    SharedLoginWindow.ShowLoginDialog(this, strUserId);
                }
                else
                {
                    ClearContentListView(data.AppStatus.Shared);
                    ClearNoteListView(data.AppStatus.Shared);
                    ClearNoteDetailInfo();

                    // UpdateSharedFolderClicked runs before LoadSharedFolderContent, after the
                    // views have been cleared.
                    UpdateSharedFolderClicked();

                    LoadSharedFolderContent();
                }
            }
            #endregion
        }

        /// <summary>
        /// One handler serves both folder buttons and tells them apart by their XAML Name. Other
        /// names fall through without action. selectedNoteId is cleared on every click, including
        /// clicks on the folder that is already open.
        /// </summary>
        private void buttonFolder_Click(object sender, RoutedEventArgs e)
        {
            Button senderObject = sender as Button;
            selectedNoteId = string.Empty;

            if (senderObject.Name == "btnPersonFolder")
            {
                PersonFolderClicked();
            }
            else if (senderObject.Name == "btnSharedFolder")
            {
                SharedFolderClicked();
            }
        }
        #endregion
    }
}
