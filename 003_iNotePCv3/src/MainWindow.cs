/*
 * Sends each project and note operation to a remote server as a JSON body through web and parses
 * the JSON reply with Newtonsoft.Json.Linq. Every method has the same shape. It clears
 * strErrorCode, builds a request JObject and sends it to strServerUrl plus a fixed path. It then
 * returns 1 on success, 2 when the reply flags a server failure (errorCode copied to
 * strErrorCode), and -1 on an empty reply or any exception (strStatusCode read from
 * web.getStatusCode()). List calls refill sharedProjectList or sharedNoteList, and the info call
 * writes through a ref struct, so callers read those after a 1.
 */
using iNotePC_v3.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Shapes;
using File = System.IO.File;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        #region REST 통신

        /// <summary>
        /// Sends id and pw to the login path. Only a reply whose result is "F" counts as a server
        /// failure and returns 2; any other parsed result returns 1. An empty reply returns -1, and
        /// so does a reply that is not JSON or lacks the result key, because that throws inside the
        /// try.
        /// </summary>
        private int getRequestLogin(string id, string pw)
        {
            try
            {
                // Cleared first so strErrorCode is set only by this call's server failure;
                // strStatusCode is not cleared and is freshly assigned only on the -1 paths.
                strErrorCode = string.Empty;

                string response = web.getWebLogin(strServerUrl + "/app/auth/processing", id, pw);

                // An empty or whitespace-only body is treated as a transport failure, not as a
                // server answer.
                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);

                    // ret["result"] is null when the key is absent, and calling ToString on null
                    // throws; that lands in the catch and gives -1 rather than 2.
                    if (ret["result"].ToString().Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Login Server fail errorCode - [" + strErrorCode + "]");
                        // 2 means the server answered and refused; if errorCode was JSON null, its
                        // ToString is empty, so strErrorCode can be empty here.
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Login Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                // Assigned on the exception path as well, so a caller handling -1 always finds
                // strStatusCode freshly set, whether the network call or JSON parsing threw.
                strStatusCode = web.getStatusCode();
                return -1;
            }

            // Reached for any parsed reply whose result is not "F"; nothing else in the login
            // reply is read.
            return 1;
        }

        /// <summary>
        /// Fetches the project list and rebuilds sharedProjectList from it, one StructProjectInfo
        /// per item of projectList. Unlike the login and note calls, any result other than "S"
        /// counts as failure here and returns 2, leaving the shared list as it was.
        /// </summary>
        private int getRequestContentList()
        {
            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                // Adding a null value creates a property holding JSON null, so the body sent is
                // {"nowPage": null, "perPage": 0}.
                innerObj.Add("nowPage", null);
                innerObj.Add("perPage", 0);

                string response = web.getWebRequestJSON(strServerUrl + "/app/project/list.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);

                    if (ret["result"].ToString().Equals("S"))
                    {
                        // A missing projectList casts to null and Count then throws; the list has
                        // already been cleared by that point, so that -1 leaves sharedProjectList
                        // empty.
                        JArray cont_arr = (JArray)ret["projectList"];
                        // Cleared before the Count check so an empty array on success leaves the
                        // shared list empty instead of keeping the previous projects.
                        sharedProjectList.Clear();
                        if (cont_arr.Count > 0)
                        {
                            foreach (JObject item in cont_arr)
                            {
                                // Declared without an initializer, so the compiler needs every
                                // field assigned before the value is passed to Add; a field added
                                // to the struct must be set in this loop. Being a value type, Add
                                // stores a copy.
                                StructProjectInfo projectInfo;

                                projectInfo.PrjId = item["id"].ToString();
                                projectInfo.PrjCode = item["code"].ToString();
                                projectInfo.Description = item["description"].ToString();
                                projectInfo.MajorDept = item["majorDept"].ToString();
                                // ManageDept, Partner2, Security, TransferDate and AutoPolicy are
                                // not read from the reply and are set to empty; Share and Sibling
                                // are set to 0.
                                projectInfo.ManageDept = string.Empty;
                                projectInfo.OrderDept = item["orderDept"].ToString();
                                projectInfo.Partner1 = item["partnerDept"].ToString();
                                projectInfo.Partner2 = string.Empty;
                                projectInfo.prjEndDate = item["endDate"].ToString();
                                projectInfo.prjStrtDate = item["startDate"].ToString();
                                projectInfo.Security = string.Empty;
                                projectInfo.Share = 0;
                                projectInfo.Sibling = 0;
                                projectInfo.Status = item["status"].ToString();
                                // lockFlag "Y" becomes Status2 "L"; any other value, such as "N"
                                // or JSON null (ToString gives empty), becomes an empty Status2. A
                                // missing lockFlag key throws and returns -1.
                                if (item["lockFlag"].ToString().Equals("Y"))
                                {
                                    projectInfo.Status2 = "L";
                                }
                                else
                                {
                                    projectInfo.Status2 = string.Empty;
                                }
                                // The reply's name goes to Title and its title goes to
                                // BusinessName, the same pairing that getRequestNewContent and
                                // getRequestModifyContent send back.
                                projectInfo.Title = item["name"].ToString();
                                projectInfo.TransferDate = string.Empty;
                                projectInfo.AutoPolicy = string.Empty;
                                projectInfo.BusinessName = item["title"].ToString();
                                projectInfo.ManagerName = item["manager"].ToString();
                                // StorageId, LockerId and LockerName are only read from replies;
                                // the create and modify bodies do not send them.
                                projectInfo.StorageId = item["storageId"].ToString();
                                projectInfo.LockerId = item["lockerId"].ToString();
                                projectInfo.LockerName = item["lockerName"].ToString();

                                sharedProjectList.Add(projectInfo);
                            }
                        }
                    }
                    else
                    {
                        // Reached for any result other than "S"; a reply without errorCode throws
                        // here and returns -1 instead of 2.
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Content List Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Content List Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            // Reached only after an "S" reply, with sharedProjectList holding the projectList
            // items in reply order.
            return 1;
        }

        /// <summary>
        /// Sends one project's fields as a flat JSON object to the create path, using twelve keys
        /// with the same mapping that getRequestModifyContent uses. On "S" a completion message
        /// window is shown here before returning 1. On "F" the error code is kept and 2 is
        /// returned. A result that is neither falls through to 1 with no message.
        /// </summary>
        private int getRequestNewContent(StructProjectInfo projectinfo)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                // The id key carries PrjId even on creation; Status2, Share, Sibling, StorageId
                // and the locker fields are not part of this body.
                innerObj.Add("id", projectinfo.PrjId);
                innerObj.Add("name", projectinfo.Title);
                innerObj.Add("description", projectinfo.Description);
                innerObj.Add("code", projectinfo.PrjCode);
                innerObj.Add("manager", projectinfo.ManagerName);
                innerObj.Add("title", projectinfo.BusinessName);
                innerObj.Add("majorDept", projectinfo.MajorDept);
                innerObj.Add("orderDept", projectinfo.OrderDept);
                innerObj.Add("partnerDept", projectinfo.Partner1);
                innerObj.Add("startDate", projectinfo.prjStrtDate);
                innerObj.Add("endDate", projectinfo.prjEndDate);
                innerObj.Add("status", projectinfo.Status);
                // The whole body is written to the debug log before sending, so field values can
                // be checked there.
                logger.Debug("Request New Content json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/project/create.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);

                    string strresult = ret["result"].ToString();

                    if (strresult.Equals("S"))
                    {
                        // The success message is shown from inside this method, so it is shown
                        // before control returns to the caller.
                        DrawResultMsgWindow("과제 등록 완료", "과제가 정상적으로 등록되었습니다.");
                    }
                    else if (strresult.Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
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
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Builds the same twelve-key body as getRequestNewContent but sends it to the modify path
        /// and shows a modification message on "S". Like creation, only "F" returns 2; any other
        /// result returns 1.
        /// </summary>
        private int getRequestModifyContent(StructProjectInfo projectinfo)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                // PrjId is sent as id; the rest of the body matches the creation mapping field for
                // field.
                innerObj.Add("id", projectinfo.PrjId);
                innerObj.Add("name", projectinfo.Title);
                innerObj.Add("description", projectinfo.Description);
                innerObj.Add("code", projectinfo.PrjCode);
                innerObj.Add("manager", projectinfo.ManagerName);
                innerObj.Add("title", projectinfo.BusinessName);
                innerObj.Add("majorDept", projectinfo.MajorDept);
                innerObj.Add("orderDept", projectinfo.OrderDept);
                innerObj.Add("partnerDept", projectinfo.Partner1);
                innerObj.Add("startDate", projectinfo.prjStrtDate);
                innerObj.Add("endDate", projectinfo.prjEndDate);
                innerObj.Add("status", projectinfo.Status);
                logger.Debug("Request Modify Content json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/project/modify.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);

                    string strresult = ret["result"].ToString();

                    if (strresult.Equals("S"))
                    {
                        DrawResultMsgWindow("과제 수정 완료", "과제가 정상적으로 수정되었습니다.");
                    }
                    else if (strresult.Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Modify Content Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Modify Content Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Deletes projects by id in one request, with the ids placed in an idList array. A null
        /// idlist throws on Count inside the try and returns -1. On "S" a deletion message is
        /// shown; "F" returns 2 and any other result returns 1 without a message.
        /// </summary>
        private int getRequestDeleteContent(List<string> idlist)
        {

            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();

                JArray idArr = new JArray();
                // For an empty list the idList key is left out, so a request is still sent with
                // the body {}.
                if (idlist.Count > 0)
                {
                    for (int i = 0; i < idlist.Count; i++)
                    {
                        // Ids are added in list order, and duplicates are sent as given.
                        idArr.Add(idlist[i]);
                    }
                    innerObj.Add("idList", idArr);
                }
                logger.Debug("Request Delete Content json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/project/delete.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);

                    string strresult = ret["result"].ToString();

                    if (strresult.Equals("S"))
                    {
                        DrawResultMsgWindow("과제 삭제 완료", "과제가 정상적으로 삭제되었습니다.");
                    }
                    else if (strresult.Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Delete Content Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Delete Content Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Fetches one project by id and writes its fields into the caller's struct through ref.
        /// Fields are written one at a time, so a key missing partway through throws with the
        /// earlier fields already written, leaving the caller's struct partly updated, and returns
        /// -1. On an empty reply or a server failure, nothing is written.
        /// </summary>
        private int getRequestContentInfo(ref StructProjectInfo projectinfo, string prjid)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                // The body is just {"id": prjid}; the same single-key shape is used by the project
                // lock, unlock and export calls.
                innerObj.Add("id", prjid);
                logger.Debug("Request Content Info json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/project/info.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);

                    if (ret["result"].ToString().Equals("S"))
                    {
                        // projectData is turned back into JSON text and parsed into its own
                        // JObject; if the key is missing, ToString on null throws and the method
                        // returns -1.
                        JObject obj = JObject.Parse(ret["projectData"].ToString());

                        projectinfo.PrjId = obj["id"].ToString();
                        projectinfo.PrjCode = obj["code"].ToString();
                        projectinfo.Description = obj["description"].ToString();
                        projectinfo.MajorDept = obj["majorDept"].ToString();
                        projectinfo.ManageDept = string.Empty;
                        projectinfo.OrderDept = obj["orderDept"].ToString();
                        projectinfo.Partner1 = obj["partnerDept"].ToString();
                        projectinfo.Partner2 = string.Empty;
                        projectinfo.prjEndDate = obj["endDate"].ToString();
                        projectinfo.prjStrtDate = obj["startDate"].ToString();
                        projectinfo.Security = string.Empty;
                        projectinfo.Share = 0;
                        projectinfo.Sibling = 0;
                        projectinfo.Status = obj["status"].ToString();
                        // Same lock mapping as the list call: "Y" becomes "L" and anything else
                        // becomes empty.
                        if (obj["lockFlag"].ToString().Equals("Y"))
                        {
                            projectinfo.Status2 = "L";
                        }
                        else
                        {
                            projectinfo.Status2 = string.Empty;
                        }
                        projectinfo.Title = obj["name"].ToString();
                        projectinfo.TransferDate = string.Empty;
                        projectinfo.AutoPolicy = string.Empty;
                        projectinfo.BusinessName = obj["title"].ToString();
                        projectinfo.ManagerName = obj["manager"].ToString();
                        projectinfo.StorageId = obj["storageId"].ToString();
                        projectinfo.LockerId = obj["lockerId"].ToString();
                        projectinfo.LockerName = obj["lockerName"].ToString();
                    }
                    else
                    {
                        // Any result other than "S" reads errorCode and returns 2, with
                        // projectinfo left untouched.
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Content info Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Content info Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Locks one project by id. On "S" nothing more happens, so a successful lock returns 1
        /// silently, unlike getRequestUnLockContent, which shows a message. "F" returns 2 and any
        /// other result returns 1.
        /// </summary>
        private int getRequestLockContent(string prjid)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                innerObj.Add("id", prjid);
                logger.Debug("Request Lock Content json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/project/lock.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);

                    string strresult = ret["result"].ToString();

                    // The empty branch keeps "S" out of the "F" check below; it has no action of
                    // its own.
                    if (strresult.Equals("S"))
                    {
                    }
                    else if (strresult.Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Lock Content Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Lock Content Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Works like getRequestLockContent against the unlock path, except that "S" shows an
        /// unlock completion message before returning 1.
        /// </summary>
        private int getRequestUnLockContent(string prjid)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                innerObj.Add("id", prjid);
                logger.Debug("Request UnLock Content json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/project/unlock.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);

                    string strresult = ret["result"].ToString();

                    if (strresult.Equals("S"))
                    {
                        DrawResultMsgWindow("과제 잠금 해제 완료", "과제가 정상적으로 잠금 해제되었습니다.");
                    }
                    else if (strresult.Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request UnLock Content Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request UnLock Content Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Asks the server to export one project, with web writing the download to filePath; the
        /// int and bResult must be read together. A literal "success" reply sets bResult to true
        /// and returns 1. Any other non-empty reply is parsed as JSON: "F" returns 2, and any other
        /// result returns 1 with bResult untouched. bResult is only ever set to true here, so it
        /// should be passed in as false.
        /// </summary>
        private int getRequestExportContent(string prjid,string filePath, ref bool bResult)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                innerObj.Add("id", prjid);
                logger.Debug("Request Export Content json string - " + innerObj.ToString());

                // This call uses the download helper with a target path, and its reply is either
                // the word success or a JSON body.
                string response = web.getWebRequestDownload(strServerUrl + "/app/project/export.do", innerObj.ToString(), filePath);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    if (response.Equals("success"))
                    {
                        bResult = true;
                    }
                    else
                    {
                        // A reply that is neither success nor JSON throws here and returns -1 with
                        // bResult unchanged.
                        JObject ret = JObject.Parse(response);
                        string strresult = ret["result"].ToString();

                        if (strresult.Equals("F"))
                        {
                            strErrorCode = ret["errorCode"].ToString();
                            logger.Error("Request Export Content Server fail errorCode - [" + strErrorCode + "]");
                            return 2;
                        }
                    }                   
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Export Content Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Fetches all notes of project prjid and rebuilds sharedNoteList, one entry per noteList
        /// item. The body carries projectId, a null nowPage, perPage 0 and a listOrderList holding
        /// one object whose property is "C". Any result other than "S" returns 2 and leaves the
        /// shared list as it was.
        /// </summary>
        private int getRequestNoteList(string prjid)
        {
            // A single variable is reused for every item; the assignments below are repeated for
            // each item before its Add.
            StructNoteInfo noteInfo = default(StructNoteInfo);

            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                innerObj.Add("projectId", prjid);
                innerObj.Add("nowPage", null);
                innerObj.Add("perPage", 0);
                JArray listOrderList = new JArray();
                JObject objItem = new JObject();
                objItem.Add("property", "C");
                listOrderList.Add(objItem);
                innerObj.Add("listOrderList", listOrderList);
                logger.Debug("Request Note list json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/note/list.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);

                    if (ret["result"].ToString().Equals("S"))
                    {

                        JArray cont_arr = (JArray)ret["noteList"];
                        // Cleared before the Count check, as in the project list; a missing
                        // noteList key makes Count throw after the clear, leaving sharedNoteList
                        // empty and returning -1.
                        sharedNoteList.Clear();
                        if (cont_arr.Count > 0)
                        {
                            foreach (var item in cont_arr)
                            {
                                noteInfo.NoteId = item["id"].ToString();
                                // NoteContent and Version are not filled from the reply; they are
                                // reset to empty and 0 for each item.
                                noteInfo.NoteContent = string.Empty;
                                noteInfo.NoteFile = item["orgFileId"].ToString();
                                noteInfo.Version = 0;
                                noteInfo.NoteTitle = item["name"].ToString();
                                noteInfo.Description = item["description"].ToString();
                                // PrjId comes from the prjid argument, not from the reply, so
                                // every entry carries the project that was asked for.
                                noteInfo.PrjId = prjid;
                                noteInfo.UserName = item["creator"].ToString();
                                noteInfo.ModyName = item["modifierName"].ToString();
                                noteInfo.NoteCretDate = item["creDate"].ToString();
                                noteInfo.NoteModyDate = item["modDate"].ToString();
                                noteInfo.Status = item["status"].ToString();
                                // Unlike the project mapping, Status2 keeps the raw lockFlag text,
                                // for example "Y", instead of turning it into "L".
                                noteInfo.Status2 = item["lockFlag"].ToString();
                                noteInfo.PreserveFile = item["pdfFileId"].ToString();
                                noteInfo.OrgFileName = item["orgFileName"].ToString();
                                // Path.GetExtension keeps the dot and the original case, and the
                                // comparisons below are case-sensitive. For example, "plan.xlsx"
                                // gives "e" and "memo.doc" gives "w", while "PLAN.XLSX",
                                // "scan.pdf" or an empty name all give "p".
                                string fe = Path.GetExtension(noteInfo.OrgFileName);
                                if (fe == ".xlsx" || fe == ".xls")
                                {
                                    noteInfo.NoteType = "e";
                                }
                                else if (fe == ".docx" || fe == ".doc")
                                {
                                    noteInfo.NoteType = "w";
                                }
                                else
                                {
                                    noteInfo.NoteType = "p";
                                }
                                noteInfo.PdfFileName = item["pdfFileName"].ToString();
                                noteInfo.ModifierId = item["modifierId"].ToString();
                                noteInfo.Inspector = item["inspector"].ToString();
                                noteInfo.LockerId = item["lockerId"].ToString();
                                noteInfo.LockerName = item["lockerName"].ToString();
                                noteInfo.RegDate = item["regDate"].ToString();

                                sharedNoteList.Add(noteInfo);
                            }
                        }
                    }
                    else
                    {
                        // Any result other than "S" reads errorCode and returns 2; sharedNoteList
                        // has not been cleared on this path.
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Note List Server fail errorCode - [" + strErrorCode + "]");
                        return 2;

                    }

                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Note List Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Registers a batch of notes in one request, with each note becoming a ten-key object in
        /// noteList. projectId comes from the prjid argument for every note, so each note's own
        /// PrjId is not sent. An empty list sends {} with no noteList key. Only "F" counts as
        /// failure, and no message is shown on success.
        /// </summary>
        private int getRequestNewNote(List<StructNoteInfo> notelist, string prjid)
        {

            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                JArray noteArr = new JArray();
                if (notelist.Count > 0)
                {
                    for (int i = 0; i < notelist.Count; i++)
                    {
                        JObject obj = new JObject();
                        obj.Add("projectId", prjid);
                        // The note's id and file ids come from the caller's structs; the reply is
                        // checked only for failure, and nothing is read back from it.
                        obj.Add("id", notelist[i].NoteId);
                        obj.Add("name", notelist[i].NoteTitle);
                        obj.Add("description", notelist[i].Description);
                        obj.Add("creator", notelist[i].UserName);
                        obj.Add("creDate", notelist[i].NoteCretDate);
                        obj.Add("status", notelist[i].Status);
                        obj.Add("orgFileId", notelist[i].NoteFile);
                        obj.Add("pdfFileId", notelist[i].PreserveFile);
                        obj.Add("inspector", notelist[i].Inspector);
                        noteArr.Add(obj);
                    }
                    innerObj.Add("noteList", noteArr);
                }
                logger.Debug("Request New Note json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/note/create.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);
                    string strresult = ret["result"].ToString();

                    // Only "F" is a failure here; "S" or any other result falls through to 1.
                    if (strresult.Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request New Note Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request New Note Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Updates a batch of notes, one eight-key object per note. Unlike getRequestNewNote,
        /// projectId comes from each note's own PrjId, and creator and creDate are not sent. Empty
        /// input sends {}. Only "F" returns 2, and no message is shown on success.
        /// </summary>
        private int getRequestModifyNote(List<StructNoteInfo> notelist)
        {

            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                JArray noteArr = new JArray();
                if (notelist.Count > 0)
                {
                    for (int i = 0; i < notelist.Count; i++)
                    {
                        JObject obj = new JObject();
                        // Because projectId is taken per note, a single request may hold notes
                        // from different projects.
                        obj.Add("projectId", notelist[i].PrjId);
                        obj.Add("id", notelist[i].NoteId);
                        obj.Add("name", notelist[i].NoteTitle);
                        obj.Add("description", notelist[i].Description);
                        obj.Add("status", notelist[i].Status);
                        obj.Add("orgFileId", notelist[i].NoteFile);
                        obj.Add("pdfFileId", notelist[i].PreserveFile);
                        obj.Add("inspector", notelist[i].Inspector);
                        noteArr.Add(obj);
                    }
                    innerObj.Add("noteList", noteArr);
                }
                logger.Debug("Request Modify Note json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/note/modify.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);
                    string strresult = ret["result"].ToString();

                    if (strresult.Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Modify Note Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Modify Note Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Deletes notes by id, using the same idList body as getRequestDeleteContent but sent to
        /// the note delete path. Unlike project deletion, only "F" is a failure and no message is
        /// shown here on success. An empty list still sends a request with body {}.
        /// </summary>
        private int getRequestDeleteNote(List<string> idlist)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                JArray idArr = new JArray();
                if (idlist.Count > 0)
                {
                    for (int i = 0; i < idlist.Count; i++)
                    {
                        idArr.Add(idlist[i]);
                    }
                    innerObj.Add("idList", idArr);
                }
                logger.Debug("Request Delete Note json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/note/delete.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);
                    string strresult = ret["result"].ToString();

                    if (strresult.Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Delete Note Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Delete Note Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Locks several notes in one request, where getRequestLockContent takes a single project
        /// id. The body and result handling match getRequestDeleteNote: idList is left out for
        /// empty input, only "F" returns 2, and success is silent.
        /// </summary>
        private int getRequestLockNote(List<string> idlist)
        {
            try
            {
                strErrorCode = string.Empty;

                JObject innerObj = new JObject();
                JArray idArr = new JArray();
                if (idlist.Count > 0)
                {
                    for (int i = 0; i < idlist.Count; i++)
                    {
                        idArr.Add(idlist[i]);
                    }
                    innerObj.Add("idList", idArr);
                }
                logger.Debug("Request Lock Note json string - " + innerObj.ToString());

                string response = web.getWebRequestJSON(strServerUrl + "/app/note/lock.do", innerObj.ToString(), false);

                if (!string.IsNullOrWhiteSpace(response))
                {
                    JObject ret = JObject.Parse(response);
                    string strresult = ret["result"].ToString();

                    // Any result other than "F", including "S", returns 1; the reply does not
                    // report which ids were locked.
                    if (strresult.Equals("F"))
                    {
                        strErrorCode = ret["errorCode"].ToString();
                        logger.Error("Request Lock Note Server fail errorCode - [" + strErrorCode + "]");
                        return 2;
                    }
                }
                else
                {
                    strStatusCode = web.getStatusCode();
                    logger.Error("Request Lock Note Web errorCode - [" + strStatusCode + "]");
                    return -1;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                strStatusCode = web.getStatusCode();
                return -1;
            }

            return 1;
        }

        #endregion
    }
}
