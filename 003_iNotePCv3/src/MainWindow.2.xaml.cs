/*
 * Sets up and maintains the main window's state: it paints each menu button's text colour and icon
 * from its enabled flag, checks the license period stored in the registry, and resolves the
 * current user and inspector records in the local database. It also loads the icon bitmaps, builds
 * the window title, hosts the document viewer, and shows error popups keyed by server, license or
 * update codes. The methods share the window's fields. LoadImage fills the bitmap fields that
 * SetMenuButtonColor assigns. SecurityCompareDate and GetUserConfig write the Version and User
 * settings that LoadConfig and SetWindowTitle put into the title, and GetInspectorConfig reads the
 * CurrentUserInfo that GetUserConfig sets. Exceptions in the registry and database steps are
 * logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;

using System.ComponentModel;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Repaints the menu once from each button's current IsEnabled value: enabled buttons get
        /// colorEnable text and the enabled bitmap, disabled ones get colorDiable and the disabled
        /// bitmap. It is not bound to IsEnabled, so it must be called again after any button is
        /// enabled or disabled. It must also run only after LoadImage has filled the bitmap fields
        /// it reads.
        /// </summary>
        private void SetMenuButtonColor()
        {
            if (btnNewNote.IsEnabled)
            {
                btnNewNoteText.Foreground = colorEnable;
                btnNewNoteImg.Source = imgNoteEnable;
            }
            else
            {
                btnNewNoteText.Foreground = colorDiable;
                btnNewNoteImg.Source = imgNoteDisable;
            }

            if (btnSave.IsEnabled)
            {
                btnSaveText.Foreground = colorEnable;
                btnSaveImg.Source = imgSaveEnable;
            }
            else
            {
                btnSaveText.Foreground = colorDiable;
                btnSaveImg.Source = imgSaveDisable;
            }

            if (btnOpenNote.IsEnabled)
            {
                btnOpenNoteText.Foreground = colorEnable;
                btnOpenNoteImg.Source = imgOpenEnable;
            }
            else
            {
                btnOpenNoteText.Foreground = colorDiable;
                btnOpenNoteImg.Source = imgOpenDisable;
            }
            if (btnSaveAs.IsEnabled)
            {
                btnSaveAsText.Foreground = colorEnable;
                btnSaveAsImg.Source = imgSaveEnable;
            }
            else
            {
                btnSaveAsText.Foreground = colorDiable;
                btnSaveAsImg.Source = imgSaveDisable;
            }
            if (btnPrint.IsEnabled)
            {
                btnPrintText.Foreground = colorEnable;
                btnPrintImg.Source = imgPrintEnalbe;
            }
            else
            {
                btnPrintText.Foreground = colorDiable;
                btnPrintImg.Source = imgPrintDisable;
            }
            if (btnClose.IsEnabled)
            {
                btnCloseText.Foreground = colorEnable;
                btnCloseImg.Source = imgCloseEnable;
            }
            else
            {
                btnCloseText.Foreground = colorDiable;
                btnCloseImg.Source = imgCloseDisable;
            }
            // The new-content and import entries reuse the note and open bitmaps of the file menu;
            // export uses its own export pair.
            if (btnNewContent.IsEnabled)
            {
                btnNewContentText.Foreground = colorEnable;
                btnNewContentImg.Source = imgNoteEnable;
            }
            else
            {
                btnNewContentText.Foreground = colorDiable;
                btnNewContentImg.Source = imgNoteDisable;
            }
            if (btnContentInfo.IsEnabled)
            {
                btnContentInfoText.Foreground = colorEnable;
                btnContentInfoImg.Source = imgInfoEnable;
            }
            else
            {
                btnContentInfoText.Foreground = colorDiable;
                btnContentInfoImg.Source = imgInfoDisable;
            }
            if (btnContentImport.IsEnabled)
            {
                btnContentImportText.Foreground = colorEnable;
                btnContentImportImg.Source = imgOpenEnable;
            }
            else
            {
                btnContentImportText.Foreground = colorDiable;
                btnContentImportImg.Source = imgOpenDisable;
            }
            if (btnContentExport.IsEnabled)
            {
                btnContentExportText.Foreground = colorEnable;
                btnContentExportImg.Source = imgExportEnable;
            }
            else
            {
                btnContentExportText.Foreground = colorDiable;
                btnContentExportImg.Source = imgExportDisable;
            }
            // The sign, inspect and certificate entries show their state through a check mark in a
            // separate image control instead of a dedicated icon, so they read as checked or
            // unchecked.
            if (btnSign.IsEnabled)
            {
                btnSignText.Foreground = colorEnable;
                imgSign.Source = imgCheck;
            }
            else
            {
                btnSignText.Foreground = colorDiable;
                imgSign.Source = imgUnCheck;
            }
            if (btnInspect.IsEnabled)
            {
                btnInspectText.Foreground = colorEnable;
                imgInspect.Source = imgCheck;
            }
            else
            {
                btnInspectText.Foreground = colorDiable;
                imgInspect.Source = imgUnCheck;
            }
            if (btnCertificate.IsEnabled)
            {
                btnCertificateText.Foreground = colorEnable;
                imgCertificate.Source = imgCheck;
            }
            else
            {
                btnCertificateText.Foreground = colorDiable;
                imgCertificate.Source = imgUnCheck;
            }
            // All three setting entries share the same setting bitmap pair, so changing that pair
            // changes all of them together.
            if (btnSignSetting.IsEnabled)
            {
                btnSignSettingText.Foreground = colorEnable;
                btnSignSettingImg.Source = imgSettingEnable;

            }
            else
            {
                btnSignSettingText.Foreground = colorDiable;
                btnSignSettingImg.Source = imgSettingDisable;
            }
            if (btnInspectSetting.IsEnabled)
            {
                btnInspectSettingText.Foreground = colorEnable;
                btnInspectSettingImg.Source = imgSettingEnable;

            }
            else
            {
                btnInspectSettingText.Foreground = colorDiable;
                btnInspectSettingImg.Source = imgSettingDisable;
            }
            if (btnCertificateSetting.IsEnabled)
            {
                btnCertificateSettingText.Foreground = colorEnable;
                btnCertificateSettingImg.Source = imgSettingEnable;
            }
            else
            {
                btnCertificateSettingText.Foreground = colorDiable;
                btnCertificateSettingImg.Source = imgSettingDisable;
            }
            if (btnProductInfo.IsEnabled)
            {
                btnProductInfoText.Foreground = colorEnable;
                btnProductInfoImg.Source = imgInfoEnable;
            }
            else
            {
                btnProductInfoText.Foreground = colorDiable;
                btnProductInfoImg.Source = imgInfoDisable;
            }
            // The update and server-setting entries are drawn with the export and open bitmaps.
            if (btnUpdate.IsEnabled)
            {
                btnUpdateText.Foreground = colorEnable;
                btnUpdateImg.Source = imgExportEnable;
            }
            else
            {
                btnUpdateText.Foreground = colorDiable;
                btnUpdateImg.Source = imgExportDisable;
            }
            if (btnBackup.IsEnabled)
            {
                btnBackupText.Foreground = colorEnable;
                btnBackupImg.Source = imgBackupEnable;
            }
            else
            {
                btnBackupText.Foreground = colorDiable;
                btnBackupImg.Source = imgBackupDisable;
            }

            if (btnServerSetting.IsEnabled)
            {
                btnServerSettingText.Foreground = colorEnable;
                btnServerSettingImg.Source = imgOpenEnable;

            }
            else
            {
                btnServerSettingText.Foreground = colorDiable;
                btnServerSettingImg.Source = imgOpenDisable;
            }
        }

        /// <summary>
        /// Checks the license period stored in the registry and returns an UpdateFlag.VALUE code:
        /// TRUE while the end time has not passed, OK once it has, and LICENSE when any of the
        /// named values is present, the dates cannot be read, or any step throws. Along the way it
        /// sets licenseKey, expireDate, appVersion, appType, appCompany, appVersionDate,
        /// appStartDate and appEndDate, and copies version data into the application settings.
        /// </summary>
        private int SecurityCompareDate()
        {
            logger.Debug("============ SecurityCompareDate Started ============");
            try
            {
                // If any of these three named values exists, every numbered value deleted below is
                // removed, the update XML is written empty, and LICENSE is returned, so none of
                // the stored period is used on this call.
                bool keyResult = RegistryClass.CheckRegistry("UserName");
                bool nameResult = RegistryClass.CheckRegistry("Company");
                bool typeResult = RegistryClass.CheckRegistry("Type");

                //(V2) 회원 정보에 대한 레지스트리 정보 삭제
                if (keyResult || nameResult || typeResult)
                {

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
                    WriteUpdateXml("");

                    return (int)UpdateFlag.VALUE.LICENSE;
                }

                //라이선스키
                licenseKey = RegistryClass.ReadRegistry("301");
                // The license key is kept as stored, while values 100, 101 and 102 are
                // DES-decrypted and have NUL characters trimmed from both ends before use.
                string tmp = RegistryClass.ReadRegistry("100");
                // The time suffixes make the period inclusive: the start is midnight of its day
                // and the end is 23:59:59 of its day, so a license stays valid through its whole
                // last day. The decrypted values must therefore be exactly eight digits in
                // yyyyMMdd form, or ParseExact below throws and the catch returns LICENSE.
                string startDate = des.result(DesClass.DesType.Decrypt, tmp).Trim('\0') + "000000";
                tmp = RegistryClass.ReadRegistry("101");
                string endDate = des.result(DesClass.DesType.Decrypt, tmp).Trim('\0') + "235959";
                tmp = RegistryClass.ReadRegistry("102");
                string userInfo = des.result(DesClass.DesType.Decrypt, tmp).Trim('\0');
                // Reset before parsing so that the expired path, and any failure after this point,
                // leave it at zero instead of a previous count.
                expireDate = 0;

                if (!string.IsNullOrWhiteSpace(startDate) && !string.IsNullOrWhiteSpace(endDate))
                {
                    DateTime s_date = DateTime.ParseExact(startDate, "yyyyMMddHHmmss", null);
                    DateTime e_date = DateTime.ParseExact(endDate, "yyyyMMddHHmmss", null);

                    // Version, company and version date are read as plain text; only the type in
                    // value 202 is decrypted.
                    appVersion = RegistryClass.ReadRegistry("201");
                    //(V2) 허용된 동시 접속자
                    tmp = RegistryClass.ReadRegistry("202");
                    appType = des.result(DesClass.DesType.Decrypt, tmp).Trim('\0');
                    appCompany = RegistryClass.ReadRegistry("203");
                   
                    appVersionDate = RegistryClass.ReadRegistry("204");
                    // Turns an eight-character yyyyMMdd value into yyyy-MM-dd by inserting dashes
                    // after the fourth and sixth characters. A value shorter than eight characters
                    // makes Substring throw ArgumentOutOfRangeException, which ends in LICENSE.
                    appVersionDate = appVersionDate.Substring(0, 4) + "-" + appVersionDate.Substring(4, 2) + "-" + appVersionDate.Substring(6,2);

                    //(V2) 기관명
                    Properties.Settings.Default.Version = appVersion;
                    // These are written before the expiry check, so version, date and company
                    // reach the settings and the window title even when the license has expired.
                    Properties.Settings.Default.VersionDate = appVersionDate;
                    Properties.Settings.Default.Company = appCompany;
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.Save();

                    // Display forms of the period, set on both the valid and the expired path.
                    appStartDate = string.Format("{0:yyyy-MM-dd}", s_date);
                    appEndDate = string.Format("{0:yyyy-MM-dd}", e_date);

                    // An end time equal to or later than now counts as valid. t.Days truncates:
                    // with the end 2 days and 20 hours away, expireDate is 2. On the last day
                    // itself it is 0 while the result is still TRUE.
                    if (e_date.CompareTo(DateTime.Now) >= 0)
                    {
                        TimeSpan t = e_date - DateTime.Now;
                        expireDate = t.Days;
                        logger.Debug("============ SecurityCompareDate Ended ============");
                        return (int)UpdateFlag.VALUE.TRUE;
                    }
                    else
                    {
                        logger.Error("[Error] SecurityCompareDate expired.");
                        // Expiry returns OK rather than LICENSE, so a caller can tell an expired
                        // but readable license apart from a missing or unreadable one.
                        return (int)UpdateFlag.VALUE.OK;
                    }
                }
                else
                {
                    return (int)UpdateFlag.VALUE.LICENSE;
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
            logger.Debug("============ SecurityCompareDate Ended ============");

            // Reached only after an exception, since every normal path returns inside the try.
            return (int)UpdateFlag.VALUE.LICENSE;
        }

        /// <summary>
        /// Resolves CurrentUserInfo from the user name stored in registry value 200. An existing
        /// database row is loaded; otherwise a record with a fresh GUID and that name is created
        /// and inserted. With no stored name nothing is looked up, and CurrentUserInfo and the User
        /// setting keep their previous values. It has to run before GetInspectorConfig, which keys
        /// on CurrentUserInfo.UserName.
        /// </summary>
        private void GetUserConfig()
        {
            logger.Debug("============ UserConfig Started ============");

            try
            {
                List<StructUserInfo> arrUserList = new List<StructUserInfo>();
                string strUserInfo = RegistryClass.ReadRegistry("200");

                if (!string.IsNullOrWhiteSpace(strUserInfo))
                {
                    // SelectUserInfo fills CurrentUserInfo through ref, and its false result is
                    // what leads to creating and inserting a new record.
                    if(!db.SelectUserInfo(ref CurrentUserInfo, strUserInfo))
                    {
                        CurrentUserInfo = new StructUserInfo(Guid.NewGuid().ToString(), strUserInfo);
                        if(!string.IsNullOrWhiteSpace(strUserInfo))
                        {
                            db.InsertUserInfo(CurrentUserInfo);
                        }
                    }
                    else
                    {
                        db.SelectUserInfo(ref CurrentUserInfo, strUserInfo);
                    }
                    //회원명 보여주기 위해서 설정
                    Properties.Settings.Default.User = strUserInfo;
                    // Saved so that the name persists for LoadConfig and SetWindowTitle, which
                    // both put it into the title.
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ UserConfig Ended ============");
        }

        /// <summary>
        /// Makes CurrentInspectorInfo belong to the current user. The stored inspector for that
        /// name is loaded together with inspectorCount. When none is found, or the loaded one
        /// carries a different name, a new inspector with a fresh GUID and the user's name replaces
        /// it. The new record is inserted only when the name is not blank, so with a blank name it
        /// exists only in memory. Exceptions are logged, and CurrentInspectorInfo keeps whatever
        /// state it had reached.
        /// </summary>
        private void GetInspectorConfig()
        {
            try
            {
                if(!db.SelectInspectorInfo(ref CurrentInspectorInfo, ref inspectorCount, CurrentUserInfo.UserName))
                {
                    CurrentInspectorInfo = new StructInspectorInfo(Guid.NewGuid().ToString());
                    CurrentInspectorInfo.Name = CurrentUserInfo.UserName;
                    if (!string.IsNullOrWhiteSpace(CurrentInspectorInfo.Name))
                    {
                        db.InsertInspectorInfo(CurrentInspectorInfo);
                    }
                }
                else
                {
                    // The string comparison is exact and case-sensitive, so a name that differs
                    // only in letter case also produces a new inspector record.
                    if(CurrentInspectorInfo.Name != CurrentUserInfo.UserName)
                    {
                        CurrentInspectorInfo = new StructInspectorInfo(Guid.NewGuid().ToString());
                        CurrentInspectorInfo.Name = CurrentUserInfo.UserName;
                        if (!string.IsNullOrWhiteSpace(CurrentInspectorInfo.Name))
                        {
                            db.InsertInspectorInfo(CurrentInspectorInfo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Fills the menu bitmap fields read by SetMenuButtonColor and the icon bitmap fields, all
        /// from relative paths. It has to run before any of these fields are assigned to controls.
        /// </summary>
        private void LoadImage()
        {

            logger.Debug("============ LoadImage Started ============");

            // Menu images use a leading slash while the icon images below do not. Both are
            // relative URIs, so the PNG files must be present under the image folder at those
            // names.
            imgCheck = new BitmapImage( new Uri("/image/check_0_enable.png", UriKind.Relative));
            imgUnCheck = new BitmapImage( new Uri("/image/check_0_disable.png", UriKind.Relative));

            imgBackupEnable = new BitmapImage(new Uri("/image/backup_enable.png", UriKind.Relative));
            imgBackupDisable = new BitmapImage(new Uri("/image/backup_disable.png", UriKind.Relative));
            imgCloseEnable = new BitmapImage(new Uri("/image/close_enable.png", UriKind.Relative));
            imgCloseDisable = new BitmapImage(new Uri("/image/close_disable.png", UriKind.Relative));
            imgExportEnable = new BitmapImage(new Uri("/image/export_enable.png", UriKind.Relative));
            imgExportDisable = new BitmapImage(new Uri("/image/export_disable.png", UriKind.Relative));
            imgInfoEnable = new BitmapImage(new Uri("/image/info_enable.png", UriKind.Relative));
            imgInfoDisable = new BitmapImage(new Uri("/image/info_disable.png", UriKind.Relative));
            imgNoteEnable = new BitmapImage(new Uri("/image/note_enable.png", UriKind.Relative));
            imgNoteDisable = new BitmapImage(new Uri("/image/note_disable.png", UriKind.Relative));
            imgOpenEnable = new BitmapImage(new Uri("/image/open_enable.png", UriKind.Relative));
            imgOpenDisable = new BitmapImage(new Uri("/image/open_disable.png", UriKind.Relative));
            imgPrintEnalbe = new BitmapImage(new Uri("/image/print_enable.png", UriKind.Relative));
            imgPrintDisable = new BitmapImage(new Uri("/image/print_disable.png", UriKind.Relative));
            imgSettingEnable = new BitmapImage(new Uri("/image/setting_enable.png", UriKind.Relative));
            imgSettingDisable = new BitmapImage(new Uri("/image/setting_disable.png", UriKind.Relative));
            imgUpdateEnable = new BitmapImage(new Uri("/image/update_enable.png", UriKind.Relative));
            imgUpdateDisable = new BitmapImage(new Uri("/image/update_disable.png", UriKind.Relative));

            imgSaveEnable = new BitmapImage( new Uri("/image/save_enable.png", UriKind.Relative));
            imgSaveDisable = new BitmapImage( new Uri("/image/save_disable.png", UriKind.Relative));

            iconEditEnable = new BitmapImage(new Uri("image/icon_edit.png", UriKind.Relative));
            iconEditDisable = new BitmapImage(new Uri("image/icon_edit_disable.png", UriKind.Relative));
            iconInfoEnable = new BitmapImage(new Uri("image/icon_info.png", UriKind.Relative));
            iconInfoDiasble = new BitmapImage(new Uri("image/icon_info_disable.png", UriKind.Relative));
            iconModifyEnable = new BitmapImage(new Uri("image/icon_modify.png", UriKind.Relative));
            iconModifyDisable = new BitmapImage(new Uri("image/icon_modify_disable.png", UriKind.Relative));
            iconDeleteEnable = new BitmapImage(new Uri("image/icon_delete.png", UriKind.Relative));
            iconDeleteDisable = new BitmapImage(new Uri("image/icon_delete_disable.png", UriKind.Relative));

            iconCopyEnable = new BitmapImage(new Uri("image/icon_copy.png", UriKind.Relative));
            iconCopyDisable = new BitmapImage(new Uri("image/icon_copy_disable.png", UriKind.Relative));
            iconMoveEnable = new BitmapImage(new Uri("image/icon_move.png", UriKind.Relative));
            iconMoveDisable = new BitmapImage(new Uri("image/icon_move_disable.png", UriKind.Relative));

            iconLockEnable = new BitmapImage(new Uri("image/icon_lock.png", UriKind.Relative));
            iconLockDisable = new BitmapImage(new Uri("image/icon_lock_disable.png", UriKind.Relative));

            iconDownEnable = new BitmapImage(new Uri("image/icon_download.png", UriKind.Relative));
            iconDownDisable = new BitmapImage(new Uri("image/icon_download_disable.png", UriKind.Relative));

            logger.Debug("============ LoadImage Ended ============");
        }

        /// <summary>
        /// Builds the initial title from the saved settings: Title, AppName and Version separated
        /// by spaces, then " - " and User. Example: Title T, AppName A, Version 3 and User U give
        /// "T A 3 - U". It then sets the server URLs and caches the stored credentials. Version and
        /// User are written by SecurityCompareDate and GetUserConfig, so the title shows their
        /// current values only if those ran first.
        /// </summary>
        private void LoadConfig()
        {
            logger.Debug("============ LoadConfig Started ============");

            StringBuilder sb = new StringBuilder();
            sb.Append(Properties.Settings.Default.Title);
            sb.Append(" ");
            sb.Append(Properties.Settings.Default.AppName);
            sb.Append(" ");
            sb.Append(Properties.Settings.Default.Version);
            sb.Append(" - ");
            sb.Append(Properties.Settings.Default.User);

            this.Title = sb.ToString();

            sb.Clear();

            SetServerURL();
            SetLicenseServerURL();
            SetUpdateServerURL();

            // The timestamp server URL depends on the saved link type, unlike the other three
            // URLs, which take no argument.
            string linkType = Properties.Settings.Default.LinkType;
            SetTimestampServerURL(linkType);

            //임시저장
            strUserId = Properties.Settings.Default.UserID;
            // The credentials are copied from settings into fields here, so later changes to those
            // settings are not seen until LoadConfig runs again.
            strUserPw = Properties.Settings.Default.Password;

            logger.Debug("============ LoadConfig Ended ============");
        }

        /// <summary>
        /// Replaces the title with the fixed product name and the saved user in parentheses, adding
        /// " - " and the note name when one is given. Example: user U and note N give "... (U) -
        /// N", while a null, empty or blank note name leaves the suffix off. Unlike LoadConfig, it
        /// does not use the Title, AppName or Version settings.
        /// </summary>
        private void SetWindowTitle(string noteName)
        {
            if (string.IsNullOrWhiteSpace(noteName))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("전자연구노트소프트웨어 i-Note PC v3.0");
                sb.Append(" (");
                sb.Append(Properties.Settings.Default.User);
                sb.Append(")");

                this.Title = sb.ToString();

                sb.Clear();
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("전자연구노트소프트웨어 i-Note PC v3.0");
                sb.Append(" (");
                sb.Append(Properties.Settings.Default.User);
                sb.Append(") - "+noteName);
                this.Title = sb.ToString();

                sb.Clear();
            }
        }

        /// <summary>
        /// Creates the ActiveX document viewer inside a WindowsFormsHost, stores both in axOffice
        /// and winHost, and adds the host to column 0 of mainGrid with the viewer's title bar and
        /// menu bar hidden. Returns false, after showing and logging the error, if either object
        /// cannot be constructed. Only construction is guarded, so exceptions in the later steps
        /// reach the caller.
        /// </summary>
        private bool LoadEditor()
        {
            logger.Debug("============ LoadEditor Started ============");

            try
            {
                axOffice = new AxOfficeViewer.AxOfficeViewer();
                winHost = new System.Windows.Forms.Integration.WindowsFormsHost();
            }
            catch(Exception e)
            {
                // The box shows the full exception text, including type and stack, not just the
                // message.
                MessageBox.Show("Editor load Failed.!! - "+e.ToString(), "Editor load error");
                logger.Error("Editor load Failed => " + e.Message);
                logger.Error("Editor load Failed => " + e.StackTrace);
                return false;
            }

            // Each call adds another host to mainGrid and overwrites the two fields, so calling it
            // twice leaves two hosts in column 0.
            winHost.Child = axOffice;
            mainGrid.Children.Add(winHost);
            Grid.SetColumn(winHost, 0);

            axOffice.Titlebar = false;
            axOffice.Menubar = false;

            logger.Debug("============ LoadEditor Ended ============");

            return true;
        }

        /// <summary>
        /// Shows a result dialog owned by this window and blocks until the user closes it; the
        /// dialog's result is not used.
        /// </summary>
        private void DrawResultMsgWindow(string title, string message)
        {
            ResultMsgWindow window = new ResultMsgWindow();
            window.Owner = this;
            window.SetData(title, message);
            window.ShowDialog();
        }

        /// <summary>
        /// Shows a Korean message box chosen by msgType. SERVER shows the status text, TIMESTAMP
        /// shows one fixed message, and LICENSECHK, DBSERVER, LICENSESERVER and UPDATE look up the
        /// code; any type not listed gets a generic error. Codes are matched by exact string
        /// equality, so they must be the zero-padded three-digit forms such as "004". A code like
        /// "4" or " 004" falls through to that type's catch-all message.
        /// </summary>
        private void DrawPopupMsg(string code, string status, int msgType = (int)MsgType.VALUE.WARNING)
        {
            if (msgType == (int)MsgType.VALUE.SERVER)
            {
                // Null, empty and blank values are checked first in each branch, so the Equals
                // calls below never run on null.
                if (string.IsNullOrWhiteSpace(status))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "서버 오류");
                }
                else
                {
                    MessageBox.Show("서버 오류가 발생하였습니다. [" + status + "]", "서버 오류");
                }
            }
            else if(msgType == (int)MsgType.VALUE.LICENSECHK)
            {
                // Codes 001 to 003 share one invalid-license message and 004 means expiry. Any
                // other non-blank code is reported as the license information being unverifiable,
                // asking the user to check the network or license server settings.
                if (string.IsNullOrWhiteSpace(code))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "서버 오류");
                }
                else if (code.Equals("001") || code.Equals("002") || code.Equals("003"))
                {
                    MessageBox.Show("라이선스 정보가 유효하지 않습니다.\n정상적인 라이선스로 재설치 후 사용하세요.", "라이선스 체크 오류");
                }
                else if (code.Equals("004"))
                {
                    MessageBox.Show("라이선스 기간이 만료되었습니다.\n연장라이선스 구매 후 연장된 라이선스키를 등록하세요.", "라이선스 체크 오류");
                }
                else
                {
                    MessageBox.Show("프로그램의 라이선스 정보를 확인 할 수 없습니다.\n네트워크 상태 또는 라이선스 서버정보를 확인하세요.", "라이선스 체크 오류");
                }
            }
            else if (msgType == (int)MsgType.VALUE.DBSERVER)
            {
                // Each known database-server code from 000 to 016 has its own message with the
                // code in brackets; unknown codes are shown as 999.
                if (string.IsNullOrWhiteSpace(code))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "서버 오류");
                }
                else if (code.Equals("000"))
                {
                    MessageBox.Show("[000] 알수 없는 오류가 발생하였습니다.", "서버 오류");
                }
                else if (code.Equals("001"))
                {
                    MessageBox.Show("[001] 로그인에 실패하였습니다.\n아이디, 비밀번호를 확인해 주세요.", "서버 오류");
                }
                else if (code.Equals("002"))
                {
                    MessageBox.Show("[002] 중복된 연구노트 ID입니다.", "서버 오류");
                }
                else if (code.Equals("003"))
                {
                    MessageBox.Show("[003] 연구과제가 존재하지 않습니다.", "서버 오류");
                }
                else if (code.Equals("004"))
                {
                    MessageBox.Show("[004] Date Date String Parsing 에러", "서버 오류");
                }
                else if (code.Equals("005"))
                {
                    MessageBox.Show("[005] 연구노트가 존재하지 않습니다.", "서버 오류");
                }
                else if (code.Equals("006"))
                {
                    MessageBox.Show("[006] 사용자가 존재하지 않습니다.", "서버 오류");
                }
                else if (code.Equals("007"))
                {
                    MessageBox.Show("[007] 저장소자가 존재하지 않습니다.", "서버 오류");
                }
                else if (code.Equals("008"))
                {
                    MessageBox.Show("[008] 패스워드가 일치하지 않습니다.", "서버 오류");
                }
                else if (code.Equals("009"))
                {
                    MessageBox.Show("[009] 저장소 접근 권한이 없습니다.", "서버 오류");
                }
                else if (code.Equals("010"))
                {
                    MessageBox.Show("[010] 잠금 처리되어 있습니다.", "서버 오류");
                }
                else if (code.Equals("011"))
                {
                    MessageBox.Show("[011] 잠금 권한이 없습니다.", "서버 오류");
                }
                else if (code.Equals("012"))
                {
                    MessageBox.Show("[012] 잠금 처리가 되어 있습니다.\n잠금 해제 후 수정하세요.", "서버 오류");
                }
                else if (code.Equals("013"))
                {
                    MessageBox.Show("[013] 중복되는 코드입니다.", "서버 오류");
                }
                else if (code.Equals("014"))
                {
                    MessageBox.Show("[014] 사용자에게 할당된 저장소가 없습니다.", "서버 오류");
                }
                else if (code.Equals("015"))
                {
                    MessageBox.Show("[015] 파일이 존재하지 않습니다.", "서버 오류");
                }
                else if (code.Equals("016"))
                {
                    MessageBox.Show("[016] 아이디가 존재하지 않습니다..", "서버 오류");
                }
                else
                {
                    MessageBox.Show("[999] 서버 오류가 발생하였습니다.", "서버 오류");
                }
            }
            else if(msgType == (int)MsgType.VALUE.LICENSESERVER)
            {
                // License-server codes 000 to 009 each have their own message; unknown codes are
                // shown as 999.
                if (string.IsNullOrWhiteSpace(code))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "라이선스 오류");
                }
                else if (code.Equals("000"))
                {
                    MessageBox.Show("[000] 서버 오류가 발생하였습니다.", "라이선스 오류");
                }
                else if (code.Equals("001"))
                {
                    MessageBox.Show("[001] 접속 허용이 거부되었습니다.", "라이선스 오류");
                }
                else if (code.Equals("002"))
                {
                    MessageBox.Show("[002] 라이선스키가 맞지 않습니다. \n확인 후 다시 입력하세요.", "라이선스 오류");
                }
                else if (code.Equals("003"))
                {
                    MessageBox.Show("[003] 라이선스키가 사용중이 아닙니다.", "라이선스 오류");
                }
                else if (code.Equals("004"))
                {
                    MessageBox.Show("[004] 라이선스 기간이 만료되었습니다.", "라이선스 오류");
                }
                else if (code.Equals("005"))
                {
                    MessageBox.Show("[005] 라이선스 유효기간 시작일이 도래하지 않았습니다.", "라이선스 오류");
                }
                else if (code.Equals("006"))
                {
                    MessageBox.Show("[006] 사용자정보가 맞지 않거나, 이미 사용중인 라이선스키입니다.\n확인 후 다시 입력하세요", "라이선스 오류");
                }
                else if (code.Equals("007"))
                {
                    MessageBox.Show("[007] 제품 설치 정보가 존재하지 않습니다\n신규 설치로 진행하세요.", "라이선스 오류");
                }
                else if (code.Equals("008"))
                {
                    MessageBox.Show("[008] 라이선스 사용자가 일치하지 않습니다.", "라이선스 오류");
                }
                else if (code.Equals("009"))
                {
                    MessageBox.Show("[009] MAC Address가 일치하지 않습니다.", "라이선스 오류");
                }
                else
                {
                    MessageBox.Show("[999] 서버 오류가 발생하였습니다.", "라이선스 오류");
                }
            }
            else if(msgType == (int)MsgType.VALUE.TIMESTAMP)
            {
                // Timestamp errors ignore both code and status.
                MessageBox.Show("[001] 시점 인증 처리중 오류가 발생하였습니다.", "시점인증 오류");
            }
            else if(msgType == (int)MsgType.VALUE.UPDATE)
            {
                if (string.IsNullOrWhiteSpace(code))
                {
                    MessageBox.Show("서버 오류가 발생하였습니다.", "업데이트 오류");
                }
                else if (code.Equals("000"))
                {
                    MessageBox.Show("[000] 서버 오류가 발생하였습니다.", "업데이트 오류");
                }
                else if (code.Equals("001"))
                {
                    MessageBox.Show("[001] 현재 버전을 찾을수 없습니다.", "업데이트 오류");
                }
                else if (code.Equals("002"))
                {
                    MessageBox.Show("[002] 업데이트 파일을 찾을수 없습니다.", "업데이트 오류");
                }
                else if (code.Equals("003"))
                {
                    MessageBox.Show("[003] 해당 업데이트를 찾을수 없습니다.", "업데이트 오류");
                }
                else
                {
                    // For an unrecognised update code, the shared msgWindow is also given a
                    // task-type message before the box is shown.
                    msgWindow.SetMessage("오류가 발생하였습니다.", "관리자에게 문의하세요.","",(int)MsgType.VALUE.TASK);
                    MessageBox.Show("오류가 발생하였습니다.", "업데이트 오류");
                }
            }
            else
            {
                MessageBox.Show("오류가 발생하였습니다.", "오류");
            }
        }
    }
}
