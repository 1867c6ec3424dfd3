/*
 * Switches the main window between the personal folder, read through db, and the shared folder,
 * fetched from a server, and places the loading window over the content area while a server call
 * runs. buttonFolder_Click picks the folder from the clicked button's name, clears the three
 * views, reloads the project list, opens the first project and its notes, re-selects the current
 * note, then recolours the two folder buttons. For the shared folder it first needs server
 * settings and a login. With automatic login and no session, it logs in and fetches on a worker
 * thread that hands its view updates back through the Dispatcher while the progress window is
 * shown. CurFolderStatus records the open folder, so clicking that folder's button again does
 * nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Web;

using iNotePC_v3.Properties; // 이노트 PC용 설정 파일 접근
using Microsoft.Win32;
using log4net;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 프로그레스 바의 position을 조정하는 함수
        /// </summary>
        private void SetProgressPosition()
        {
            // Centres pWindow over the part of mainGrid that lies left of mainPanel and the
            // splitter, then shifts it down by 60; the two branches differ only in the origin they
            // add to get screen coordinates. The maximized branch takes the origin as 0,0 instead
            // of reading the window's Top and Left.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                double strDouble_0 = 0;
                double strDouble_1 = 0;
                // Example: with mainGrid 1200 wide and 800 high, mainPanel 300 wide and gridSplit
                // 5 wide, strCenterX is (1200 - 300 - 5) / 2 = 447.5 and strCenterY is 400.
                double strCenterX = (mainGrid.ActualWidth - mainPanel.ActualWidth - gridSplit.Width)/2;
                double strCenterY = mainGrid.ActualHeight/2;
                // Subtracting half of pWindow's size puts its centre, not its corner, on the
                // computed point, and the fixed 60 lowers it below the true centre. With a 200 by
                // 100 pWindow and the origin at 0, Top is 0 + 60 + 400 - 50 = 410 and Left is 0 +
                // 447.5 - 100 = 347.5.
                double setProgressMarginY = strDouble_0 + 60 + strCenterY - (pWindow.Height/2);
                double setProgressMarginX = strDouble_1 + strCenterX - (pWindow.Width/2);
                pWindow.Top = setProgressMarginY;
                pWindow.Left = setProgressMarginX;
            }
            else
            {
                // Here the main window's own Top and Left are the origin. With Top 100 and Left
                // 200, the numbers above give pWindow.Top 510 and pWindow.Left 547.5.
                double strDouble_0 = Application.Current.MainWindow.Top;
                double strDouble_1 = Application.Current.MainWindow.Left;
                double strCenterX = (mainGrid.ActualWidth - mainPanel.ActualWidth - gridSplit.Width) / 2;
                double strCenterY = mainGrid.ActualHeight/2;
                double setProgressMarginY = strDouble_0 + 60 + strCenterY - (pWindow.Height / 2);
                double setProgressMarginX = strDouble_1 + strCenterX - (pWindow.Width / 2);
                pWindow.Top = setProgressMarginY;
                pWindow.Left = setProgressMarginX;
            }
        }
        /// <summary>
        /// Shared click handler for both folder buttons. Each successful load ends with
        /// CurFolderStatus set, the first project highlighted, and the matching note's details
        /// shown. A failed shared load leaves the views cleared, keeps the previous CurFolderStatus
        /// and shows an error popup.
        /// </summary>
        private void buttonFolder_Click(object sender, RoutedEventArgs e)
        {
            // iResult is captured by the worker thread's lambda and by the delegates it
            // dispatches, so it carries the login, list and project-info result codes in turn.
            int iResult = 0;
            Button curButton = (Button)sender;
            // The selected note id is cleared before any check, so even a click that returns early
            // leaves no note selected.
            selectedNoteId = string.Empty;

            // The branch is chosen by the button's Name string; a sender with any other name
            // changes nothing except selectedNoteId.
            if(curButton.Name == "btnPersonFolder")
            {
                // Returning here skips the database reload and the redraw when the personal folder
                // is already open.
                if (CurFolderStatus == AppStatus.Person)
                {
                    return;
                }
                // The project list, note list and detail panel are emptied before the reload, so
                // no rows from the previous folder remain.
                ClearContentListView();
                ClearNoteListView();
                ClearNoteDetailInfo();

                // projectListCount is taken from projectList after this database call, and it
                // drives both the title count and whether the first project is opened.
                db.SelectProejctList(projectList);

                // if no data.

                if (projectList.Count <= 0)
                {
                    // The two branches give the same value as projectList.Count for any count of
                    // zero or more.
                    projectListCount = 0;
                }
                else
                {
                    projectListCount = projectList.Count;
                }
                ContentTitle.Text = " 연구과제 (" + projectListCount + ")";

                if (projectListCount > 0)
                {
                    // The list view is filled only when there are projects, because the first item
                    // is read from it below.
                    SetProjectListView(ref projectList);
                }

                // The folder status is set before the first project loads, so it changes even if
                // that project's lookup fails.
                CurFolderStatus = AppStatus.Person;

                if(projectListCount > 0)
                {
                    // The first row of the freshly filled list is opened by default; its Uid is
                    // used for both the project lookup and the note list.
                    ContentInfo curContentInfo = (ContentInfo)contentListView.Items[0];

                    // The notes, the highlight and the menu buttons are loaded only when the
                    // project's details are found. On failure none of them change, and the loop
                    // below still runs on the current noteListCount.
                    if (db.SelectProjectInfo(ref CurrentProjectInfo, curContentInfo.Uid))
                    {
                        GetNoteLIst(curContentInfo.Uid, AppStatus.Person);
                        curContentInfo.color = "#FFCECECE";
                        contentListView.Items.Refresh();
                        SetMenuButton();
                    }

                    // The details are cleared again, so the panel stays empty unless a note in the
                    // new list has the id held in CurrentNoteInfo.
                    ClearNoteDetailInfo();
                    if (noteListCount > 0)
                    {
                        // noteListCount is the loop bound, so it must not exceed the number of
                        // items in notelistView. The loop stops at the first note whose Uid
                        // matches.
                        for (int i = 0; i < noteListCount; i++)
                        {
                            NoteInfo curNoteInfo = (NoteInfo)notelistView.Items[i];
                            if (CurrentNoteInfo.NoteId == curNoteInfo.Uid)
                            {
                                // This colour marks the selected row, the same value used for the
                                // selected project. Items.Refresh below redraws the rows so the
                                // new color value is shown.
                                curNoteInfo.color = "#FFCECECE";
                                SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                break;
                            }
                        }
                        notelistView.Items.Refresh();
                    }
                }
                else
                {
                    SetMenuButton();
                    // With no projects, no note list is loaded, so the note title is set to zero
                    // here.
                    NoteTitle.Text = " 연구노트 (0)";
                }

                // The inactive button gets gray 166,166,166 with black text and the active one
                // blue 48,117,181 with white text. The shared branch sets the reverse.
                btnSharedFolder.Background = new SolidColorBrush(Color.FromArgb(255, 166, 166, 166));
                textSharedFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                btnPersonFolder.Background = new SolidColorBrush(Color.FromArgb(255, 48, 117, 181));
                textPersonFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            }
            else if(curButton.Name == "btnSharedFolder")
            {
                // Returning here avoids a new server request when the shared folder is already
                // open.
                if (CurFolderStatus == AppStatus.Shared)
                {
                    return;
                }

                // The AutoLogin setting is read once, and together with bLogin it picks one of
                // three paths.
                bool backup_bLogin = Settings.Default.AutoLogin;

                /* 공용서버 서버 정보 확인 */
                if (String.IsNullOrWhiteSpace(strServerUrl) || String.IsNullOrWhiteSpace(strServerPort))
                {
                    // When the server URL or port is blank, only a modal warning is shown and the
                    // folder stays as it was.
                    SharedWarningWindow sharedWarningWin = new SharedWarningWindow();
                    sharedWarningWin.Owner = this;
                    sharedWarningWin.ShowDialog();
                    return;
                }

                // Automatic login without a session logs in on a worker thread. An existing
                // session, with or without automatic login, fetches on the UI thread. With no
                // automatic login and no session, the login dialog opens.
                if (backup_bLogin)
                {
                    if (!bLogin)
                    {
                        /*자동로그인 설정일 경우*/
                        SetProgressPosition();
                        // The thread is started before pWindow.Show. Each Dispatcher.Invoke from
                        // the thread waits until this handler returns and frees the UI thread, so
                        // the progress window is already shown when any hide runs.
                        Thread t = new Thread(() =>
                        {
                            //로그인 수행
                            iResult = getRequestLogin(strUserId, strUserPw);
                            // A result of 1 means success for each request; any other value goes
                            // to DrawPopupMsg with strErrorCode and strStatusCode.
                            if (iResult == 1)
                            {
                                // login success
                                bLogin = true;

                                // Invoke blocks the worker until the views are cleared, so the
                                // list request below starts only after they are empty. bLogin is
                                // set on the worker thread before this point.
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    //전체 과제 조회전에 목록 그리기
                                    ClearContentListView();
                                    ClearNoteListView();
                                    ClearNoteDetailInfo();
                                }));

                                //전체 리스트 조회
                                iResult = getRequestContentList();
                                // If the list request fails, the views stay cleared and
                                // CurFolderStatus keeps its old value, so a later click on this
                                // button tries again.
                                if (iResult == 1)
                                {
                                    // Everything from counting the shared projects to recolouring
                                    // the buttons runs inside one UI-thread delegate.
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        if (sharedProjectList.Count <= 0)
                                        {
                                            projectListCount = 0;
                                        }
                                        else
                                        {
                                            projectListCount = sharedProjectList.Count;
                                        }
                                        ContentTitle.Text = " 연구과제 (" + projectListCount + ")";

                                        // Unlike the personal branch, the shared status is set
                                        // only after the list request succeeds.
                                        CurFolderStatus = AppStatus.Shared;
                                        //공용서버에 연구과제가 존재할 경우 이하를 수행
                                        if (projectListCount > 0)
                                        {
                                            SetProjectListView(ref sharedProjectList);
                                            // InitContentListItemColor runs after the first item
                                            // is fetched and before that item's color is set, so
                                            // only the first row ends up highlighted.
                                            ContentInfo curContentInfo = (ContentInfo)contentListView.Items[0];
                                            InitContentListItemColor();

                                            //연구과제 상세 조회
                                            iResult = getRequestContentInfo(ref CurrentProjectInfo, curContentInfo.Uid);
                                            // getRequestContentInfo is called inside the
                                            // dispatched delegate, so this request runs on the UI
                                            // thread while the worker waits in Invoke.
                                            if (iResult == 1)
                                            {
                                                GetNoteLIst(curContentInfo.Uid, AppStatus.Shared);
                                                curContentInfo.color = "#FFCECECE";
                                                contentListView.Items.Refresh();
                                                SetMenuButton();
                                            }
                                            else
                                            {
                                                // The failure is logged with the project Uid before
                                                // the popup is shown. The note matching below still
                                                // runs.
                                                logger.Error("Select project info failed!! prjid =====> " + curContentInfo.Uid);
                                                //에러 메시지 표시
                                                DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                                            }

                                            // As in the personal branch, the detail panel is
                                            // filled only if a note in the new list has the id
                                            // held in CurrentNoteInfo.
                                            ClearNoteDetailInfo();
                                            if (noteListCount > 0)
                                            {
                                                for (int i = 0; i < noteListCount; i++)
                                                {
                                                    NoteInfo curNoteInfo = (NoteInfo)notelistView.Items[i];
                                                    if (CurrentNoteInfo.NoteId == curNoteInfo.Uid)
                                                    {
                                                        curNoteInfo.color = "#FFCECECE";
                                                        SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                                        break;
                                                    }
                                                }
                                                notelistView.Items.Refresh();
                                            }
                                        }
                                        else
                                        {
                                            SetMenuButton();
                                            // With no shared projects, this path also resets the
                                            // note title to zero.
                                            NoteTitle.Text = " 연구노트 (" + 0 + ")";
                                        }

                                        btnPersonFolder.Background = new SolidColorBrush(Color.FromArgb(255, 166, 166, 166));
                                        textPersonFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                                        btnSharedFolder.Background = new SolidColorBrush(Color.FromArgb(255, 48, 117, 181));
                                        textSharedFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                                    }));
                                }
                                else
                                {
                                    // The progress window is hidden before the popup is drawn, so
                                    // it does not cover the message.
                                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                                    {
                                        //pWindow 숨김
                                        pWindow.Hide();

                                        //에러 메시지 표시 : getRequestContentList
                                        DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                                    }));
                                }
                            }
                            else
                            {
                                // A login failure leaves bLogin false, so the next click on the
                                // shared button takes this worker-thread path again.
                                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                                {
                                    //pWindow 숨김
                                    pWindow.Hide();

                                    //에러 메시지 표시 : getRequestLogin
                                    DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                                }));
                            }

                            // This final Invoke runs on every path that reaches the end of the
                            // thread and hides the progress window after success too.
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                            {
                                //pWindow 숨김
                                pWindow.Hide();
                            }));
                        });

                        //쓰레드 시작
                        t.Start();
                        //로딩 프로그레스 띄우기
                        pWindow.Show();
                    }
                    else
                    {
                        // 전체 목록에 나와야하는 경우
                        //전체 과제 조회전에 목록 그리기
                        ClearContentListView();
                        ClearNoteListView();
                        ClearNoteDetailInfo();

                        //전체 리스트 조회
                        iResult = getRequestContentList();
                        // This path runs on the UI thread with no progress window. The list
                        // request blocks the window until it returns.
                        if (iResult == 1)
                        {
                            if (sharedProjectList.Count <= 0)
                            {
                                projectListCount = 0;
                            }
                            else
                            {
                                projectListCount = sharedProjectList.Count;
                            }
                            ContentTitle.Text = " 연구과제 (" + projectListCount + ")";

                            // The status is set only after the list request succeeds, as in the
                            // worker-thread path.
                            CurFolderStatus = AppStatus.Shared;
                            //공용서버에 연구과제가 존재할 경우 이하를 수행
                            if (projectListCount > 0)
                            {
                                SetProjectListView(ref sharedProjectList);
                                // The first project's Uid is read before the row colours are
                                // reset, and that row is then highlighted.
                                ContentInfo curContentInfo = (ContentInfo)contentListView.Items[0];
                                InitContentListItemColor();

                                //연구과제 상세 조회
                                iResult = getRequestContentInfo(ref CurrentProjectInfo, curContentInfo.Uid);
                                // If the project lookup fails, the notes and menu buttons are not
                                // reloaded, and a popup is shown instead.
                                if (iResult == 1)
                                {
                                    GetNoteLIst(curContentInfo.Uid, AppStatus.Shared);
                                    curContentInfo.color = "#FFCECECE";
                                    contentListView.Items.Refresh();
                                    SetMenuButton();
                                }
                                else
                                {
                                    // The failing project's Uid is logged before the popup is
                                    // shown.
                                    logger.Error("Select project info failed!! prjid =====> " + curContentInfo.Uid);
                                    //에러 메시지 표시
                                    DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                                }

                                // The selected note is matched by id against CurrentNoteInfo, and
                                // the matching row is highlighted.
                                ClearNoteDetailInfo();
                                if (noteListCount > 0)
                                {
                                    for (int i = 0; i < noteListCount; i++)
                                    {
                                        NoteInfo curNoteInfo = (NoteInfo)notelistView.Items[i];
                                        if (CurrentNoteInfo.NoteId == curNoteInfo.Uid)
                                        {
                                            curNoteInfo.color = "#FFCECECE";
                                            SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                            break;
                                        }
                                    }
                                    notelistView.Items.Refresh();
                                }
                            }
                            else
                            {
                                // With no projects, only the menu buttons are refreshed; the note
                                // title is not reset on this path.
                                SetMenuButton();
                            }

                            // The folder buttons are recoloured only after the list request
                            // succeeds.
                            btnPersonFolder.Background = new SolidColorBrush(Color.FromArgb(255, 166, 166, 166));
                            textPersonFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                            btnSharedFolder.Background = new SolidColorBrush(Color.FromArgb(255, 48, 117, 181));
                            textSharedFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                        }
                        else
                        {
                            //에러 메시지 표시 : getRequestContentList
                            DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                        }
                    }
                }
                else
                {

                    /* 공용서버 로그인 상태 */
                    if (!bLogin)
                    {
                        // The modal login dialog is the only action here. This handler loads no
                        // shared list afterward, and CurFolderStatus keeps its old value.
                        SharedLoginWindow sharedLoginWin = new SharedLoginWindow();
                        sharedLoginWin.Owner = this;
                        // The stored user id is passed to the dialog before it opens.
                        sharedLoginWin.SetData(strUserId);
                        sharedLoginWin.ShowDialog();
                    }
                    else
                    {
                        // 전체 목록에 나와야하는 경우
                        //전체 과제 조회전에 목록 그리기
                        ClearContentListView();
                        // This block repeats the synchronous shared load above for a session that
                        // is already logged in without automatic login.
                        ClearNoteListView();
                        ClearNoteDetailInfo();

                        //전체 리스트 조회
                        iResult = getRequestContentList();
                        // If the list request fails, only the popup is shown, and the cleared
                        // views stay empty.
                        if (iResult == 1)
                        {
                            if (sharedProjectList.Count <= 0)
                            {
                                projectListCount = 0;
                            }
                            else
                            {
                                projectListCount = sharedProjectList.Count;
                            }
                            ContentTitle.Text = " 연구과제 (" + projectListCount + ")";

                            // The shared status is recorded here, before the first project is
                            // opened.
                            CurFolderStatus = AppStatus.Shared;
                            //공용서버에 연구과제가 존재할 경우 이하를 수행
                            if (projectListCount > 0)
                            {
                                SetProjectListView(ref sharedProjectList);
                                ContentInfo curContentInfo = (ContentInfo)contentListView.Items[0];
                                InitContentListItemColor();

                                //연구과제 상세 조회
                                iResult = getRequestContentInfo(ref CurrentProjectInfo, curContentInfo.Uid);
                                if (iResult == 1)
                                {
                                    GetNoteLIst(curContentInfo.Uid, AppStatus.Shared);
                                    curContentInfo.color = "#FFCECECE";
                                    contentListView.Items.Refresh();
                                    SetMenuButton();
                                }
                                else
                                {
                                    logger.Error("Select project info failed!! prjid =====> " + curContentInfo.Uid);
                                    //에러 메시지 표시
                                    DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                                }

                                ClearNoteDetailInfo();
                                if (noteListCount > 0)
                                {
                                    for (int i = 0; i < noteListCount; i++)
                                    {
                                        NoteInfo curNoteInfo = (NoteInfo)notelistView.Items[i];
                                        if (CurrentNoteInfo.NoteId == curNoteInfo.Uid)
                                        {
                                            curNoteInfo.color = "#FFCECECE";
                                            SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
                                            break;
                                        }
                                    }
                                    notelistView.Items.Refresh();
                                }
                            }
                            else
                            {
                                // With no shared projects, the menu buttons are refreshed for the
                                // empty folder.
                                SetMenuButton();
                            }

                            // The shared button becomes blue with white text and the personal
                            // button gray with black text.
                            btnPersonFolder.Background = new SolidColorBrush(Color.FromArgb(255, 166, 166, 166));
                            textPersonFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                            btnSharedFolder.Background = new SolidColorBrush(Color.FromArgb(255, 48, 117, 181));
                            textSharedFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                        }
                        else
                        {
                            //에러 메시지 표시 : getRequestContentList
                            DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                        }
                    }
                }
            }
        }
    }
}
