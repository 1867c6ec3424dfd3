/*
 * Wraps calls to the note server's JSON endpoints as main window methods, and runs the login
 * sequence that fills the project and note views. Each request method first clears strErrorCode,
 * then builds a JObject body and posts it through the shared web helper. It returns 1 for success,
 * 2 when the server answers result "F", and -1 when the reply is empty or anything throws. On 2,
 * strErrorCode holds the server's errorCode, except after the timestamp call. On -1, strStatusCode
 * holds the helper's status code, which callers pass to DrawPopupMsg. ProcessLogin runs the login
 * and project loading on a worker thread and sends each UI change back through the Dispatcher
 * while the progress window is shown.
 */
using iNotePC_v3.Common;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Asks the server to unlock the notes whose ids are in idlist. For ids ["a","b"] the body
        /// is {"idList":["a","b"]}.
        /// </summary>
        int getRequestUnlockNote(List<String> idlist)
        {
            try
            {
                // Cleared first so that a code left by an earlier call is not reported for this
                // one; it is refilled only on an "F" reply.
                strErrorCode = string.Empty;

                JObject jo = new JObject();
                JArray ja = new JArray();

                // With an empty list nothing is added, and the body sent is an empty object {}.
                if (idlist.Count > 0)
                {
                    for (int i = 0; i < idlist.Count; i++)
                    {
                        ja.Add(idlist[i]);
                    }

                    jo.Add("idList", ja);
                }
                string strJSON = jo.ToString();
                logger.Debug("Request Unlock Note json string - " + strJSON);

                // An empty or whitespace-only reply is treated below as a transport failure, not
                // as a server answer.
                string strResult = web.getWebRequestJSON(strServerUrl + "/app/note/unlock.do", strJSON, false);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject jResponseObject = JObject.Parse(strResult);

                    // Only "F" counts as failure; any other result value falls through to return
                    // 1. A missing "result" key makes the indexer yield null, so ToString throws
                    // and the catch returns -1.
                    if (jResponseObject["result"].ToString().Equals("F"))
                    {
                        strErrorCode = jResponseObject["errorCode"].ToString();
                        logger.Error("Request Unlock Note Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    // Read from the helper after the call so that DrawPopupMsg can report the
                    // HTTP-level reason.
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Unlock Note Web errorCode - [" + strStatusCode + "]");

                    return -1;
                }
            }
            catch (Exception e)
            {
                // A reply that is not valid JSON or lacks an expected key also ends here, and the
                // status code is still captured for the caller's popup.
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
                strStatusCode = web.getStatusCode();

                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Copies the listed notes into project prjid. Example: ["n1","n2"] with "p9" gives
        /// {"idList":["n1","n2"],"projectId":"p9"}. The return codes mean the same as in
        /// getRequestUnlockNote.
        /// </summary>
        int getRequestCopyNote(List<String> idlist, string prjid)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject jo = new JObject();
                JArray ja = new JArray();

                if (idlist.Count > 0)
                {
                    for (int i = 0; i < idlist.Count; i++)
                    {
                        ja.Add(idlist[i]);
                    }

                    jo.Add("idList", ja);
                    // projectId is sent only together with a non-empty id list; for an empty list
                    // the body is {} and prjid is dropped.
                    jo.Add("projectId", prjid);
                }
                string strJSON = jo.ToString();
                logger.Debug("Request Copy Note json string - " + strJSON);

                string strResult = web.getWebRequestJSON(strServerUrl + "/app/note/copy.do", strJSON, false);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject jResponseObject = JObject.Parse(strResult);

                    // As with unlock, any result other than "F" is taken as success.
                    if (jResponseObject["result"].ToString().Equals("F"))
                    {
                        strErrorCode = jResponseObject["errorCode"].ToString();
                        logger.Error("Request Copy Note Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Copy Note Web errorCode - [" + strStatusCode + "]");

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
        /// Moves the listed notes to project prjid. The body and return codes are built exactly as
        /// in getRequestCopyNote; only the endpoint differs.
        /// </summary>
        int getRequestMoveNote(List<String> idlist, string prjid)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject jo = new JObject();
                JArray ja = new JArray();

                if (idlist.Count > 0)
                {
                    for (int i = 0; i < idlist.Count; i++)
                    {
                        ja.Add(idlist[i]);
                    }

                    jo.Add("idList", ja);
                    jo.Add("projectId", prjid);
                }
                string strJSON = jo.ToString();
                logger.Debug("Request Move Note json string - " + strJSON);

                string strResult = web.getWebRequestJSON(strServerUrl + "/app/note/move.do", strJSON, false);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject jResponseObject = JObject.Parse(strResult);

                    if (jResponseObject["result"].ToString().Equals("F"))
                    {
                        strErrorCode = jResponseObject["errorCode"].ToString();
                        logger.Error("Request Move Note Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Move Note Web errorCode - [" + strStatusCode + "]");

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
        /// Fetches metadata for the listed notes and rebuilds sharedNoteInfoList from the reply.
        /// Unlike the methods above, it requires result "S": any other value, not just "F", is
        /// handled as a server failure returning 2.
        /// </summary>
        int getRequestNoteInfo(List<String> idlist, string prjid, bool bDelete)
        {
            // One variable is overwritten for each note in the loop and then added to the list.
            StructNoteInfo ni = new StructNoteInfo();

            try
            {
                strErrorCode = string.Empty;

                JObject jo = new JObject();
                JArray ja = new JArray();

                if (idlist.Count > 0)
                {
                    for (int i = 0; i < idlist.Count; i++)
                    {
                        ja.Add(idlist[i]);
                    }

                    jo.Add("idList", ja);

                    // deleteFlag becomes "Y" or "N" from bDelete, but like idList it is sent only
                    // when the list is non-empty.
                    if (bDelete)
                        jo.Add("deleteFlag", "Y");
                    else
                        jo.Add("deleteFlag", "N");
                }
                string strJSON = jo.ToString();
                logger.Debug("Request Note Info json string - " + strJSON);

                string strResult = web.getWebRequestJSON(strServerUrl + "/app/note/info.do", strJSON, false);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject jResponseObject = JObject.Parse(strResult);

                    if (jResponseObject["result"].ToString().Equals("S"))
                    {
                        // If noteList is absent, noteArray is null and the Count below throws,
                        // which the catch turns into -1.
                        JArray noteArray = (JArray)jResponseObject["noteList"];

                        // Cleared only on a successful reply, so after a failure the list keeps
                        // what the previous call stored.
                        sharedNoteInfoList.Clear();

                        if (noteArray.Count > 0)
                        {
                            foreach (JToken item in noteArray)
                            {
                                // Each key is read with ToString. A key missing from any entry
                                // throws and ends the load with -1, leaving the list holding only
                                // the notes added before it.
                                ni.NoteId = item["id"].ToString();
                                // Content and version are not taken from the reply and are reset
                                // to empty and 0; PrjId comes from the caller's prjid, not from
                                // the server.
                                ni.NoteContent = string.Empty;
                                ni.NoteFile = item["orgFileId"].ToString();
                                ni.Version = 0;
                                ni.NoteTitle = item["name"].ToString();
                                ni.Description = item["description"].ToString();
                                ni.PrjId = prjid;
                                ni.UserName = item["creator"].ToString();
                                ni.ModyName = item["modifierName"].ToString();
                                ni.NoteCretDate = item["creDate"].ToString();
                                ni.NoteModyDate = item["modDate"].ToString();
                                ni.Status = item["status"].ToString();
                                ni.Status2 = item["lockFlag"].ToString();    // 공유 노트의 상태
                                ni.PreserveFile = item["pdfFileId"].ToString();
                                ni.OrgFileName = item["orgFileName"].ToString();

                                // The type is chosen by exact, case-sensitive comparison of the
                                // original file's extension. "a.xlsx" gives "e" and "a.doc" gives
                                // "w", while "a.XLSX", "a.pdf" or a name without an extension all
                                // give "p".
                                string ext = Path.GetExtension(ni.OrgFileName);
                                if (ext == ".xlsx" || ext == ".xls")
                                {
                                    ni.NoteType = "e";
                                }
                                else if (ext == ".docx" || ext == ".doc")
                                {
                                    ni.NoteType = "w";
                                }
                                else
                                {
                                    ni.NoteType = "p";
                                }

                                ni.PdfFileName = item["pdfFileName"].ToString();
                                ni.ModifierId = item["modifierId"].ToString();
                                ni.Inspector = item["inspector"].ToString();
                                ni.LockerId = item["lockerId"].ToString();
                                ni.LockerName = item["lockerName"].ToString();
                                ni.RegDate = item["regDate"].ToString();

                                sharedNoteInfoList.Add(ni);
                            }
                        }
                    }
                    else
                    {
                        strErrorCode = jResponseObject["errorCode"].ToString();
                        logger.Error("Request Note Info Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Note Info Web errorCode - [" + strStatusCode + "]");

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
        /// Sends the license key and end date to the server. Only an "F" reply returns 2; any other
        /// parsed reply returns 1.
        /// </summary>
        int getRequestLicenseKey(string licenseKey, string endDate)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject jo = new JObject();

                jo.Add("licenseKey", licenseKey);
                jo.Add("endDate", endDate);

                String strJSON = jo.ToString();
                logger.Debug("Request LicenseKey json string - " + strJSON);

                String strResult = web.getWebRequestJSON(strServerUrl + "/app/auth/license.do", strJSON, false);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject jResponseObject = JObject.Parse(strResult);

                    String strResponse = jResponseObject["result"].ToString();
                    if (strResponse.Equals("F"))
                    {
                        strErrorCode = jResponseObject["errorCode"].ToString();
                        logger.Error("Request LicenseKey Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request LicenseKey Web errorCode - [" + strStatusCode + "]");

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
        /// Sends the old and new password to the server. Return codes follow the same rules as the
        /// other requests.
        /// </summary>
        int getRequestChangePassword(string oldPassword, string newPassword)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject jo = new JObject();

                jo.Add("oldPassword", oldPassword);
                jo.Add("newPassword", newPassword);

                String strJSON = jo.ToString();
                // Unlike the other requests, no JSON is logged here, so the passwords in the body
                // do not reach the debug log.
                logger.Debug("Request Change password");

                String strResult = web.getWebRequestJSON(strServerUrl + "/app/info/password.do", strJSON, false);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject jResponseObject = JObject.Parse(strResult);

                    String strResponse = jResponseObject["result"].ToString();
                    // On "S" a confirmation dialog is shown from inside this method. A result that
                    // is neither "S" nor "F" shows nothing and still returns 1.
                    if (strResponse.Equals("S"))
                    {
                        DrawResultMsgWindow("비밀 번호 변경 완료", "비밀번호가 정상적으로 변경되었습니다.");
                    }
                    else if (strResponse.Equals("F"))
                    {
                        strErrorCode = jResponseObject["errorCode"].ToString();
                        logger.Error("Request Change password Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Change password Web errorCode - [" + strStatusCode + "]");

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
        /// Asks the server to delete a note's file, sent as {"noteId":...}, with the same return
        /// codes as the other requests.
        /// </summary>
        int getRequestPdfDelete(string noteId)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject jo = new JObject();

                jo.Add("noteId", noteId);

                String strJSON = jo.ToString();
                logger.Debug("Request PDF delete json string - " + strJSON);

                var strResult = web.getWebRequestJSON(strServerUrl + "/app/note/deleteFile.do", strJSON, false);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject jResponseObject = JObject.Parse(strResult);


                    if (jResponseObject["result"].ToString().Equals("F"))
                    {
                        strErrorCode = jResponseObject["errorCode"].ToString();
                        logger.Error("Request PDF delete Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request PDF delete Web errorCode - [" + strStatusCode + "]");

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
        /// Downloads a file to disk through the web helper, which returns the literal "success"
        /// once the file is written and otherwise returns the server's JSON reply. bResult is only
        /// ever set to true here, so the caller must set it to false first. A JSON reply other than
        /// "F" returns 1 with bResult unchanged.
        /// </summary>
        int getRequestDownload(string fileId, string noteId, string filePath, string fileExtension, ref bool bResult)
        {
            try
            {
                // Example: filePath "C:\tmp", fileId "123" and fileExtension ".pdf" give
                // "C:\tmp\123.pdf"; the local name uses the file id, not the original file name.
                string fileFullPath = Path.Combine(filePath, fileId + fileExtension);

                strErrorCode = string.Empty;

                JObject jo = new JObject();

                jo.Add("fileId", fileId);
                jo.Add("noteId", noteId);

                String strJSON = jo.ToString();
                logger.Debug("Request Download json string - " + strJSON);

                string strResult = web.getWebRequestDownload(strServerUrl + "/app/file/download.do", strJSON, fileFullPath);
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    // This check must come before parsing, because "success" is not JSON and
                    // JObject.Parse would throw on it.
                    if (strResult.Equals("success"))
                    {
                        bResult = true;
                    }
                    else
                    {
                        JObject jResponseObject = JObject.Parse(strResult);

                        String strResponse = jResponseObject["result"].ToString();
                        if (strResponse.Equals("F"))
                        {
                            strErrorCode = jResponseObject["errorCode"].ToString();
                            logger.Error("Request Download Server fail errorCode - [" + strErrorCode + "]");
                            return 2;
                        }
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Download Web errorCode - [" + strStatusCode + "]");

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
        /// Uploads the file at path as a multipart form field named "file", with the bare file name
        /// and a generic octet-stream content type. fileId and modifyFlag are handed to the helper
        /// unchanged.
        /// </summary>
        int getRequestUpload(string fileId, string modifyFlag, string path)
        {

            try
            {
                strErrorCode = string.Empty;

                var strResult = web.getWebRequestUpload(fileId, modifyFlag, strServerUrl + "/app/file/upload.do",
                new Dictionary<string, object>()
                {
                    { "file", new FormFile { Name = System.IO.Path.GetFileName(path), ContentType = "application/octet-stream", FilePath = path } }
                });
                // A parsed reply other than "F" returns 1, and an empty reply returns -1 with the
                // helper's status code.
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    JObject jResponseObject = JObject.Parse(strResult);

                    String strResponse = jResponseObject["result"].ToString();
                    if (strResponse.Equals("F"))
                    {
                        strErrorCode = jResponseObject["errorCode"].ToString();
                        logger.Error("Request Download Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Upload Web errorCode - [" + strStatusCode + "]");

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
        /// Sends the file at path to the separate timestamp server at strTsServerUrl, together with
        /// the licenseKey and strMacAddress fields. As with download, a literal "success" sets
        /// bResult to true, so the caller must set it to false first.
        /// </summary>
        int getRequestTimestamp(string fileid, string path, ref bool bResult)
        {
            try
            {
                strErrorCode = string.Empty;

                var strResult = web.getWebRequestTimestamp(fileid, licenseKey, strMacAddress, path, strTsServerUrl + "/app/timestamp.do",
                new Dictionary<string, object>()
                {
                    { "file", new FormFile { Name = System.IO.Path.GetFileName(path), ContentType = "application/octet-stream", FilePath = path } }
                });
                if (!string.IsNullOrWhiteSpace(strResult))
                {
                    if (strResult.Equals("success"))
                    {
                        bResult = true;
                    }
                    else
                    {
                        JObject jResponseObject = JObject.Parse(strResult);

                        if (jResponseObject["result"].ToString().Equals("F"))
                        {
                            // The timestamp server's error code is not read, so on this failure
                            // strErrorCode stays empty and callers get only the return value 2.
                            strErrorCode = "";
                            logger.Error("Request Timestatm Server fail!!");
                            return 2;
                        }
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Timestatm Web errorCode - [" + strStatusCode + "]");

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
        /// Writes the UTF-8 bytes of fileData to filePath. FileMode.CreateNew throws IOException if
        /// the file already exists; that and any other exception reach the caller, so true is
        /// returned only after a completed write.
        /// </summary>
        bool ByteArrayToFile(string filePath, string fileData)
        { 
            byte[] byteFile = StringToByte(fileData);

            using (FileStream fs = new FileStream(filePath, FileMode.CreateNew))
            {
                // Closing the writer also closes fs before the using block disposes it.
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(byteFile, 0, byteFile.Length);
                writer.Close();

                return true;
            }
        }

        /// <summary>
        /// Closes the login window, shows the progress window and runs the login on a worker
        /// thread. The thread logs in, loads the project list, selects the first project and its
        /// notes, and switches the folder buttons to the shared view. Every UI access goes through
        /// Dispatcher.Invoke.
        /// </summary>
        public void ProcessLogin(SharedLoginWindow window, string userId, string userPw)
        {
            try
            {
                // Captured by the thread's delegate and shared with the Dispatcher lambdas, which
                // also assign it, so its value after each Invoke can come from the UI thread.
                int iResult = 0;

                window.Close();

                SetProgressPosition();

                // Only the code on the calling thread is inside this try; exceptions thrown on the
                // worker thread are not caught by it.
                Thread workerThread = new Thread(delegate ()
                {
                    //******** Login *********
                    iResult = getRequestLogin(userId, userPw);
                    // 1 means logged in, and only then is the project list requested.
                    if (iResult == 1)
                    {
                        bLogin = true;

                        // Invoke is synchronous, so the views are empty before the new content
                        // list is fetched.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            ClearContentListView();
                            ClearNoteListView();
                            ClearNoteDetailInfo();
                        }));

                        //********** Load Content by login  **********
                        iResult = getRequestContentList();
                        if (iResult == 1)
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                // Zero for an empty list, otherwise the list count; the value
                                // drives both the title text and whether a first project is
                                // selected.
                                if (sharedProjectList.Count <= 0)
                                {
                                    projectListCount = 0;
                                }
                                else
                                {
                                    projectListCount = sharedProjectList.Count;
                                }

                                ContentTitle.Text = " 연구과제 (" + projectListCount + ")";

                                //Content First Data
                                if (projectListCount > 0)
                                {
                                    SetProjectListView(ref sharedProjectList);

                                    // The first row of the freshly filled list view becomes the
                                    // project whose details and notes are loaded.
                                    ContentInfo contentinfo = (ContentInfo)contentListView.Items[0];

                                    // 제일 상단 프로젝트 항목 표시하기
                                    InitContentListItemColor();
                                    
                                    // This request runs inside the Dispatcher lambda, so it
                                    // executes on the UI thread, and its result overwrites the
                                    // shared iResult.
                                    iResult = getRequestContentInfo(ref CurrentProjectInfo, contentinfo.Uid);
                                    if (iResult == 1)
                                    {
                                        GetNoteLIst(contentinfo.Uid, AppStatus.Shared);
                                        // The grey colour marks the selected row, and
                                        // Items.Refresh re-reads the items so the new colour
                                        // shows.
                                        contentinfo.color = "#FFCECECE";
                                        contentListView.Items.Refresh();
                                        SetMenuButton();
                                    }
                                    else
                                    {
                                        logger.Error("Select project info failed!! prjid =====> " + contentinfo.Uid);
                                        DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                                    }

                                    // The detail pane is cleared, then filled again only if a row
                                    // in the note list matches CurrentNoteInfo.NoteId.
                                    ClearNoteDetailInfo();

                                    if (noteListCount > 0)
                                    {
                                        // Scans the first noteListCount rows; the first row whose
                                        // Uid matches is highlighted and its details shown, and
                                        // the loop stops there.
                                        for (int i = 0; i < noteListCount; i++)
                                        {
                                            NoteInfo noteinfo = (NoteInfo)notelistView.Items[i];
                                            if (CurrentNoteInfo.NoteId == noteinfo.Uid)
                                            {
                                                noteinfo.color = "#FFCECECE";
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
                                    NoteTitle.Text = " 연구노트 (0)";
                                }

                                // The personal folder button is greyed and the shared folder
                                // button is highlighted in blue, matching the shared status set
                                // below.
                                btnPersonFolder.Background = new SolidColorBrush(Color.FromArgb(255, 166, 166, 166));
                                textPersonFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                                btnSharedFolder.Background = new SolidColorBrush(Color.FromArgb(255, 48, 117, 181));
                                textSharedFolder.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                            }));

                            // Set on the worker thread after the synchronous Invoke has returned,
                            // so it changes only once the shared view is in place.
                            CurFolderStatus = AppStatus.Shared;
                        }
                        else
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                pWindow.Hide();
                                DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                            }));
                        }
                    }
                    else
                    {
                        // bLogin is reset only for -1 (empty reply or exception); a server
                        // rejection returning 2 leaves it as it was.
                        if (iResult == -1)
                        {
                            bLogin = false;
                        }

                        this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            pWindow.Hide();
                            DrawPopupMsg(strErrorCode, strStatusCode, iResult);
                        }));
                    }

                    // Runs at the end of every path through the thread, so the progress window is
                    // hidden even where a branch has already hidden it.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        pWindow.Hide();
                    }));
                });
                workerThread.Start();

                pWindow.Show();
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Closes the document open in the axOffice control, if there is one; errors from the
        /// control are logged and not rethrown.
        /// </summary>
        private void CloseOpenNote()
        {
            try
            {
                if (axOffice.IsOpened)
                {
                    axOffice.Close();
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception msg => " + e.Message);
                logger.Error("Exception => " + e.StackTrace);
            }
        }

        /// <summary>
        /// Returns bLogin, which ProcessLogin sets to true on a successful login and to false on a
        /// -1 result.
        /// </summary>
        public bool getLoginStatus()
        {
            return bLogin;
        }

        /// <summary>
        /// Reads a whole file into memory. Convert.ToInt32 throws OverflowException if the length
        /// does not fit in an int, that is, for files of 2 GiB or more.
        /// </summary>
        private byte[] FileToByteArray(string filePath)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                int FileSize = System.Convert.ToInt32(fs.Length);
                byte[] byteFile = new BinaryReader(fs).ReadBytes(FileSize);
                fs.Close();

                return byteFile;
            }
        }

        /// <summary>
        /// Decodes with Encoding.Default, while StringToByte encodes with UTF-8. A round trip
        /// through both gives back the text only where the two encodings produce the same bytes, as
        /// for plain ASCII.
        /// </summary>
        private string ByteToString(byte[] strByte)
        {
            string str = Encoding.Default.GetString(strByte);

            return str;
        }

        /// <summary>
        /// Used by ByteArrayToFile to turn its string data into the bytes written to disk.
        /// </summary>
        private byte[] StringToByte(string str)
        {
            byte[] StrByte = Encoding.UTF8.GetBytes(str);

            return StrByte;
        }
    }
}
