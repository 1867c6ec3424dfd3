/*
 * Adds to the main window the license certification and renewal flows, the application update
 * checks, login, and the handlers for the tab bar, note grids and button hover. Server calls go
 * through serverRequest on worker threads, and UI work goes back to the UI thread through the
 * Dispatcher. Results land in AppData and in window fields such as strErrorCode, strStatusCode and
 * restCount, which later calls and popups read. License results are kept by writing values to the
 * registry, some DES-encrypted and some plain, and by saving the company to Settings. Login then
 * loads config, reloads the shared-folder page and checks for updates, in that order.
 */
using EDOfficeLib;
using iNotePC_v3.ctl;
using iNotePC_v3.data;
using iNotePC_v3.util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Forms;
using iNotePC_v3.Properties;
using SD = System.Drawing;
using System.Windows.Shell;
using System.Diagnostics;
using log4net.Repository.Hierarchy;
using log4net;
using System.Diagnostics.Eventing.Reader;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.OleDb;
using System.Windows.Documents;

namespace iNotePC_v3
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shows the update dialog and fills it with the server's update info. A new STA thread
        /// queues the dialog's creation on the UI thread, so the request runs while the dialog
        /// opens. The progress window is shown after the thread starts and is hidden on both
        /// outcomes.
        /// </summary>
        private void CheckUpdateApplication()
        {
            int iResult = 0;
            UpdateWindow updateWindow = null;

            try
            {
                Thread thread = new Thread(new ThreadStart(delegate ()
                {
                    // BeginInvoke returns at once, so updateWindow may still be null or not yet
                    // loaded when the result arrives. In that case the IsLoaded checks below skip
                    // pushing data to it.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        updateWindow = new UpdateWindow() { Owner = this };
                        updateWindow.SetDefaultData(AppData.appVersion, AppData.appVersionDate);
                        updateWindow.ShowDialog();
                    }));

                    // restCount, strErrorCode and strStatusCode are window fields that other code
                    // reads after this request.
                    iResult = serverRequest.GetRequestUpdateApplication(AppData.appLicenseKey, out UpdateApplicationResponse result);
                    if (iResult != (int)EnumTypes.SERVER_SUCCESS)
                    {
                        // On failure every update field is blanked, so version info from an
                        // earlier check is not shown or reused.
                        AppData.appNextVersion = string.Empty;
                        AppData.appNextDate = string.Empty;
                        AppData.appNextId = string.Empty;
                        AppData.appRestCount = string.Empty;
                        restCount = 0;
                        AppData.appNextDescription = string.Empty;
                        AppData.appFinalVersion = string.Empty;
                        AppData.appFinalRegDate = string.Empty;

                        // The error and status codes are overwritten only when the response
                        // carries them, so an empty code keeps the previous value.
                        if (!string.IsNullOrEmpty(result.strErrorCode))
                        {
                            strErrorCode = result.strErrorCode;
                        }
                        if (!string.IsNullOrEmpty(result.strStatusCode))
                        {
                            strStatusCode = result.strStatusCode;
                        }

                        // Invoke blocks this worker until the UI thread has run the action. The
                        // dialog's ShowDialog runs a nested message loop, so the action can run
                        // while the dialog is open.
                        Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            ProgressWindow.HideProgressWindow();

                            if (updateWindow != null && updateWindow.IsLoaded)
                            {
                                // false and the nulls give the dialog no version info to show.
                                updateWindow.SetData(false, AppData.appVersion, AppData.appVersionDate, null, null, null);
                                updateWindow.Activate();
                            }
                        }));
                        return;
                    }

                    AppData.appNextVersion = result.appNextVersion;
                    AppData.appNextDate = result.appNextDate;
                    AppData.appNextId = result.appNextId;
                    AppData.appRestCount = result.appRestCount;
                    restCount = result.restCount;
                    AppData.appNextDescription = result.appNextDescription;
                    AppData.appFinalVersion = result.appFinalVersion;
                    AppData.appFinalRegDate = result.appFinalRegDate;

                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        ProgressWindow.HideProgressWindow();

                        if (updateWindow != null && updateWindow.IsLoaded)
                        {
                            // The first argument is true only when appNextDate is not blank; an
                            // empty or whitespace appNextDate passes false.
                            updateWindow.SetData(!String.IsNullOrWhiteSpace(AppData.appNextDate), AppData.appVersion, AppData.appVersionDate, AppData.appFinalVersion, AppData.appFinalRegDate, AppData.appNextDescription);
                            updateWindow.Activate();
                        }
                    }));
                }));
                // Must come before Start, because the apartment state can only be set on a thread
                // that has not started.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

                // Runs on the calling thread right after Start, so the worker may already be
                // queuing UI work.
                ProgressWindow.ShowUpdateProgressWindow(this);
            }
            catch (Exception ex)
            {
                // Only exceptions from creating or starting the thread, or from showing the
                // progress window, reach this block; exceptions inside the worker do not.
                System.Windows.Forms.MessageBox.Show("제품 업데이트 확인 중 오류 발생");
                logger.Error("제품 업데이트 확인 중 오류", ex);
            }
        }

        /// <summary>
        /// Quiet variant that sends the same update request on a plain background thread with no
        /// progress window or update dialog. It shows an UpdateAlarmWindow only when the server
        /// names a next version.
        /// </summary>
        private void StartUpdateApplication()
        {
            int iResult = 0;

            try
            {
                Thread thread = new Thread(() =>
                {
                    UpdateApplicationResponse result = null;
                    iResult = serverRequest.GetRequestUpdateApplication(AppData.appLicenseKey, out result);

                    // On failure the same update fields are cleared as in CheckUpdateApplication.
                    if (iResult != (int)EnumTypes.SERVER_SUCCESS)
                    {
                        AppData.appNextVersion = string.Empty;
                        AppData.appNextDate = string.Empty;
                        AppData.appNextId = string.Empty;
                        AppData.appRestCount = string.Empty;
                        restCount = 0;
                        AppData.appNextDescription = string.Empty;
                        AppData.appFinalVersion = string.Empty;
                        AppData.appFinalRegDate = string.Empty;

                        if (!string.IsNullOrEmpty(result.strErrorCode))
                        {
                            strErrorCode = result.strErrorCode;
                        }
                        if (!string.IsNullOrEmpty(result.strStatusCode))
                        {
                            strStatusCode = result.strStatusCode;
                            return;
                        }
                    }
                    else
                    {
                        AppData.appNextVersion = result.appNextVersion;
                        AppData.appNextDate = result.appNextDate;
                        AppData.appNextId = result.appNextId;
                        AppData.appRestCount = result.appRestCount;
                        restCount = result.restCount;
                        AppData.appNextDescription = result.appNextDescription;
                        AppData.appFinalVersion = result.appFinalVersion;
                        AppData.appFinalRegDate = result.appFinalRegDate;

                        // 업데이트 대상 버전이 존재할 경우 다음 단계 로직 진행
                        Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                        {
                            // This check uses appNextVersion, whereas CheckUpdateApplication
                            // decides on appNextDate.
                            if (!String.IsNullOrWhiteSpace(AppData.appNextVersion))
                            {
                                UpdateAlarmWindow updateAlarmWindow = new UpdateAlarmWindow();
                                updateAlarmWindow.SetData(AppData.appNextVersion);
                                updateAlarmWindow.Owner = this;
                                // ShowDialog inside Invoke keeps this worker blocked until the
                                // alarm window is closed.
                                updateAlarmWindow.ShowDialog();
                            }
                        }));
                    }
                });
                thread.Start();
            }
            catch (Exception ex)
            {
                logger.Error("error while starting app-update", ex);
            }
        }

        /// <summary>
        /// Turns any non-success status result into 2, so callers see only success or 2.
        /// </summary>
        public int CheckServerStatus()
        {
            int iResult = serverRequest.GetRequestCheckServerStatus();
            if (iResult != (int)EnumTypes.SERVER_SUCCESS)
            {
                return 2;
            }

            return (int)EnumTypes.SERVER_SUCCESS;
        }

        /// <summary>
        /// On a failed account check, compares strErrorCode as it stands after the request with
        /// "008" and "016" and returns 2 or 3; any other code gives 4. strErrorCode must not be
        /// null here, because Equals is called on it.
        /// </summary>
        public int CheckAccount(string id, string password)
        {
            int iResult = serverRequest.GetRequestCheckAccount(id, password);
            if (iResult != (int)EnumTypes.SERVER_SUCCESS)
            {
                if (strErrorCode.Equals("008"))
                {
                    return 2;
                }
                else if (strErrorCode.Equals("016"))
                {
                    return 3;
                }
                else
                {
                    return 4;
                }
            }

            return (int)EnumTypes.SERVER_SUCCESS;
        }

        /// <summary>
        /// Reuses the renewal request with the saved user and strMacAddress. A success therefore
        /// also overwrites the AppData dates and type, rewrites the registry and shows the renewal
        /// message. Any failure or exception gives false.
        /// </summary>
        private bool VerifyLicense(string key)
        {
            try
            {
                int iResult = GetRequestUpdateLicenseKey(key, Settings.Default.User, strMacAddress);
                if (iResult != (int)EnumTypes.SERVER_SUCCESS)
                {
                    logger.Info("VerifyLicense License failed!!");
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Error("error while verifying license ", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Certification started from the certificate window. On success it closes that window,
        /// reloads user and inspector config, refreshes the menu buttons and returns "success".
        /// Otherwise it returns strErrorCode without showing anything, leaving the display to the
        /// caller.
        /// </summary>
        public string CertificateLicense(LicenseCertificationWindow window, string user, string company, string type, string key)
        {
            string result = "";
            try
            {
                logger.Info("제품 인증 시작 user =====> " + user + ", company =====> " + company + ", type =====> " + type);
                int iResult = GetRequestCertificateLicenseKey(key, user, company, type, strMacAddress);

                if (iResult == (int)EnumTypes.SERVER_SUCCESS)
                {
                    window.Close();
                    GetUserConfig();
                    GetInspectorConfig();
                    SetMenuButton();

                    ResultMsgWindow.DrawResultMsgWindow(this, "제품 인증 완료", "제품이 정상적으로 인증되었습니다.");
                    result = "success";
                }
                else
                {
                    logger.Error("Update License failed!!");
                    // GetRequestCertificateLicenseKey sets strErrorCode only when the server
                    // answered without "S". When no response came back it sets strStatusCode
                    // instead, and this value is whatever strErrorCode already held.
                    result = strErrorCode;
                }

            }
            catch (Exception ex)
            {
                logger.Error("제품 인증 중 오류", ex);
                result = strErrorCode;
            }

            return result;
        }

        /// <summary>
        /// Overload without a window: returns "success" with no UI, or shows a message box itself
        /// and returns the error code.
        /// </summary>
        public string CertificateLicense(string user, string company, string type, string key)
        {
            string errorCode = "";
            try
            {
                logger.Info("제품 인증 시작 user =====> " + user + ", company =====> " + company + ", type =====> " + type);
                int iResult = GetRequestCertificateLicenseKey(key, user, company, type, strMacAddress);

                if (iResult == (int)EnumTypes.SERVER_SUCCESS)
                {
                    return "success";
                }
                else
                {
                    logger.Error("License Certification failed!!");
                    errorCode = strErrorCode;
                }

            }
            catch (Exception ex)
            {
                logger.Error("제품 인증 중 오류", ex);
                errorCode = strErrorCode;
            }

            // A blank code gets the generic [000] message. A code found in _resultMessages gets
            // its mapped text, and any other code, such as an unmapped "123", gets the [999] text
            // with the code appended.
            if (string.IsNullOrWhiteSpace(errorCode))
            {
                System.Windows.MessageBox.Show("[000] 알수 없는 오류가 발생하였습니다.\n관리자를 통한 확인이 필요합니다.", "서버 오류");

            }
            else
            {
                System.Windows.MessageBox.Show(_resultMessages.TryGetValue(errorCode, out var message) ? message : "[999] 일반 에러.\n관리자에게 문의하세요. 에러 = " + errorCode, "라이선스 오류");
            }

            return errorCode;
        }

        /// <summary>
        /// Returns SERVER_SUCCESS when the response's result is "S" and 2 when the server replied
        /// with any other result. It returns -1 when no response object came back, in which case
        /// strWeb is kept as the status code.
        /// </summary>
        private int GetRequestCertificateLicenseKey(string licenseKey, string userName, string company, string type, string macaddr)
        {
            CertificateLicenseResponse result = null;
            string strWeb = "";
            serverRequest.GetRequestCertificateLicenseKey(licenseKey, userName, company, type, macaddr, out result, out strWeb);

            if (result != null)
            {
                if (result.result == "S")
                {
                    string strStartDate = result.startDate;
                    string strEndDate = result.endDate;
                    AppData.appType = result.licenseType;
                    AppData.appYear = result.licensePeriod;
                    // Dates arrive as yyyyMMdd and are stored in AppData as yyyy-MM-dd. Each needs
                    // at least 8 characters, or Substring throws, and both CertificateLicense
                    // callers catch that.
                    AppData.appStartDate = strStartDate.Substring(0, 4) + "-" + strStartDate.Substring(4, 2) + "-" + strStartDate.Substring(6, 2);
                    AppData.appEndDate = strEndDate.Substring(0, 4) + "-" + strEndDate.Substring(4, 2) + "-" + strEndDate.Substring(6, 2);
                    AppData.appCompany = company;
                    AppData.appLicenseKey = licenseKey;

                    // Type "R" switches the app to read-only mode and any other type clears it. A
                    // successful certification also unlocks the app.
                    if (AppData.appType == "R") isAppReadOnlyMode = true;
                    else isAppReadOnlyMode = false;
                    isAppLocked = false;

                    // Version and version date must be set before the registry write, which reads
                    // them from AppData.
                    AppData.appVersion = Settings.Default.Version;
                    AppData.appVersionDate = Settings.Default.VersionDate;

                    // The raw yyyyMMdd strings, not the dashed AppData forms, are written to the
                    // registry.
                    WriteLicenseDataToRegistry(licenseKey, userName, strStartDate, strEndDate);

                    Settings.Default.Company = AppData.appCompany;
                    Settings.Default.Save();

                    return (int)EnumTypes.SERVER_SUCCESS;
                }
                else
                {
                    strErrorCode = result.errorCode;
                    logger.Error("Request Certificate Product fail errorCode - [" + strErrorCode + "]");
                    return 2;
                }
            }
            else
            {
                strStatusCode = strWeb;
                logger.Error("Request Certificate Product Web errorCode - [" + strStatusCode + "]");
                return -1;
            }
        }

        /// <summary>
        /// Stores a certification in the registry. Start date, end date, today's date as yyyyMMdd
        /// and the license type are encrypted with des before writing; user name, version, company,
        /// version date and key are written as plain text. It reads appVersion, appType, appCompany
        /// and appVersionDate from AppData, so those must be set first.
        /// </summary>
        private void WriteLicenseDataToRegistry(string key, string name, string strStartDate, string strEndDate)
        {
            string encryptData = des.result(DesClass.DesType.Encrypt, strStartDate);
            RegistryClass.WriteRegistry("100", encryptData);

            encryptData = des.result(DesClass.DesType.Encrypt, strEndDate);
            RegistryClass.WriteRegistry("101", encryptData);

            encryptData = des.result(DesClass.DesType.Encrypt, DateTime.Now.ToString("yyyyMMdd"));
            RegistryClass.WriteRegistry("102", encryptData);

            RegistryClass.WriteRegistry("200", name);

            RegistryClass.WriteRegistry("201", AppData.appVersion);

            encryptData = des.result(DesClass.DesType.Encrypt, AppData.appType);
            RegistryClass.WriteRegistry("202", encryptData);

            RegistryClass.WriteRegistry("203", AppData.appCompany);

            RegistryClass.WriteRegistry("204", AppData.appVersionDate);

            RegistryClass.WriteRegistry("301", key);

            // The three named values are removed only after the numbered keys are written.
            RegistryClass.DeleteRegistry("UserName");
            RegistryClass.DeleteRegistry("Company");
            RegistryClass.DeleteRegistry("Type");
        }

        /// <summary>
        /// Renews the license from the product info window. On success the window gets the
        /// refreshed dates, key and type. On failure a popup shows the error and status codes with
        /// type 4. Exceptions are only logged, so the window keeps its old data.
        /// </summary>
        public void UpdateLicense(ProductInfoWindow window, string key)
        {
            try
            {
                logger.Debug("============ UpdateLicense Started ============");
                int iResult = GetRequestUpdateLicenseKey(key, Settings.Default.User, strMacAddress);

                if (iResult == (int)EnumTypes.SERVER_SUCCESS)
                {
                    AppData.appLicenseKey = key;
                    window.SetData(AppData.appStartDate, AppData.appEndDate, AppData.appLicenseKey, AppData.appType);
                }
                else
                {
                    logger.Error("Update License failed!!");
                    DrawPopupMsg(strErrorCode, strStatusCode, 4, null);
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
            }

            logger.Debug("============ UpdateLicense Ended ============");
        }

        /// <summary>
        /// Sends the key, name and MAC together with the current AppData company and type. On
        /// success the returned start, end, type and year replace AppData's, the dates and type are
        /// encrypted into the same registry keys that certification uses, the key is stored, and
        /// the renewal message is shown. Dates are taken as returned, with none of the dash
        /// formatting done in GetRequestCertificateLicenseKey. On failure nothing is changed.
        /// </summary>
        private int GetRequestUpdateLicenseKey(string key, string name, string macaddr)
        {
            LicenseKeyInfo result = null;

            int iResult = serverRequest.GetRequestUpdateLicenseKey(key, name, macaddr, AppData.appCompany, AppData.appType, out result);

            if (iResult == (int)EnumTypes.SERVER_SUCCESS)
            {
                AppData.appStartDate = result.appStartDate;
                AppData.appEndDate = result.appEndDate;
                AppData.appType = result.appType;
                AppData.appYear = result.appYear;

                string encryptData = des.result(DesClass.DesType.Encrypt, result.appStartDate);
                RegistryClass.WriteRegistry("100", encryptData);

                encryptData = des.result(DesClass.DesType.Encrypt, result.appEndDate);
                RegistryClass.WriteRegistry("101", encryptData);

                encryptData = des.result(DesClass.DesType.Encrypt, result.appType);
                RegistryClass.WriteRegistry("202", encryptData);

                RegistryClass.WriteRegistry("301", key);

                ResultMsgWindow.DrawResultMsgWindow(this, "라이선스 갱신 완료", "라이선스가 정상적으로 갱신되었습니다.");
            }

            return iResult;
        }

        /// <summary>
        /// Closes the login window first, then logs in on a worker thread while the progress window
        /// shows.
        /// </summary>
        public void ProcessLogin(SharedLoginWindow window, string userId, string userPw)
        {
            try
            {
                window.Close();

                Thread _thread = new Thread(() =>
                {
                    // Login, then user config and inspector config, which live in the local
                    // database (no server endpoint holds them). A failed login shows its error
                    // and stops, so isLogin becomes true only after a successful login.
                    if (serverRequest.GetRequestLogin(userId, userPw, out userUuid) == (int)EnumTypes.SERVER_SUCCESS)
                    {
                        GetUserConfig();
                        GetInspectorConfig();
                        isLogin = true;

                        // Config and isLogin are set before the page reload. The reload fills
                        // SharedProjectList, which LoadContentFromServer then binds.
                        PageInit();

                        LoadContentFromServer();

                        // Called from this worker, so the update check starts its own thread and
                        // progress window only after content is loaded.
                        CheckUpdateApplication();

                        // BeginInvoke queues saving the user id and rerunning MainWindow_Loaded on
                        // the UI thread without waiting for them.
                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            Settings.Default["UserId"] = userId;
                            Settings.Default.Save();
                            MainWindow_Loaded(this, null);
                        }));
                    }
                    else
                    {
                        Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => ProgressWindow.HideProgressWindow()));
                        DrawPopupMsg(strErrorCode, strStatusCode, (int)EnumTypes.ERROR_LOGIN, null);
                        return;
                    }
                });
                _thread.Start();

                ProgressWindow.ShowProgressWindow(this);
            }
            catch (Exception ex)
            {
                logger.Error("error on ProcessLogin ", ex);
            }
        }

        // 로그인 직후 공용폴더 화면을 비우고 과제 목록을 서버에서 받는다 (작업 스레드에서 불림)
        private void PageInit()
        {
            // The shared views are cleared on the UI thread before the project list is fetched
            // again, so stale shared content is not shown.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                ClearContentListView(AppStatus.Shared);
                ClearNoteListView(AppStatus.Shared);
                ClearNoteDetailInfo();
            }));

            _viewModel.SharedProjectList.Clear();
            int iResult = requestServerContentList();
            if (iResult != (int)EnumTypes.SERVER_SUCCESS)
            {
                // The popup gets the failing result code as its type.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => DrawPopupMsg(strErrorCode, strStatusCode, iResult)));
            }
        }

        /// <summary>
        /// Binds the shared project list. When it has rows, it loads the first row's project info
        /// into CurrentProjectInfo and fetches that project's notes, then reselects the note whose
        /// id matches CurrentNoteInfo.NoteId. Everything runs on the UI thread through Invoke. It
        /// returns the project-info result, or its initial 0 when the list is empty.
        /// </summary>
        private int LoadContentFromServer()
        {
            int iResult = 0;
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                SetProjectListView(_viewModel.SharedProjectList, AppStatus.Shared);

                if (_viewModel.SharedProjectList.Count > 0)
                {
                    // The grid's first row is used, not the list's first element, so a sort
                    // applied to the grid decides which project opens.
                    ContentInfo contentProjectInfo = SharedProjectDataGrid.Items[0] as ContentInfo;
                    iResult = serverRequest.GetRequestProjectInfo(ref CurrentProjectInfo, contentProjectInfo.Uid);
                    if (iResult == (int)EnumTypes.SERVER_SUCCESS)
                    {
                        GetNoteList(contentProjectInfo.Uid, AppStatus.Shared);
                    }
                    else
                    {
                        logger.Error("Select project info failed!! prjid =====> " + contentProjectInfo.Uid);
                        DrawPopupMsg(strErrorCode, strStatusCode, iResult, null);
                    }

                    ClearNoteDetailInfo();

                    if (sharedNoteItems.Count > 0)
                    {
                        for (int i = 0; i < SharedNoteDataGrid.Items.Count; i++)
                        {
                            NoteInfo noteInfo = SharedNoteDataGrid.Items[i] as NoteInfo;

                            // Stops at the first match; if no row matches, the detail info stays
                            // cleared.
                            if (CurrentNoteInfo.NoteId == noteInfo.Uid)
                            {
                                SetCurrentNoteItem(AppStatus.Shared);
                                SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                break;
                            }
                        }
                    }
                }

                // Runs whether or not a project loaded.
                UpdateSharedFolderClicked();
            }));

            return iResult;
        }

        /// <summary>
        /// Marks the shared folder as selected by swapping the brushes of the two folder buttons.
        /// CurFolderStatus is set before SetMenuButton so the menu is built for the shared folder.
        /// </summary>
        private void UpdateSharedFolderClicked()
        {
            btnPersonFolder.Background = CommonBrush.unselectedFolderBackgroundBrush;
            textPersonFolder.Foreground = CommonBrush.unselectedFolderforegroundBrush;
            btnSharedFolder.Background = CommonBrush.selectedFolderBackgroundBrush;
            textSharedFolder.Foreground = CommonBrush.selectedFolderforegroundBrush;

            CurFolderStatus = AppStatus.Shared;

            SetMenuButton();
        }

        #region TabBar Events
        public bool GetIsLogin()
        {
            return this.isLogin;
        }

        /// <summary>
        /// Closes the tab whose tabIndex equals the clicked button's CommandParameter. Personal
        /// tabs are saved only when dirty. Shared tabs are made the selected tab and saved through
        /// PerformSaveButtonClicked, which takes no tab argument. The document is closed and the
        /// tab removed from allTabs only after saving.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Button;
            var tabIndex = button.CommandParameter as string;
            OfficeTabItem tab = allTabs.Where(a => a.tabIndex == tabIndex).FirstOrDefault();
            
            if(tab.appStatus == AppStatus.Personal)
            {
                if (tab.IsDirty())
                {
                    tab.Save();
                }
            }
            else
            {
                MainTab.SelectedItem = tab;
                PerformSaveButtonClicked();
            }

            tab.CloseDoc();
            allTabs.Remove(tab);
        }

        /// <summary>
        /// Refreshes the menu buttons, then uses only the first newly selected tab for the title,
        /// note status and file info. When nothing was added, SetWindowTitle gets a null title.
        /// Finally the header scrolls to keep the current tab in view.
        /// </summary>
        private void MainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetMenuButton();

            string noteTitle = null;
            if (e.AddedItems.Count > 0)
            {
                OfficeTabItem tab = e.AddedItems[0] as OfficeTabItem;
                noteTitle = tab.CurrentNoteInfo.NoteTitle;
                CurNoteStatus = tab.appStatus;
                CurrentFileInfo = tab.CurrentFileInfo;
                tab.SetFocus();
            }

            SetWindowTitle(noteTitle);

            ScrollTab();
        }

        /// <summary>
        /// The sender's name picks the direction: "ScrollTabToLeft" moves one tab left and any
        /// other name one tab right. A move past either end is ignored; for example, left from
        /// index 0 gives -1, and right from index 2 of 3 tabs gives 3.
        /// </summary>
        private void ScrollTabs(object sender, RoutedEventArgs e)
        {
            var scrollTabName = ((System.Windows.Controls.Button)sender).Name;

            bool scrollLeft = scrollTabName == "ScrollTabToLeft";

            int newIndex = MainTab.SelectedIndex + (scrollLeft ? -1 : 1);

            if ((scrollLeft && newIndex >= 0) || (!scrollLeft && newIndex < MainTab.Items.Count))
            {
                MainTab.SelectedIndex = newIndex;
                MainTab.Items.MoveCurrentToPosition(newIndex);
            }
        }

        /// <summary>
        /// Scrolls the tab header to bring CurrentTab into view by comparing its window position
        /// with the position of the scroll buttons. It acts only when both template parts are found
        /// and a tab is current.
        /// </summary>
        private void ScrollTab()
        {
            ScrollViewer scrollViewer = MainTab.Template.FindName("HeaderPanel", MainTab) as ScrollViewer;
            StackPanel scrollButtons = scrollViewer.Template.FindName("LeftRightScrollButton", scrollViewer) as StackPanel;

            if (scrollViewer != null && scrollButtons != null && CurrentTab != null)
            {
                Point tabLocation = CurrentTab.TransformToAncestor(this).Transform(new Point(0, 0));
                Point defaultLocation = scrollButtons.TransformToAncestor(this).Transform(new Point(0, 0));

                double scrollPoint = scrollViewer.HorizontalOffset;
                // Used when the tab starts left of the window origin; for example, X = -40 gives
                // an offset of 100, so the header scrolls back by 100.
                if (0 > tabLocation.X)
                {
                    double offset = 60 - tabLocation.X;
                    scrollViewer.ScrollToHorizontalOffset(scrollPoint - offset);
                }
                else if (defaultLocation.X < tabLocation.X + 152)
                {
                    // For example, a tab at X 900 and buttons at X 1000 give 900 + 152 - 1000 + 60
                    // = 112, so the header scrolls forward by 112.
                    double offset = (tabLocation.X + 152) - defaultLocation.X + 60;
                    scrollViewer.ScrollToHorizontalOffset(scrollPoint + offset);
                }
            }
        }

        /// <summary>
        /// On a single click on a personal note row, loads that note's preserve-file info from the
        /// local database and shows its details. The selection count is stored even for double
        /// clicks, which otherwise do nothing here.
        /// </summary>
        void PersonalNoteDataGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            selectedNoteCount = NoteDataGrid.SelectedItems.Count;

            if (e.ClickCount > 1)
            {
                return;
            }

            if (selectedNoteCount > 0)
            {
                selectedNoteIndex = NoteDataGrid.SelectedIndex;
                if (selectedNoteIndex == -1) return;

                NoteInfo noteInfo = NoteDataGrid.Items[selectedNoteIndex] as NoteInfo;
                selectedNoteId = noteInfo.Uid;
                SelectedNoteInfo = noteInfo.NoteData;
                db.SelectFileInfo(out SelectedPreserveFileInfo, SelectedNoteInfo.PreserveFile, "9921");

                SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
            }

            return;
        }

        /// <summary>
        /// Shared version of the row click. It fetches note detail from the server only when the
        /// clicked note differs from selectedNoteId; otherwise it reuses sharedNoteInfoList from
        /// the last fetch. Empty and -1 selections are logged and ignored.
        /// </summary>
        void SharedNoteDataGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            selectedNoteCount = SharedNoteDataGrid.SelectedItems.Count;

            if (e.ClickCount > 1)
            {
                return;
            }

            if (selectedNoteCount == 0)
            {
                logger.Debug("선택된 노트가 없음");
                return;
            }

            selectedNoteIndex = SharedNoteDataGrid.SelectedIndex;
            if (selectedNoteIndex == -1)
            {
                logger.Debug("선택된 노트가 없음[-1]");
                return;
            }

            NoteInfo noteInfo = SharedNoteDataGrid.Items[selectedNoteIndex] as NoteInfo;

            int noteResult = (int)EnumTypes.SERVER_SUCCESS;
            
            // selectedNoteId is also written by the personal grid handler, so it holds the last
            // note selected in either grid.
            if(selectedNoteId != noteInfo.Uid)
            {
                selectedNoteId = noteInfo.Uid;
                List<string> noteIds = new List<string>();
                noteIds.Add(selectedNoteId);

                // 상세보기 목록 조회
                noteResult = serverRequest.GetRequestNoteInfo(noteIds, CurrentProjectInfo.PrjId, false, out sharedNoteInfoList);
            }
            else
            {
                noteResult = (int)EnumTypes.SERVER_SUCCESS;
            }

            if (noteResult == (int)EnumTypes.SERVER_SUCCESS)
            {
                // FirstOrDefault gives null when the list has no entry with this id.
                SelectedNoteInfo = sharedNoteInfoList.Where(a => a.NoteId == selectedNoteId).FirstOrDefault();

                SetNoteDetailInfo(SelectedNoteInfo, ref SelectedPreserveFileInfo);
            }
        }

        /// <summary>
        /// The resize cursor is forced for the whole drag and released when the drag completes.
        /// </summary>
        void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
        }

        void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Resizes the dragged header's column by the horizontal change. It rejects widths below 20
        /// and widths at or beyond RightSide's width minus 17; for example, with RightSide 500
        /// wide, 483 is rejected. A rejected step leaves the width unchanged instead of clamping
        /// it.
        /// </summary>
        void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            GridViewColumnHeader header = (e.Source as Thumb).TemplatedParent as GridViewColumnHeader;
            if (header != null)
            {
                if (header.Column != null)
                {
                    double newWidth = header.Column.ActualWidth + e.HorizontalChange;
                    if (newWidth < 20 || newWidth >= RightSide.ActualWidth - 17) return;
                    header.Column.Width = newWidth;
                }
            }
        }
        
        #endregion

        #region Button MouseEvents
        /// <summary>
        /// Finds the image named after the button plus "Img" and switches it to its hover version
        /// by replacing every "enable" in its source URI with "hover". When the source is not a
        /// BitmapImage, its ToString text is used instead.
        /// </summary>
        private void Button_EnterMouse(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
            System.Windows.Controls.Image img = btn.FindName(btn.Name + "Img") as System.Windows.Controls.Image;
            string imgPath ="";
            System.Windows.Media.Imaging.BitmapImage currBitmapImage = img.Source as System.Windows.Media.Imaging.BitmapImage;
            if (currBitmapImage != null)
            {
                imgPath = currBitmapImage.UriSource.ToString().Replace("enable", "hover");
            }
            else
            {
                // 컴파일 에러로 인해 작성한 코드
                imgPath = img.Source.ToString().Replace("enable", "hover");
            }
            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgPath, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Reverses Button_EnterMouse by replacing every "hover" in the image URI with "enable".
        /// </summary>
        private void Button_LeaveMouse(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
            System.Windows.Controls.Image img = btn.FindName(btn.Name + "Img") as System.Windows.Controls.Image;
            string imgPath ="";
            System.Windows.Media.Imaging.BitmapImage currBitmapImage = img.Source as System.Windows.Media.Imaging.BitmapImage;
            if (currBitmapImage != null)
            {
                imgPath = currBitmapImage.UriSource.ToString().Replace("hover", "enable");
            }
            else
            {
                // 컴파일 에러로 인해 작성한 코드
                imgPath = img.Source.ToString().Replace("hover", "enable");
            }
            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgPath, UriKind.RelativeOrAbsolute));
        }
        #endregion
    }
}
