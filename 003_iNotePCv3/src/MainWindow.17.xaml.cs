/*
 * Runs the inspection step for the current note. It requests a timestamp for the note's PDF in the
 * temp folder. On success it marks the note inspected, uploads it and reloads its details.
 * Dispatcher.Invoke runs each delegate on the window's UI thread and waits for it, so the steps
 * keep their order. The bDone flag carries the upload result to the last delegate, which hides the
 * progress window and refreshes the menu.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace iNotePC_v3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        enum AppStatus
        {
            Person,
            Shared
        }

     
        private void ProcessInspect()
        {
            string fileFullPath;
            int iResult;
            bool bResult;
            bool bDone = false;

            string srcPath, tgtPath;
            // Source and target are the same file: the note's PreserveFile name plus ".pdf" under
            // strTempPath.
            srcPath = tgtPath = System.IO.Path.Combine(this.strTempPath, this.CurrentNoteInfo.PreserveFile + ".pdf");

            fileFullPath = tgtPath;

            //바로 서버에 검인 요청 최신 파일로
            iResult = getRequestTimestamp(this.CurrentNoteInfo.PreserveFile, fileFullPath, out bResult);

            // Only a result of 1 counts as success. The bResult set by the timestamp call is not
            // read and is overwritten below.
            if ( iResult == 1 )
            {
                this.CurrentNoteInfo.Status = "T"; //검수완료 
                this.CurrentNoteInfo.Inspector = this.CurrentInspectorInfo.Name;


                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                {
                    bResult = this.SaveFileUpload();
                    bDone = bResult;
                    if (bResult)
                    {
                        List<string> noteIds = new List<string>();
                        noteIds.Add(this.CurrentNoteInfo.NoteId);
                        // Asks the server again for just this note, so the local copy reflects the
                        // new status and inspector.
                        iResult = this.getRequestNoteInfo(noteIds, this.CurrentNoteInfo.PrjId, false);
                        if (iResult == 1)
                        {
                            // There is no break, so if several entries share the NoteId the last
                            // one wins. If none match, CurrentNoteInfo keeps the object that was
                            // just marked "T".
                            for (int i = 0; i < this.sharedNoteInfoList.Count; i++)
                            {
                                if (this.CurrentNoteInfo.NoteId.Equals(this.sharedNoteInfoList[i].NoteId))
                                {
                                    this.CurrentNoteInfo = this.sharedNoteInfoList[i];
                                }
                            }
                            this.SetNoteDetailInfo(this.CurrentNoteInfo, ref this.CurrentPreserveFileInfo);
                        }
                    }
                });
            }
            else
            {
                logger.Error("Timestamp failed!! fileid =====> " + this.CurrentPreserveFileInfo.FileId);


                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    this.pWindow.Hide();

                    //검인에 실패하였습니다.
                    this.DrawPopupMsg(this.strErrorCode, this.strStatusCode, 5);
                }));
            }


            //별도의 검증은 하지 않음
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                this.SetMenuButton();

                this.pWindow.Hide();

                //검인이 완료되었습니다.
                if (bDone)
                    this.DrawResultMsgWindow("인증 받기 완료", "인증이 정상적으로 처리되었습니다.");
            });


            logger.Debug("============ ProcessInspect Thread Ended ============");
        }
        
    }
}
