/*
 * Keeps signer and inspector settings, converts Office files to PDF through COM automation, builds
 * server URLs from application settings, and exchanges JSON requests with the app, license and
 * update servers. Each public or UI-facing request method wraps a private getRequest helper that
 * posts through web.getWebRequestJSON. Each helper returns 1 on success, 2 when the server answers
 * with an F or non-S result, and -1 when the reply is empty or any step throws. Failure details go
 * into the shared fields strErrorCode (from the reply's errorCode) or strStatusCode (from
 * web.getStatusCode), and callers read them to choose a message or return code. The request URLs
 * come from strServerUrl, strLsServerUrl and strUpServerUrl, which the Set...URL methods fill from
 * settings. Update checks run their request on a new thread and return to the dispatcher thread
 * before opening any window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using log4net;

namespace iNotePC_v3
{
    public partial class MainWindow : Window
    {
        #region SetData
        /// <summary>
        /// 서명자 인덱스 설정
        /// </summary>
        /// <param name="password"></param>
        /// <param name="fileid"></param>
        public void SetSigner(string password, string fileid)
        {
            // The method name is read by reflection at run time, so the start and end log lines
            // name whichever method they sit in without a hard-coded string.
            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Started ============");

            // Null, empty or whitespace-only input is stored as an empty string, so the saved
            // signer info never holds null or blanks.
            if (!string.IsNullOrWhiteSpace(password))
                CurrentUserInfo.SignPassword = password;
            else
                CurrentUserInfo.SignPassword = "";

            if (!string.IsNullOrWhiteSpace(fileid))
                CurrentUserInfo.SignFid = fileid;
            else
                CurrentUserInfo.SignFid = "";

            // The signer values are written first and the user record is then read back by user
            // name, so CurrentUserInfo holds what db has after the update.
            db.UpdateSignerInfo(CurrentUserInfo);
            db.SelectUserInfo(ref CurrentUserInfo, CurrentUserInfo.UserName);

            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Ended ============");
        }

        /// <summary>
        /// 판검사 인덱스 설정
        /// </summary>
        /// <param name="password"></param>
        /// <param name="fileid"></param>
        public void SetInspector(string password, string fileid)
        {
            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Started ============");

            // Same normalization as in SetSigner: a blank or null password or file id becomes an
            // empty string.
            if (!string.IsNullOrWhiteSpace(password))
                CurrentInspectorInfo.Password = password;
            else
                CurrentInspectorInfo.Password = "";

            if (!string.IsNullOrWhiteSpace(fileid))
                CurrentInspectorInfo.FileId = fileid;
            else
                CurrentInspectorInfo.FileId = "";

            // Unlike SetSigner, the inspector record is only written; CurrentInspectorInfo is not
            // reloaded from db afterwards.
            db.UpdateInspectorInfo(CurrentInspectorInfo);

            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Ended ============");
        }

        /// <summary>
        /// 선택된 기록물 데이터 Get
        /// </summary>
        /// <param name="noteinfo"></param>
        /// <param name="fileinfo"></param>
        /// <param name="noteid"></param>
        /// <returns></returns>
        private bool GetNoteInfo(ref StructNoteInfo noteinfo, ref StructFileInfo fileinfo, string noteid)
        {
            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Started ===========");
            logger.Debug("noteid =====> " + noteid);

            // Starts false, so a throw from the note lookup reports failure to the caller.
            bool result = false;

            // The order matters: the file lookup takes noteinfo.PreserveFile, which only the note
            // lookup before it fills. The returned flag comes from the note lookup alone; the file
            // lookup's outcome does not change it.
            try
            {
                //기록물 정보 요청
                result = db.SelectNoteInfo(ref noteinfo, noteid);
                //기록물파일 정보 요청
                db.SelectFileInfo(ref fileinfo, noteinfo.PreserveFile);
            }
            catch(Exception e)
            {
                // Exceptions are logged with message and stack trace and not rethrown, so the
                // caller only sees the boolean.
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Ended ============");

            return result;
        }

        //Excel, Word, Powerpoint to PDF
        /// <summary>
        /// 보존용 파일 변환
        /// </summary>
        /// <param name="noteType"></param>
        /// <param name="srcPath"></param>
        /// <param name="tgtPath"></param>
        /// <returns></returns>
        private bool ConvertToPdf(string noteType, string srcPath, string tgtPath)
        {
            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Started ============");

            try
            {
                // noteType picks the Office application: e selects Excel, w selects Word, and any
                // other value, including an unknown letter, goes to PowerPoint.
                if (noteType.Equals("e"))
                {
                    // The COM references start as null so the finally block can tell which objects
                    // were created before a failure.
                    Excel.Application pExcel = null;
                    Excel.Workbook pWorkbook = null;

                    try
                    {
                        pExcel = new Excel.Application();
                        pWorkbook = pExcel.Workbooks.Open(srcPath);

                        // Writes the workbook as a PDF to tgtPath.
                        pWorkbook.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, tgtPath);
                    }
                    catch (Exception e)
                    {
                        // A conversion failure is shown to the user and logged, and the method
                        // returns false; the finally block still runs and shuts Excel down.
                        MessageBox.Show("Excel to Pdf 변환에 실패하였습니다. - [" + e.Message + "]", "파일 변환 오류");
                        logger.Error("Excel convert to PDF failed!!", e);

                        return false;
                    }
                    finally
                    {
                        // Cleanup order matters: the workbook is closed before Excel quits, and
                        // both references go to ReleaseComObject only after the Office calls are
                        // done with them.
                        if (pWorkbook != null)
                            pWorkbook.Close();

                        if (pExcel != null)
                            pExcel.Quit();

                        ReleaseComObject(pWorkbook);
                        ReleaseComObject(pExcel);
                    }



                }
                else if (noteType.Equals("w"))
                {
                    Microsoft.Office.Interop.Word.Application wApplication = null;
                    Microsoft.Office.Interop.Word.Document wDocument = null;

                    try
                    {
                        // A new Word instance is started for each conversion and shut down again
                        // in the finally block.
                        wApplication = new Microsoft.Office.Interop.Word.Application();
                        Microsoft.Office.Interop.Word.Documents docs = wApplication.Documents;
                        wDocument = docs.Add();
                        Microsoft.Office.Interop.Word.Documents docs2 = wApplication.Documents;
                        wDocument = docs2.Open(srcPath);
                        wDocument.ExportAsFixedFormat(tgtPath, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF);
                    }
                    catch (Exception e)
                    {
                        // Same failure handling as the Excel branch: message box, log entry,
                        // false, then cleanup.
                        MessageBox.Show("Word to Pdf 변환에 실패하였습니다. - [" + e.Message + "]", "파일 변환 오류");
                        logger.Error("Word convert to PDF failed!!", e);

                        return false;
                    }
                    finally
                    {
                        // The document is closed before Word quits, and the references are
                        // released last, once neither is used again.
                        if (wDocument != null)
                            wDocument.Close();

                        if (wApplication != null)
                            wApplication.Quit();

                        ReleaseComObject(wDocument);
                        ReleaseComObject(wApplication);
                    }
                }
                else
                {
                    PowerPoint.Application pApplication = null;
                    PowerPoint.Presentation pPresentation = null;

                    try
                    {
                        pApplication = new PowerPoint.Application();
                        // The three msoFalse arguments open the presentation as not read-only, not
                        // untitled and without a window, so no PowerPoint window appears during
                        // the conversion.
                        pPresentation = pApplication.Presentations.Open(srcPath, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
                        // Exports all slides at screen quality, without frames or hidden slides;
                        // document properties are left out, IRM settings and structure tags are
                        // kept, missing fonts are bitmapped, and PDF/A output is off.
                        pPresentation.ExportAsFixedFormat(tgtPath, PowerPoint.PpFixedFormatType.ppFixedFormatTypePDF,
                            PowerPoint.PpFixedFormatIntent.ppFixedFormatIntentScreen, MsoTriState.msoFalse,
                            PowerPoint.PpPrintHandoutOrder.ppPrintHandoutVerticalFirst,
                            PowerPoint.PpPrintOutputType.ppPrintOutputSlides, MsoTriState.msoFalse, null,
                            PowerPoint.PpPrintRangeType.ppPrintAll, string.Empty, false, true, true, true, false, Type.Missing);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Ppt to Pdf 변환에 실패하였습니다. - [" + e.Message + "]", "파일 변환 오류");
                        logger.Error("Powerpoint convert to PDF failed!!", e);

                        return false;
                    }
                    finally
                    {
                        if (pPresentation != null)
                            pPresentation.Close();

                        // PowerPoint is quit only when no presentations remain open in that
                        // application object, so presentations open elsewhere in the same instance
                        // keep it running.
                        if (pApplication != null && pApplication.Presentations.Count == 0)
                            pApplication.Quit();

                        ReleaseComObject(pPresentation);
                        ReleaseComObject(pApplication);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Ended ============");

            return true;
        }

        /// <summary>
        /// 파일 잠김 여부를 리턴
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="secondToWait"></param>
        /// <returns></returns>
        public bool IsFileLocked(string filePath, int secondToWait)
        {
            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Started ============");

            // The loop starts as locked so it runs at least once; i counts the one-second waits
            // done so far.
            bool isLocked = true;
            int i = 0;

            // secondToWait is the number of attempts, one second apart; 0 means retry without
            // waiting until the file opens or fails for a reason other than locking. For example,
            // 3 gives at most three attempts, about three seconds in all, before the method
            // reports locked.
            while (isLocked && ((i < secondToWait) || (secondToWait == 0)))
            {
                // Only IOException is handled here; any other exception from File.Open, such as an
                // access-denied error, leaves the method to the caller.
                try
                {
                    // The probe opens the file with the default exclusive sharing and disposes it
                    // at once; success means no other handle blocks it, so the method returns
                    // false right away.
                    using (File.Open(filePath, FileMode.Open)) { }
                    return false;
                }
                catch (IOException e)
                {
                    // The low 16 bits of the HRESULT hold the Win32 error code; 32 is a sharing
                    // violation and 33 a lock violation, the only two treated as locked. Any other
                    // IOException, such as a missing file, ends the loop with isLocked false.
                    var errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                    isLocked = errorCode == 32 || errorCode == 33;
                    if (secondToWait != 0)
                    {
                        // Waits one second between attempts; with secondToWait 0 there is no wait
                        // and i never advances.
                        new ManualResetEvent(false).WaitOne(1000);
                        i++;
                    }
                }
            }

            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Ended ============");

            return isLocked;
        }

        /// <summary>
        /// 요청 페이지의 서버 URL을 설정
        /// </summary>
        public void SetServerURL()
        {
            strServerPort = Properties.Settings.Default.ServerPort;
            strServerUrl = "http://" + Properties.Settings.Default.ServerIP + ":" + strServerPort;

            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ServerIP))
                strServerUrl = "";

            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ServerPort))
                strServerUrl = "";
        }

        /// <summary>
        /// 인증서버 URL을 설정
        /// </summary>
        public void SetLicenseServerURL()
        {
            // Same pattern for the license server that the verify requests use; a blank
            // ls_ServerIP or ls_ServerPort leaves strLsServerUrl empty.
            strLsServerUrl = "http://" + Properties.Settings.Default.ls_ServerIP + ":" + Properties.Settings.Default.ls_ServerPort;

            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ls_ServerIP))
                strLsServerUrl = "";

            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ls_ServerPort))
                strLsServerUrl = "";
        }

        /// <summary>
        /// 업데이트 서버 URL을 설정
        /// </summary>
        public void SetUpdateServerURL()
        {
            // Update server address used by getRequestUpdateApplication; it is emptied when either
            // setting is blank.
            strUpServerUrl = "http://" + Properties.Settings.Default.up_ServerIP + ":" + Properties.Settings.Default.up_ServerPort;

            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.up_ServerIP))
                strUpServerUrl = "";

            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.up_ServerPort))
                strUpServerUrl = "";
        }

        /// <summary>
        /// 타임스탬프 서버 URL을 설정
        /// </summary>
        public void SetTimestampServerURL(string linkType)
        {
            // linkType 0 selects the separate timestamp server settings; any other value points
            // timestamp requests at the main server's IP and port. A null linkType throws here.
            if (linkType.Equals("0"))
            {
                strTsServerUrl = "http://" + Properties.Settings.Default.ts_ServerIP + ":" + Properties.Settings.Default.ts_ServerPort;

                if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ts_ServerIP))
                    strTsServerUrl = "";

                if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ts_ServerPort))
                    strTsServerUrl = "";
            }
            else
            {
                strTsServerUrl = "http://" + Properties.Settings.Default.ServerIP + ":" + Properties.Settings.Default.ServerPort;

                if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ServerIP))
                    strTsServerUrl = "";

                if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ServerPort))
                    strTsServerUrl = "";
            }
        }

        /// <summary>
        /// 로그인한 사용자 계정 정보를 저장
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pw"></param>
        public void SetUserInfo(string id, string pw)
        {
            // Keeps the login credentials in memory only, for later reads through GetUserId and
            // GetUserPw.
            strUserId = id;
            strUserPw = pw;
        }

        /// <summary>
        /// 로그인한 사용자 아이디 값을 리턴
        /// </summary>
        /// <returns></returns>
        public string GetUserId()
        {
            return strUserId;
        }
        /// <summary>
        /// 로그인한 사용자 비밀번호 값을 리턴
        /// </summary>
        /// <returns></returns>
        public string GetUserPw()
        {
            return strUserPw;
        }

        /// <summary>
        /// MAC 주소를 리턴
        /// </summary>
        /// <returns></returns>
        private static string GetMacAddress()
        {
            // Takes the physical address of the first interface in the list the system returns, as
            // an unseparated run of hex digits.
            return NetworkInterface.GetAllNetworkInterfaces()[0].GetPhysicalAddress().ToString();
        }

        /// <summary>
        /// MAC 주소 형식으로 변환
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetMacFormat(string str)
        {
            // Puts a dash before each character at an even index after the first pair, turning a
            // digit run into dash-separated pairs. For A1B2C3, indexes 0 and 1 give A1; at index 2
            // the builder is non-empty and 3 is odd, so a dash goes first, ending as A1-B2-C3. An
            // empty string stays empty, and an odd length leaves one character after the last
            // dash.
            StringBuilder builder = new StringBuilder();
            char[] chars = str.ToCharArray();

            for (int i = 0; i < chars.Length; i++)
            {
                if (builder.Length > 0 && (i + 1) % 2 != 0)
                    builder.Append("-");

                builder.Append(chars[i].ToString());
            }

            return builder.ToString();
        }
        #endregion

        #region Http Server Request
        /// <summary>
        /// 서버 상태 확인
        /// </summary>
        /// <returns></returns>
        public int CheckServerStatus()
        {
            // Folds the helper's three outcomes into two: 1 when the server answers S, and 2 for
            // both a server failure and a missing or broken reply.
            if (getRequestCheckServerStatus() != 1)
                return 2;

            return 1;
        }

        /// <summary>
        /// Returns 1 when the result field is S, 2 with strErrorCode set when it is anything else,
        /// and -1 with strStatusCode from web when the reply is empty or any step throws, including
        /// a reply without a result field.
        /// </summary>
        private int getRequestCheckServerStatus()
        {
            try
            {
                // The check endpoint is called with an empty body.
                string strResult = web.getWebRequestJSON(strServerUrl + "/app/auth/check.do", "", true);

                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject job = JObject.Parse(strResult);

                    if (!job["result"].ToString().Equals("S"))
                    {
                        strErrorCode = job["errorCode"].ToString();

                        logger.Error("Request Check Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();

                    logger.Error("Request Check Server Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }
            }
            catch(Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);

                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// 계정 확인
        /// </summary>
        /// <param name="id"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public int CheckAccount(string id, string password)
        {
            // After a failure the code in strErrorCode picks the result: 008 gives 2, 016 gives 3,
            // and any other code gives 4. The helper writes strErrorCode only when the server
            // answers with a failure, so after a network failure it still holds what an earlier
            // call left there.
            if (getRequestCheckAccount(id, password) != 1)
            {
                if(strErrorCode.Equals("008"))
                    return 2;
                else if(strErrorCode.Equals("016"))
                    return 3;

                return 4;
            }

            return 1;
        }

        private int getRequestCheckAccount(string id, string password)
        {
            try
            {
                // The id and password are sent as one JSON object to the account endpoint; results
                // follow the same 1, 2 and -1 scheme as the server check.
                JObject postJson = new JObject();
                postJson.Add("id", id);
                postJson.Add("password", password);

                string strResult = web.getWebRequestJSON(strServerUrl + "/app/auth/account.do", postJson.ToString(), true);

                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject job = JObject.Parse(strResult);

                    if (!job["result"].ToString().Equals("S"))
                    {
                        strErrorCode = job["errorCode"].ToString();

                        logger.Error("Request Check Account Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();

                    logger.Error("Request Check Account Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);

                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }
        #endregion

        #region NEW
        /// <summary>
        /// 라이선스 정보 등록
        /// </summary>
        /// <param name="window"></param>
        public void SendLicenseKey(ProductInfoWindow window)
        {
            // The product window is closed before the request, so the message window below appears
            // on its own over the main window.
            window.Close();

            // Cleared first, so strErrorCode holds only what this registration sets.
            strErrorCode = string.Empty;

            // Registers licenseKey and appEndDate, which the certificate and renewal helpers fill,
            // with the main server. SetData(false) or SetData(true) tells the message window
            // whether registration failed or succeeded, and ShowDialog blocks until the user
            // closes it.
            if (getRequestRegistLicenseKey(licenseKey, appEndDate) != 1)
            {
                LicenseMsgWindow licenseMsgWindow = new LicenseMsgWindow();
                licenseMsgWindow.Owner = this;
                licenseMsgWindow.SetData(false);
                licenseMsgWindow.ShowDialog();

                return;
            }
            else
            {
                LicenseMsgWindow licenseMsgWindow = new LicenseMsgWindow();
                licenseMsgWindow.Owner = this;
                licenseMsgWindow.SetData(true);
                licenseMsgWindow.ShowDialog();

                return;
            }
        }

        /// <summary>
        /// 업데이트 수동 확인
        /// </summary>
        private void CheckUpdateApplication()
        {
            int iResult = 0;

            try
            {
                // The request runs on a new thread so the UI stays responsive; iResult is captured
                // by the lambda and written there.
                Thread thread = new Thread(() =>
                {
                    iResult = getRequestUpdateApplication();

                    if (iResult != 1)
                    {
                        // On failure every cached update field is reset, so no stale version, date
                        // or count from an earlier check stays behind.
                        this.appNextVersion = string.Empty;
                        this.appNextDate = string.Empty;
                        this.appNextId = string.Empty;
                        this.appRestCount = string.Empty;
                        this.RestCount = 0;
                        this.appNextDescription = string.Empty;
                        this.appFinalVersion = string.Empty;
                        this.appFinalRegDate = string.Empty;

                        // Windows must be created on the dispatcher's thread, so the popup goes
                        // through Dispatcher.Invoke; DrawPopupMsg receives the stored error and
                        // status codes along with 6.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            DrawPopupMsg(strErrorCode, strStatusCode, 6);
                        }));

                        return;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            // A non-blank appNextDate selects SetData(true, ...) and a blank one
                            // SetData(false, ...); the remaining arguments are the current and
                            // final version details in both cases.
                            if (!string.IsNullOrWhiteSpace(appNextDate))
                            {
                                UpdateWindow window = new UpdateWindow();
                                window.Owner = this;
                                window.SetData(true, appVersion, appVersionDate, appFinalVersion, appFinalRegDate, appNextDescription);
                                window.ShowDialog();
                            }
                            else
                            {
                                UpdateWindow window = new UpdateWindow();
                                window.Owner = this;
                                window.SetData(false, appVersion, appVersionDate, appFinalVersion, appFinalRegDate, appNextDescription);
                                window.ShowDialog();
                            }
                        }));

                        return;
                    }
                    
                });
                thread.Start();
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            return;
        }

        /// <summary>
        /// 업데이트 자동 확인
        /// </summary>
        private void StartUpdateApplication()
        {
            int iResult = 0;

            try
            {
                // Same request as the manual check, but a failure only clears the cached fields
                // and shows nothing to the user.
                Thread thread = new Thread(() =>
                {
                    iResult = getRequestUpdateApplication();

                    if (iResult != 1)
                    {
                        this.appNextVersion = string.Empty;
                        this.appNextDate = string.Empty;
                        this.appNextId = string.Empty;
                        this.appRestCount = string.Empty;
                        this.RestCount = 0;
                        this.appNextDescription = string.Empty;
                        this.appFinalVersion = string.Empty;
                        this.appFinalRegDate = string.Empty;

                        return;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                        {
                            // The alarm window appears only when the server reported a non-blank
                            // next version.
                            if (!string.IsNullOrWhiteSpace(appNextVersion))
                            {
                                UpdateAlarmWindow alarmWindow = new UpdateAlarmWindow();
                                alarmWindow.SetData(appNextVersion);
                                alarmWindow.Owner = this;
                                alarmWindow.ShowDialog();
                            }
                        }));
                    }
                });
                thread.Start();
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            return;
        }
        #endregion

        #region Http Product Request
        private int getRequestUpdateApplication()
        {
            try
            {
                JObject postJson = new JObject();

                // The installed version comes from the registry and is posted with the license key
                // and a null updateId.
                string version = RegistryClass.ReadRegistry("201");

                postJson.Add("licenseKey", licenseKey);
                postJson.Add("version", version);
                postJson.Add("updateId", null);

                string strResult = web.getWebRequestJSON(strUpServerUrl + "/app/update.do", postJson.ToString(), true);

                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject job = JObject.Parse(strResult);

                    string rpString = job["result"].ToString();
                    // On S the reply fields are cached on the window. restCount must parse as an
                    // integer; otherwise int.Parse throws after the fields before it were already
                    // set, and the method returns -1. A result other than S or F falls through to
                    // 1 with the cached fields unchanged.
                    if(rpString.Equals("S"))
                    {
                        this.appNextVersion = job["nextVersion"].ToString();
                        this.appNextId = job["nextId"].ToString();
                        this.appRestCount = job["restCount"].ToString();
                        this.appNextDate = job["nextRegDate"].ToString();
                        this.RestCount = int.Parse(this.appRestCount);
                        this.appNextDescription = job["nextDescription"].ToString();

                        this.appFinalVersion = job["finalVersion"].ToString();
                        this.appFinalRegDate = job["finalRegDate"].ToString();
                    }
                    else if(rpString.Equals("F"))
                    {
                        strErrorCode = job["errorCode"].ToString();

                        logger.Error("Request New Content Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();

                    logger.Error("Request New Content Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }
                
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);

                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// 라이선스 확인
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool VerifyLicense(string key)
        {
            try
            {
                logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Started ============");

                // Reuses the renewal request, so a successful check also rewrites the stored
                // license values and shows the renewal message window. Any failure or exception
                // gives false.
                if (getRequestUpdateLicenseKey(key, Properties.Settings.Default.User, strMacAddress) != 1)
                {
                    logger.Error("VerifyLicense License failed!!");
                    return false;
                }
            }
            catch(Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);

                return false;
            }

            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Ended ============");

            return true;
        }

        /// <summary>
        /// 라이선스 인증
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string CertificateLicense(LicenseCertificationWindow window, string user, string  company, string type, string key)
        {
            // Returns success when certification succeeds, otherwise the content of strErrorCode,
            // which a network failure leaves unchanged because only a server failure writes it.
            string reVal = "";

            try
            {
                logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Started ============");
                logger.Debug("user =====> " + user);
                logger.Debug("company =====> " + company);
                logger.Debug("type =====> " + type);

                if (getRequestCertificateLicenseKey(key, user, company, type, strMacAddress) != 1)
                {
                    logger.Error("Update License failed!!");
                    reVal = strErrorCode;
                }
                else
                {
                    // On success the certification window is closed, then user and inspector
                    // settings are reloaded and the menu buttons rebuilt before the result message
                    // is shown.
                    window.Close();

                    GetUserConfig();
                    GetInspectorConfig();
                    SetMenuButton();

                    DrawResultMsgWindow("제품 인증 완료", "제품이 정상적으로 인증되었습니다.");

                    reVal = "success";
                }
            }
            catch(Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);

                reVal = strErrorCode;
            }

            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Ended ============");

            return reVal;
        }

        private int getRequestCertificateLicenseKey(string key, string name, string company, string type, string macaddr)
        {
            try
            {
                JObject postJson = new JObject();

                // verifyType comes from the caller here, unlike the renewal helper, which always
                // sends W.
                postJson.Add("verifyType", type);
                postJson.Add("licenseKey", key);
                postJson.Add("userName", name);
                postJson.Add("organization", company);
                postJson.Add("mac", macaddr);
                string strResult = web.getWebRequestJSON(strLsServerUrl + "/app/verify.do", postJson.ToString(), true);

                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject job = JObject.Parse(strResult);

                    string rsString = job["result"].ToString();
                    if (rsString.Equals("S"))
                    {
                        string startDate = job["startDate"].ToString();
                        string endDate = job["endDate"].ToString();

                        // Dates arrive as eight digits in yyyyMMdd order and are cut by position
                        // into yyyy-MM-dd; a shorter value throws, which the catch turns into -1.
                        appStartDate = startDate.Substring(0, 4) + "-" + startDate.Substring(4, 2) + "-" + startDate.Substring(6, 2);
                        appEndDate = endDate.Substring(0, 4) + "-" + endDate.Substring(4, 2) + "-" + endDate.Substring(6, 2);

                        appType = job["licenseType"].ToString();
                        appYear = job["licensePeriod"].ToString();
                        appCompany = company;
                        licenseKey = key;

                        // License type R makes the app read-only and any other type writable; the
                        // app is unlocked in both cases.
                        if (appType.Equals("R"))
                            isReadOnly = true;
                        else
                            isReadOnly = false;

                        isAppLocked = false;

                        // The start date, end date, today's date and license type are encrypted
                        // through des before going to the registry, while user name, company, key
                        // and the fixed version values are written as plain strings.
                        string result = des.result(DesClass.DesType.Encrypt, startDate);
                        RegistryClass.WriteRegistry("100", result);
                        result = des.result(DesClass.DesType.Encrypt, endDate);
                        RegistryClass.WriteRegistry("101", result);
                        result = des.result(DesClass.DesType.Encrypt, DateTime.Now.ToString("yyyyMMdd"));
                        RegistryClass.WriteRegistry("102", result);

                        RegistryClass.WriteRegistry("200", name);
                        RegistryClass.WriteRegistry("201", "v3.0.0");
                        result = des.result(DesClass.DesType.Encrypt, appType);
                        RegistryClass.WriteRegistry("202", result);
                        RegistryClass.WriteRegistry("203", appCompany);
                        RegistryClass.WriteRegistry("204", "20200306");
                        RegistryClass.WriteRegistry("301", key);

                        // Removes the UserName, Company and Type values; the name, company and
                        // type now sit under the numbered keys written above.
                        RegistryClass.DeleteRegistry("UserName");
                        RegistryClass.DeleteRegistry("Company");
                        RegistryClass.DeleteRegistry("Type");

                        // The fixed version and version date go into both the window fields and
                        // the settings, and Save persists them together with the company.
                        appVersion = Properties.Settings.Default.Version = "v3.0.0";
                        appVersionDate = Properties.Settings.Default.VersionDate = "2020-03-06";

                        Properties.Settings.Default.Company = appCompany;
                        Properties.Settings.Default.Save();
                    }
                    else if(rsString.Equals("F"))
                    {
                        strErrorCode = job["errorCode"].ToString();

                        logger.Error("Request Certificate Product fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();

                    logger.Error("Request Certificate Product Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);

                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// 라이선스 갱신
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public void UpdateLicense(ProductInfoWindow window, string key)
        {
            try
            {
                logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Started ============");

                // On failure DrawPopupMsg gets the stored error and status codes with 4; on
                // success the product window is refreshed with the dates and type the helper just
                // cached.
                if (getRequestUpdateLicenseKey(key, Properties.Settings.Default.User, strMacAddress) != 1)
                {
                    logger.Error("Update License failed!!");
                    DrawPopupMsg(strErrorCode, strStatusCode, 4);
                }
                else
                {
                    licenseKey = key;
                    window.SetData(appStartDate, appEndDate, licenseKey, appType);
                }
            }
            catch(Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }

            logger.Debug("============ " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " Ended ============");
        }

        private int getRequestUpdateLicenseKey(string key, string name, string macaddr)
        {
            try
            {
                JObject postJson = new JObject();

                // Renewal always sends verifyType W and takes the organization from appCompany,
                // cached by certification, rather than from a caller argument.
                postJson.Add("verifyType", "W");
                postJson.Add("licenseKey", key);
                postJson.Add("userName", name);
                postJson.Add("organization", appCompany);
                postJson.Add("mac", macaddr);
                string strResult = web.getWebRequestJSON(strLsServerUrl + "/app/verify.do", postJson.ToString(), true);

                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject job = JObject.Parse(strResult);

                    string rsString = job["result"].ToString();

                    if (rsString.Equals("S"))
                    {
                        string startDate = job["startDate"].ToString();
                        string endDate = job["endDate"].ToString();

                        appStartDate = startDate.Substring(0, 4) + "-" + startDate.Substring(4, 2) + "-" + startDate.Substring(6, 2);
                        appEndDate = endDate.Substring(0, 4) + "-" + endDate.Substring(4, 2) + "-" + endDate.Substring(6, 2);
                        appType = job["licenseType"].ToString();
                        appYear = job["licensePeriod"].ToString();

                        // Only the dates, type and key are rewritten here; the name, company and
                        // version entries keep the values certification wrote.
                        string result = des.result(DesClass.DesType.Encrypt, startDate);
                        RegistryClass.WriteRegistry("100", result);
                        result = des.result(DesClass.DesType.Encrypt, endDate);
                        RegistryClass.WriteRegistry("101", result);
                        result = des.result(DesClass.DesType.Encrypt, appType);
                        RegistryClass.WriteRegistry("202", result);
                        RegistryClass.WriteRegistry("301", key);

                        // The success message is shown from inside the helper, so every caller
                        // that gets 1 back has already displayed it.
                        DrawResultMsgWindow("라이선스 갱신 완료", "라이선스가 정상적으로 갱신되었습니다.");
                    }
                    else if (rsString.Equals("F"))
                    {
                        strErrorCode = job["errorCode"].ToString();

                        logger.Error("Request New Content Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();

                    logger.Error("Request New Content Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);

                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        private int getRequestRegistLicenseKey(string key, string endDate)
        {
            try
            {
                JObject postJson = new JObject();

                postJson.Add("licenseKey", key);
                postJson.Add("endDate", endDate);
                // Posts to the main server rather than the license server, with false as the third
                // argument where the other requests pass true.
                string strResult = web.getWebRequestJSON(strServerUrl + "/app/info/license.do", postJson.ToString(), false);

                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject job = JObject.Parse(strResult);

                    string rsString = job["result"].ToString();

                    // An S reply needs no further handling; only F sets strErrorCode and returns
                    // 2, and any other result also ends with 1.
                    if (rsString.Equals("S"))
                    {
                        
                    }
                    else if (rsString.Equals("F"))
                    {
                        strErrorCode = job["errorCode"].ToString();

                        logger.Error("Request New Content Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();

                    logger.Error("Request New Content Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);

                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }
        #endregion
    }
}
