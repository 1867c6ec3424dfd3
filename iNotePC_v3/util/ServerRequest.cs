/*
 * Wraps the client's HTTP calls to its servers. Most public methods build a JSON body, or a
 * multipart form for uploads and timestamps, send it through the HttpClass held in web, and reduce
 * the reply to an integer or bool outcome. Most int-returning methods use 1 for success, 2 when
 * the reply carries a failure result, and -1 when the reply is empty or an exception is thrown.
 * Error and HTTP status codes are not returned directly; they are written into strErrorCode and
 * strStatusCode, which forward to the MainWindow's fields, so callers read them there after a
 * non-1 result. Base addresses come from application settings and from the public fields
 * strUpServerUrl and strLsServerUrl, which are assigned from outside this class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using log4net;
using log4net.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using iNotePC_v3.data;
using iNotePC_v3.data.response;

namespace iNotePC_v3.util
{
	public class ServerRequest
	{
		/// <summary>
		/// Chooses which parts a project export includes. GetRequestExportContent turns it into two
		/// flags: Entire sets both noteCheck and backupCheck, NoteOnly sets only noteCheck,
		/// PreserveFileOnly sets only backupCheck, and None sets neither.
		/// </summary>
		public enum ExportRangeEnum
		{
			None,
			Entire,
			NoteOnly,
			PreserveFileOnly
		}

		private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Created once in the constructor and reused by every request here. After a failed call,
		/// GetStatusCode is read back from this same instance to fill strStatusCode.
		/// </summary>
		private readonly HttpClass web;
		/// <summary>
		/// Holds the shared error state. The two status properties below read and write its fields,
		/// so every failure path depends on this reference being set.
		/// </summary>
		private readonly MainWindow mainWindow;

		public string strServerUrl
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.ServerIP)
					&& !string.IsNullOrWhiteSpace(Properties.Settings.Default.ServerPort))
				{
					return "http://" + Properties.Settings.Default.ServerIP + ":" + Properties.Settings.Default.ServerPort;
				}

				return "";
			}
		}

		private string strTsServerUrl => "http://" + Properties.Settings.Default.ts_ServerIP + ":" + Properties.Settings.Default.ts_ServerPort;

		/// <summary>
		/// Base address for GetRequestUpdateApplication. Nothing in this class assigns it.
		/// </summary>
		public string strUpServerUrl;
		/// <summary>
		/// Base address shared by both verify.do calls, GetRequestUpdateLicenseKey and
		/// GetRequestCertificateLicenseKey. It is also assigned from outside.
		/// </summary>
		public string strLsServerUrl;

		/// <summary>
		/// Forwards to the MainWindow field, so a status stored here after an empty reply or an
		/// exception can be read by the window code once the call returns -1.
		/// </summary>
		private string strStatusCode { get => mainWindow.strStatusCode; set => mainWindow.strStatusCode = value; }
		/// <summary>
		/// Forwards the server-side error code. Most request methods clear it before sending, so a
		/// code from an earlier failure does not linger after a success; the account, update,
		/// license, certificate and project-list calls do not clear it.
		/// </summary>
		private string strErrorCode { get => mainWindow.strErrorCode; set => mainWindow.strErrorCode = value; }

		/// <summary>
		/// Gives other code access to the same HttpClass instance, so their calls go through the
		/// web object these methods use.
		/// </summary>
		public HttpClass GetWebHttp()
		{
			return web;
		}

		/// <summary>
		/// Each ServerRequest owns its own HttpClass. The MainWindow is dereferenced on every path
		/// that stores a status or error code.
		/// </summary>
		public ServerRequest(MainWindow mainWindow)
		{
			this.mainWindow = mainWindow;
			web = new HttpClass();
		}

		/// <summary>
		/// Sends the logout call and ignores its result; neither status property is updated.
		/// </summary>
		public void WebLogout()
		{
			web.GetWebLogout(strServerUrl + "/app/auth/logout");
        }

		/// <summary>
		/// Returns 1 when the reply's result is "S", 2 for any other result value after storing its
		/// errorCode, and -1 for an empty reply or an exception. The body is empty and the third
		/// argument is true, as in the account, update and license calls.
		/// </summary>
		public int GetRequestCheckServerStatus()
		{


			try
			{
				string response = web.GetWebRequestJSON(strServerUrl + "/app/auth/check.do", "", true);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					// A reply without a result key makes ToString on the null token throw, so that
					// case is reported as -1 through the catch rather than 2.
					if (!json["result"].ToString().Equals("S"))
					{
						strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request Check Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					// An empty or whitespace reply counts as a transport failure: the HTTP status
					// is read back from web and stored for the caller.
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Check Server Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("error while checking server status", ex);
                strStatusCode = web.GetStatusCode();
                return -1;
			}

			return 1;
		}

		/// <summary>
		/// Asks the server to delete a note's file, identified by noteId. Only a result of exactly
		/// "F" gives 2; "S" and any other value fall through to 1.
		/// </summary>
		public int GetRequestPdfDelete(string noteId, out string resultMessage)
		{
			resultMessage = null;

			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject
				{
					{ "noteId", noteId }
				};
				logger.Debug("Request PDF delete json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/deleteFile.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					// The message is read before the result check, so the caller gets it on
					// success and on failure alike. The null-conditional leaves it null when the
					// key is absent.
					resultMessage = json["message"]?.ToString();
					if (resultCode.Equals("F"))
					{
						// The null-conditional here means an "F" reply without errorCode stores
						// null instead of throwing, so the method still returns 2.
						strErrorCode = json["errorCode"]?.ToString();
						logger.Error($"Request PDF delete Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request PDF delete Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Sends id and password to the account check. As in GetRequestCheckServerStatus, any
		/// result other than "S" counts as failure and returns 2.
		/// </summary>
		public int GetRequestCheckAccount(string id, string password)
		{
			try
			{
				JObject trjson = new JObject
				{
					{ "id", id },
					{ "password", password }
				};

				string response = web.GetWebRequestJSON(strServerUrl + "/app/auth/account.do", trjson.ToString(), true);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					if (!json["result"].ToString().Equals("S"))
					{
						strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request Check Account Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Check Account Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Asks the update server about newer versions for this license key and installed version.
		/// info is created before the try, so the caller always gets an object back. On 2 or -1
		/// only its strErrorCode or strStatusCode means anything; on success the next-version and
		/// final-version fields are filled.
		/// </summary>
		public int GetRequestUpdateApplication(string appLicenseKey, out UpdateApplicationResponse info)
		{
			info = new UpdateApplicationResponse();
			info.strErrorCode = null;
			info.strStatusCode = null;

			try
			{
				JObject trjson = new JObject();
				// The version string is read from the registry entry named by the argument and
				// sent as it is. updateId is added with a null value.
				string appVersion = RegistryClass.ReadRegistry("201");
				logger.Info("version = " + appVersion);

				trjson.Add("licenseKey", appLicenseKey);
				trjson.Add("version", appVersion);
				trjson.Add("updateId", null);

				// This call goes to strUpServerUrl, not to the main server address.
				string response = web.GetWebRequestJSON(strUpServerUrl + "/app/update.do", trjson.ToString(), true);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					// "S" fills info and "F" returns 2. A result that is neither leaves the
					// version fields unset but still returns 1.
					if (resultCode.Equals("S"))
					{
						info.appNextVersion = json["nextVersion"].ToString();
						info.appNextId = json["nextId"].ToString();
						info.appRestCount = json["restCount"].ToString();
						info.appNextDate = json["nextRegDate"].ToString();

						// restCount must be a plain integer string. int.Parse throws on anything
						// else, and the catch turns that into -1 with the fields above already set
						// on info.
						info.restCount = int.Parse(info.appRestCount);

						info.appNextDescription = json["nextDescription"].ToString();

						info.appFinalVersion = json["finalVersion"].ToString();
						info.appFinalRegDate = json["finalRegDate"].ToString();
					}
					else if (resultCode.Equals("F"))
					{
						// The chained assignment stores the code both in info and in the shared
						// MainWindow field.
						info.strErrorCode = strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request New Content Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					info.strStatusCode = strStatusCode = web.GetStatusCode();
					logger.Error($"Request New Content Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("error while getting update info", ex);
				info.strStatusCode = strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Verifies a license key with verifyType "W", sending the user name, organization and MAC
		/// address. The reply's result code is copied into info whatever it is.
		/// </summary>
		public int GetRequestUpdateLicenseKey(string key, string name, string macaddr, string appCompany, string appType, out LicenseKeyInfo info)
		{
			info = new LicenseKeyInfo();

			try
			{
				JObject trjson = new JObject();

				trjson.Add("verifyType", "W");
				trjson.Add("licenseKey", key);
				trjson.Add("userName", name);
				trjson.Add("organization", appCompany);
				trjson.Add("mac", macaddr);

				string response = web.GetWebRequestJSON(strLsServerUrl + "/app/verify.do", trjson.ToString(), true);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					// Because result is stored before branching, callers can tell "S", "F" and any
					// other value apart even when the method returns 1.
					info.result = resultCode;

					if (resultCode.Equals("S"))
					{
						string inputappStartData = json["startDate"].ToString();
						string inputappEndDate = json["endDate"].ToString();

						// Start and end dates arrive as eight digits, year then month then day,
						// and are rewritten with dashes, e.g. "12345678" becomes "1234-56-78". A
						// string shorter than eight characters makes Substring throw, which ends
						// in -1 with info partly filled.
						info.appStartDate = inputappStartData.Substring(0, 4) + "-" + inputappStartData.Substring(4, 2) + "-" + inputappStartData.Substring(6, 2);
						info.appEndDate = inputappEndDate.Substring(0, 4) + "-" + inputappEndDate.Substring(4, 2) + "-" + inputappEndDate.Substring(6, 2);

						info.appType = json["licenseType"].ToString();
						info.appYear = json["licensePeriod"].ToString();
					}
					else if (resultCode.Equals("F"))
					{
						info.strErrorCode = strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request New Content Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					info.strStatusCode = strStatusCode = web.GetStatusCode();
					logger.Error($"Request New Content Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				info.strStatusCode = strStatusCode = web.GetStatusCode();
				return -1;
			}


			return 1;
		}

		/// <summary>
		/// Sends the key and its end date to the main server with the third argument false. Only
		/// "F" gives 2; "S" and any unknown result both return 1.
		/// </summary>
		public int GetRequestRegistLicenseKey(string key, string endDate)
		{
			try
			{
				JObject trjson = new JObject();

				trjson.Add("licenseKey", key);
				trjson.Add("endDate", endDate);

				string response = web.GetWebRequestJSON(strServerUrl + "/app/info/license.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (!resultCode.Equals("S"))
					{
						if (resultCode.Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							logger.Error($"Request New Content Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request New Content Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Locks the listed notes. An empty list sends an empty object without an idList key rather
		/// than an empty array, and the reply decides the outcome.
		/// </summary>
		public int GetRequestLockNote(List<string> idlist, out string resultMessage)
		{
			resultMessage = "";
            try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				var arrayJson = new JArray();

				if (idlist.Count > 0)
				{
					for (int idx = 0; idx < idlist.Count; idx++)
					{
						arrayJson.Add(idlist[idx]);
					}

					trjson.Add("idList", arrayJson);
				}

				logger.Debug("Request Lock Note json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/lock.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
                    // The message is kept on every parsed reply, not only on failure, so the
                    // caller can show it in both cases.
                    resultMessage = json["message"]?.ToString();

                    if (resultCode.Equals("F"))
					{
						strErrorCode = json["errorCode"]?.ToString();
						logger.Error($"Request Lock Note Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Lock Note Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("error while locking note", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Builds the same body as GetRequestLockNote but gives back no message. Here errorCode is
		/// read without a null check, so an "F" reply that lacks it throws and returns -1 instead
		/// of 2.
		/// </summary>
		public int GetRequestUnlockNote(List<string> idlist)
		{
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				var arrayJson = new JArray();

				if (idlist.Count > 0)
				{
					for (int idx = 0; idx < idlist.Count; idx++)
					{
						arrayJson.Add(idlist[idx]);
					}

					trjson.Add("idList", arrayJson);
				}

				logger.Debug("Request Unlock Note json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/unlock.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (resultCode.Equals("F"))
					{
						strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request Unlock Note Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Unlock Note Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("언락 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		// 시점인증 체크
		public bool CheckTimestamp()
		{
			if (string.IsNullOrEmpty(strServerUrl))
			{
				return false;
			}

			string response = web.GetWebRequestJSON(strServerUrl + "/app/timestampCheck.do", "", false);

			try
			{
				TimestampResponse result = JsonConvert.DeserializeObject<TimestampResponse>(response);
				logger.Info($"시점 인증 결과 = {result.result}/{result.tsUse}");

				return result.result == "S" && result.tsUse != null && result.tsUse == "Y";
			}
			catch (Exception e)
			{
				logger.Error("시점인증체크 여부 처리 중 오류", e);
			}

			return false;
		}

		/// <summary>
		/// Sends one file for timestamping as a multipart form, together with fileId, the license
		/// key from AppData and the MAC address. isResult is only ever set to true here, so on
		/// return it keeps the caller's value unless the reply is the literal "success".
		/// </summary>
		public int GetRequestTimestamp(bool useSharedFolderTsServer, string macAddress, string fileId, string path, ref bool isResult)
		{
			try
			{
				strErrorCode = string.Empty;

				string serverUrl = ((useSharedFolderTsServer) ? strServerUrl : strTsServerUrl) + "/app/timestamp.do";
				logger.Info($"시점 인증 요청 :: 공유 폴더 TS 사용 여부 = {useSharedFolderTsServer}, mac = {macAddress}, path = {path}, serverUrl = {serverUrl}");
				string responseTimestamp = web.GetWebRequestTimestamp(fileId, AppData.appLicenseKey, macAddress, path, serverUrl, new Dictionary<string, object>
				{
					{
						"file",
						new FormFile
						{
							Name = Path.GetFileName(path),
							ContentType = "application/octet-stream",
							FilePath = path
						}
					}
				});

				// 요청한 응답이 있다면
				if (!string.IsNullOrWhiteSpace(responseTimestamp))
				{
					// 성공
					if (responseTimestamp.Equals("success"))
					{
						isResult = true;
					}

					// 실패
					else
					{
						// Any reply other than "success" is parsed as JSON. "F" gives 2 with
						// strErrorCode blanked; another result returns 1 with isResult unchanged;
						// non-JSON text throws and returns -1.
						if (JObject.Parse(responseTimestamp)["result"].ToString().Equals("F"))
						{
							strErrorCode = "";
							logger.Error("Request Timestamp Server fail!!");
							return 2;
						}
					}
				}

				// 응답 결과 값이 없을 경우
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Timestamp Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}

			// 에러가 발생할 경우
			catch (Exception ex)
			{
				logger.Error("error while request timestatmp", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Fetches one project by id and copies its projectData fields into the caller's object,
		/// which is changed in place. Fields the reply does not supply (ManageDept, Partner2,
		/// Security, TransferDate, AutoPolicy, Share, Sibling) are reset to empty or 0 on each
		/// success, so earlier values there are lost.
		/// </summary>
		public int GetRequestProjectInfo(ref ProjectInfoClass projectinfo, string projectId)
		{
			var stopWatch = new Stopwatch();
			stopWatch.Start();

			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();

				trjson.Add("id", projectId);

				var response = web.GetWebRequestJSON(strServerUrl + "/app/project/info.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					var userAuth = json["authority"]?.ToString();

					// 성공응답
					if (json["result"].ToString().Equals("S"))
					{
						// projectData is re-parsed from its string form into its own JObject.
						// Every key read below is required: a missing one makes ToString throw,
						// and the method returns -1 with projectinfo partly updated.
						JObject pj = JObject.Parse(json["projectData"].ToString());

						projectinfo.PrjId = pj["id"].ToString();
						projectinfo.PrjCode = pj["code"].ToString();
						projectinfo.Description = pj["description"].ToString();
						projectinfo.MajorDept = pj["majorDept"].ToString();
						projectinfo.ManageDept = String.Empty;
						projectinfo.OrderDept = pj["orderDept"].ToString();
						projectinfo.Partner1 = pj["partnerDept"].ToString();
						projectinfo.Partner2 = String.Empty;
						projectinfo.prjEndDate = pj["endDate"].ToString();
						projectinfo.prjStrtDate = pj["startDate"].ToString();
						projectinfo.Security = String.Empty;
						projectinfo.Share = 0;
						projectinfo.Sibling = 0;
						projectinfo.Status = pj["status"].ToString();

						// lockFlag "Y" becomes Status2 "L" and any other value an empty Status2.
						// GetRequestContentList applies the same rule to each list entry.
						if (pj["lockFlag"].ToString().Equals("Y"))
						{
							projectinfo.Status2 = "L";
						}
						else
						{
							projectinfo.Status2 = String.Empty;
						}

						projectinfo.Title = pj["name"].ToString();
						projectinfo.TransferDate = String.Empty;
						projectinfo.AutoPolicy = String.Empty;
						projectinfo.BusinessName = pj["title"].ToString();
						projectinfo.ManagerName = pj["manager"].ToString();
						projectinfo.ManagerId = pj["managerId"].ToString();
						projectinfo.StorageId = pj["storageId"].ToString();
						projectinfo.LockerId = pj["lockerId"].ToString();
						projectinfo.LockerName = pj["lockerName"].ToString();
					}
					// 실패 응답
					else
					{
						{
							// Any result other than "S" is treated as failure here, and errorCode
							// must be present or the read throws into -1.
							strErrorCode = json["errorCode"].ToString();
							logger.Error($"Request Content info Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				// 응답 없음
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Content info Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("error while requesting content-info", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			// The elapsed time is logged only on the success path; the early returns skip it.
			logger.Info("과제 목록 다운로드 소요 시간 = " + stopWatch.ElapsedMilliseconds + "ms");
			return 1;
		}

		/// <summary>
		/// Verifies a license with the caller's verifyType against strLsServerUrl and hands back
		/// the deserialized reply in data. data stays null on -1 and is set on both 1 and 2. On an
		/// empty reply the HTTP status goes to the shared strStatusCode; on an exception it goes
		/// only to webStatusCode.
		/// </summary>
		public int GetRequestCertificateLicenseKey(string licenseKey, string userName, string company, string type, string macaddr, out CertificateLicenseResponse data, out string webStatusCode)
		{
			data = null;
			webStatusCode = "";

			try
			{
				JObject requestParams = new JObject();

				requestParams.Add("verifyType", type);
				requestParams.Add("licenseKey", licenseKey);
				requestParams.Add("userName", userName);
				requestParams.Add("organization", company);
				requestParams.Add("mac", macaddr);

				string response = web.GetWebRequestJSON(strLsServerUrl + "/app/verify.do", requestParams.ToString(), true);

				if (!string.IsNullOrWhiteSpace(response))
				{
					data = JsonConvert.DeserializeObject<CertificateLicenseResponse>(response);

					// Only "F" counts as failure, so "S" and any other result return 1 and
					// checking data.result is left to the caller.
					if (data.result == "F")
					{
						strErrorCode = data.errorCode;
						logger.Error($"Request Certificate Product fail errorCode - [{strErrorCode}]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Certificate Product Web errorCode - [{strStatusCode}]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("error while reading license-certificate", ex);
				webStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/**
			 * 로그인 요청
			 * @param id
			 * @param pw
			 * @param userUuid
			 * @return
			 */
		public int GetRequestLogin(string id, string pw, out string userUuid)
		{
			// userUuid is cleared first, so it stays empty on every path except a reply whose
			// result is "S".
			userUuid = "";
			try
			{
				strErrorCode = string.Empty;
				var response = web.GetWebLogin(strServerUrl + "/app/auth/processing", id, pw);

				if (!string.IsNullOrWhiteSpace(response))
				{
					LoginResponse loginResponse = JsonConvert.DeserializeObject<LoginResponse>(response);

					// On "S" the reply's userId is handed back. If the reply has no result,
					// loginResponse.result is null and Equals throws, which ends as -1.
					if (!loginResponse.result.Equals("S"))
					{
						strErrorCode = loginResponse.errorCode;
						logger.Error($"Request Login Server fail errorCode - [{strErrorCode}]");
						return 2;
					}
					else
					{
						userUuid = loginResponse.userId;
						logger.Info("로그인 완료. UUID = " + loginResponse.userId);
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Login Web errorCode - [{strStatusCode}]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("로그인 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		 /**
		    * 노트 업로드
		    *
		    * @param fileId
		    * @param modifyFlag
		    * @param path
		    * @return
		    */
		 public int GetRequestUpload(string fileId, string modifyFlag, string path)
		{
			var sw1 = new Stopwatch();
			sw1.Start();

			try
			{
				strErrorCode = string.Empty;

				var response = web.GetWebRequestUpload(fileId, modifyFlag, strServerUrl +
							 "/app/file/upload.do", new Dictionary<string, FormFile>
					{
						{
							"file",
							new FormFile
							{
								Name = Path.GetFileName(path),
								ContentType = "application/octet-stream",
								FilePath = path
							}
						}
					});

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					if (json["result"].ToString().Equals("F"))
					{
						strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request Download Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Upload Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error($"eror while upload file [{path}]", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			// The elapsed time is logged only when the upload reaches the success return.
			logger.Info($"노트 업로드 소요 시간 = {sw1.ElapsedMilliseconds} ms");

			return 1;
		}

		/**
		    * 노트 다운로드 (파일명 지정)
		    * @param fileId
		    * @param noteId
		    * @param saveToFullPath
		    * @return
		    */
		 public bool GetRequestDownload(string fileId, string noteId, string saveToFullPath)
		{
			var sw1 = new Stopwatch();
			sw1.Start();

			try
			{
				strErrorCode = string.Empty;
				JObject trjson = new JObject();

				trjson.Add("fileId", fileId);
				trjson.Add("noteId", noteId);
				var response = web.GetWebRequestDownload(strServerUrl + "/app/file/download.do", trjson.ToString(), saveToFullPath);

				if (!string.IsNullOrWhiteSpace(response))
				{
					// A reply other than "success" is expected to be JSON; plain text makes
					// JObject.Parse throw and the method returns false.
					if (!response.Equals("success"))
					{
						JObject json = JObject.Parse(response);
						if (json["result"].ToString().Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							logger.Error($"Request Download Server fail errorCode - [{ strErrorCode }]");
							return false;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Download Web errorCode - [{ strStatusCode }]");
					return false;
				}
			}
			catch (Exception ex)
			{
				logger.Error("error while request download file", ex);
				strStatusCode = web.GetStatusCode();
				return false;
			}

			logger.Info($"노트 파일 다운로드 소요 시간 = {sw1.ElapsedMilliseconds} ms");

			return true;
		}

		/// <summary>
		/// The target path is filePath joined with fileId plus fileExtension. For example, folder
		/// "notes", id "a1" and ".pdf" give notes\a1.pdf on Windows. isResult becomes true only for
		/// the literal "success" reply.
		/// </summary>
		public int GetRequestDownload(string fileId, string noteId, string filePath, string fileExtension, ref bool isResult)
		{
			var sw1 = new Stopwatch();
			sw1.Start();

			try
			{
				var saveToFullPath = Path.Combine(filePath, fileId + fileExtension);
				strErrorCode = string.Empty;

				JObject trjson = new JObject();

				trjson.Add("fileId", fileId);
				trjson.Add("noteId", noteId);
				var response = web.GetWebRequestDownload(strServerUrl + "/app/file/download.do", trjson.ToString(), saveToFullPath);

				if (!string.IsNullOrWhiteSpace(response))
				{
					if (response.Equals("success"))
					{
						isResult = true;
					}
					else
					{
						JObject json = JObject.Parse(response);
						if (json["result"].ToString().Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							logger.Error($"Request Download Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Download Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("다운로드 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			logger.Info($"노트 파일 다운로드 소요 시간 = {sw1.ElapsedMilliseconds} ms");

			return 1;
		}

		/// <summary>
		/// Sends the old and new passwords. The debug line before the call records only that a
		/// change was requested, not the body. Only result "F" gives 2, so "S" and any other value
		/// return 1.
		/// </summary>
		public int GetRequestChangePassword(string oldPassword, string newPassword)
		{
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				trjson.Add("oldPassword", oldPassword);
				trjson.Add("newPassword", newPassword);

				logger.Debug("Request Change password");

				string response = web.GetWebRequestJSON(strServerUrl + "/app/info/password.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (!resultCode.Equals("S"))
					{
						if (resultCode.Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							logger.Error($"Request Change password Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Change password Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("비밀번호 변경 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Requests the whole project list in one call (nowPage null, perPage 0). list starts as an
		/// empty list and is replaced by the reply's projectList only when result is "S".
		/// </summary>
		public int GetRequestContentList(out List<ProjectInfoClass> list)
		{
			list = new List<ProjectInfoClass>();

			try
			{
				JObject requestParams = new JObject();
				requestParams.Add("nowPage", null);
				requestParams.Add("perPage", 0);

				string response = web.GetWebRequestJSON(strServerUrl + "/app/project/list.do", requestParams.ToString(), false);
				// An empty reply is turned into an exception, so it goes through the catch: the
				// status is stored and -1 is returned.
				if (string.IsNullOrWhiteSpace(response))
				{
					throw new ArgumentException("project-list response is empty");
				}

				ContentListResponse result = JsonConvert.DeserializeObject<ContentListResponse>(response);

				// Here any result other than "S" gives 2, and no error line is logged for that
				// case.
				if (result.result == "S")
				{
					list = result.projectList;

					for (int idx = 0; idx < list.Count; idx++)
					{
						// lockFlag "Y" maps to Status2 "L" and anything else to empty, matching
						// GetRequestProjectInfo.
						list[idx].Status2 = list[idx].lockFlag == "Y" ? "L" : "";
					}

					return 1;
				}
				else
				{
					strErrorCode = result.errorCode;
					return 2;
				}
			}
			catch (Exception ex)
			{
				logger.Error("과제 목록 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}
		}

		/// <summary>
		/// Sends the same idList body to one of two endpoints. An empty list sends an empty object.
		/// The message is returned on every parsed reply, and only "F" gives 2.
		/// </summary>
		public int RequestInspection(RequestMode requesting, List<string> idlist, out string resultMessage)
		{
			resultMessage = "";

			try
			{
				strErrorCode = string.Empty;

				var requestJson = new JObject();
				var arrayId = new JArray();

				if (idlist.Count > 0)
				{
					foreach (var noteId in idlist)
					{
						arrayId.Add(noteId);
					}

					requestJson.Add("idList", arrayId);
				}

				// Logs only the number of targets and the mode, not the ids themselves.
				logger.Debug($"노트 점검/점검 취소 요청 :: 대상 = {idlist.Count}, 점검 = {requesting.ToString()}");

				// RequestMode.Request picks requestInspection; any other mode picks
				// cancelInspection.
				var serverUrl = requesting == RequestMode.Request ? $"{strServerUrl}/app/note/requestInspection.do" : $"{strServerUrl}/app/note/cancelInspection.do";

				var response = web.GetWebRequestJSON(serverUrl, requestJson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					var json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					resultMessage = json["message"]?.ToString();
					if (resultCode.Equals("F"))
					{
						strErrorCode = json["errorCode"]?.ToString();
						logger.Error($"Request Delete Note Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Delete Note Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("노트 삭제 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Deletes the listed notes, and an empty list sends an empty object without idList. The
		/// message is returned on success and on failure. Unlike the lock and inspection calls,
		/// errorCode is required on an "F" reply, since its absence throws and yields -1.
		/// </summary>
		public int GetRequestDeleteNote(List<string> idlist, out string resultMessage)
		{
			resultMessage = "";

			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				var arrayJson = new JArray();

				if (idlist.Count > 0)
				{
					foreach (var id in idlist)
					{
						arrayJson.Add(id);
					}

					trjson.Add("idList", arrayJson);
				}

				logger.Debug("삭제 요청 - " + idlist.Count);

				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/delete.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					resultMessage = json["message"]?.ToString();
					if (resultCode.Equals("F"))
					{
						strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request Delete Note Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Delete Note Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("노트 삭제 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Sends one JSON object per note under noteList. projectId comes from each note's own
		/// PrjId, whereas GetRequestNewNote stamps every entry with its prjid argument. An empty
		/// list sends an empty object.
		/// </summary>
		public int GetRequestModifyNote(List<NoteInfoClass> notelist)
		{
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				var arrayJson = new JArray();

				if (notelist.Count > 0)
				{
					for (int idx = 0; idx < notelist.Count; idx++)
					{
						JObject nl = new JObject();
						nl.Add("projectId", notelist[idx].PrjId);
						nl.Add("id", notelist[idx].NoteId);
						nl.Add("name", notelist[idx].NoteTitle);
						nl.Add("description", notelist[idx].Description);
						nl.Add("status", notelist[idx].Status);
						nl.Add("orgFileId", notelist[idx].NoteFile);
						nl.Add("pdfFileId", notelist[idx].PreserveFile);
						nl.Add("inspector", notelist[idx].Inspector);

						arrayJson.Add(nl);
					}
					trjson.Add("noteList", arrayJson);
				}

				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/modify.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (resultCode.Equals("F"))
					{
						strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request Modify Note Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Modify Note Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("노트 수정 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}
		/// <summary>
		/// Copies the listed notes into project prjid. projectId is added only together with a
		/// non-empty idList, so an empty list sends an empty object with no target project.
		/// </summary>
		public int GetRequestCopyNote(List<string> idlist, string prjid)
		{
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				var arrayJson = new JArray();

				if (idlist.Count > 0)
				{
					for (int idx = 0; idx < idlist.Count; idx++)
					{
						arrayJson.Add(idlist[idx]);
					}
					trjson.Add("idList", arrayJson);
					trjson.Add("projectId", prjid);
				}

				logger.Debug("Request Copy Note json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/copy.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (resultCode.Equals("F"))
					{
						strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request Copy Note Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Copy Note Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Mirrors GetRequestCopyNote but posts to the move endpoint. The same rule applies:
		/// projectId is sent only alongside a non-empty idList.
		/// </summary>
		public int RequestMoveNote(List<string> idlist, string prjid)
		{
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				var arrayJson = new JArray();

				if (idlist.Count > 0)
				{
					for (int idx = 0; idx < idlist.Count; idx++)
					{
						arrayJson.Add(idlist[idx]);
					}
					trjson.Add("idList", arrayJson);
					trjson.Add("projectId", prjid);
				}

				logger.Debug("Request Move Note json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/move.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (resultCode.Equals("F"))
					{
						strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request Move Note Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Move Note Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("이동 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Creates a project from projectinfo using the server's field names. Title is sent as
		/// name, BusinessName as title and Partner1 as partnerDept, the reverse of the mapping in
		/// GetRequestProjectInfo. Only "F" gives 2.
		/// </summary>
		public int GetRequestNewContent(ProjectInfoClass projectinfo)
		{
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();

				trjson.Add("id", projectinfo.PrjId);
				trjson.Add("name", projectinfo.Title);
				trjson.Add("description", projectinfo.Description);
				trjson.Add("code", projectinfo.PrjCode);
				trjson.Add("manager", projectinfo.ManagerName);
				trjson.Add("title", projectinfo.BusinessName);
				trjson.Add("majorDept", projectinfo.MajorDept);
				trjson.Add("orderDept", projectinfo.OrderDept);
				trjson.Add("partnerDept", projectinfo.Partner1);
				trjson.Add("startDate", projectinfo.prjStrtDate);
				trjson.Add("endDate", projectinfo.prjEndDate);
				trjson.Add("status", projectinfo.Status);

				logger.Debug("Request New Content json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/project/create.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (!resultCode.Equals("S"))
					{
						if (resultCode.Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							logger.Error($"Request New Content Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request New Content Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}


			return 1;
		}

		/// <summary>
		/// Builds the same body as GetRequestNewContent, id included, and posts it to modify
		/// instead of create, so a change to one field mapping belongs in both methods.
		/// </summary>
		public int GetRequestModifyContent(ProjectInfoClass projectinfo)
		{
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();

				trjson.Add("id", projectinfo.PrjId);
				trjson.Add("name", projectinfo.Title);
				trjson.Add("description", projectinfo.Description);
				trjson.Add("code", projectinfo.PrjCode);
				trjson.Add("manager", projectinfo.ManagerName);
				trjson.Add("title", projectinfo.BusinessName);
				trjson.Add("majorDept", projectinfo.MajorDept);
				trjson.Add("orderDept", projectinfo.OrderDept);
				trjson.Add("partnerDept", projectinfo.Partner1);
				trjson.Add("startDate", projectinfo.prjStrtDate);
				trjson.Add("endDate", projectinfo.prjEndDate);
				trjson.Add("status", projectinfo.Status);

				logger.Debug("Request Modify Content json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/project/modify.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (!resultCode.Equals("S"))
					{
						if (resultCode.Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							logger.Error($"Request Modify Content Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Modify Content Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}


			return 1;
		}

		/// <summary>
		/// Deletes projects by id; an empty list sends an empty object. Only "F" gives 2, so "S"
		/// and any unknown result return 1.
		/// </summary>
		public int GetRequestDeleteContent(List<string> idlist)
		{
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				var arrayJson = new JArray();

				if (idlist.Count > 0)
				{
					for (int idx = 0; idx < idlist.Count; idx++)
					{
						arrayJson.Add(idlist[idx]);
					}
					trjson.Add("idList", arrayJson);
				}

				logger.Debug("Request Delete Content json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/project/delete.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (!resultCode.Equals("S"))
					{
						if (resultCode.Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							logger.Error($"Request Delete Content Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Delete Content Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Locks one project. On an "F" reply, authority and message are taken from the reply. Both
		/// out values stay null on 1 and -1.
		/// </summary>
		public int GetRequestLockContent(string prjid, out string authority, out string message)
		{
			authority = null;
			message = null;

			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();

				trjson.Add("id", prjid);

				logger.Debug("Request Lock Content json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/project/lock.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (!resultCode.Equals("S"))
					{
						if (resultCode.Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							authority = json["authority"]?.ToString();
							message = json["message"]?.ToString();

							// When the reply has no message or an empty one, a fixed default text
							// is used, so a return of 2 always comes with a message to show.
							if (string.IsNullOrEmpty(message))
							{
								message = "권한이 없어 과제를 잠글 수 없습니다";
							}

							logger.Error($"Request Lock Content Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Lock Content Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}


			return 1;
		}

		/// <summary>
		/// Unlocks one project. resultMessage is set only on an "F" reply; success, an unknown
		/// result and -1 all leave it null.
		/// </summary>
		public int GetRequestUnLockContent(string prjid, out string resultMessage)
		{
			resultMessage = null;

			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();

				trjson.Add("id", prjid);

				logger.Debug("Request UnLock Content json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/project/unlock.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					if (!resultCode.Equals("S"))
					{
						if (resultCode.Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							resultMessage = json["message"]?.ToString();
							logger.Error($"Request UnLock Content Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request UnLock Content Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Downloads a project export to filePath. exportRange becomes the two boolean flags, and
		/// the default None sends both as false. isResult is set to true only for the literal
		/// "success" reply.
		/// </summary>
		public int GetRequestExportContent(string prjid, string filePath, ref bool isResult, out string resultMessage, ExportRangeEnum exportRange = ExportRangeEnum.None)
		{
			resultMessage = null;

			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();

				trjson.Add("id", prjid);
				trjson.Add("noteCheck", exportRange == ExportRangeEnum.Entire || exportRange == ExportRangeEnum.NoteOnly);
				trjson.Add("backupCheck", exportRange == ExportRangeEnum.Entire || exportRange == ExportRangeEnum.PreserveFileOnly);

				logger.Debug("Request Export Content json string - " + trjson.ToString());

				string response = web.GetWebRequestDownload(strServerUrl + "/app/project/export.do", trjson.ToString(), filePath);

				if (!string.IsNullOrWhiteSpace(response))
				{
					if (response.Equals("success"))
					{
						isResult = true;
					}
					else   // 예외처리
					{
						JObject json = JObject.Parse(response);

						// The message is read before the result check, so it is filled even when
						// the method ends up returning 1 or -1.
						resultMessage = json["message"]?.ToString();

						// If result is missing, the null-conditional gives null and calling Equals
						// on it throws, so that reply ends as -1 with resultMessage already
						// filled.
						if ((json["result"]?.ToString()).Equals("F"))
						{
							strErrorCode = json["errorCode"].ToString();
							logger.Error($"Request Export Content Server fail errorCode - [{ strErrorCode }]");
							return 2;
						}
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Export Content Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("내보내기 요청 중 오류", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}


		#region Note

		/// <summary>
		/// Convenience overload that drops the userId from the reply.
		/// </summary>
		public int GetRequestNoteInfo(List<string> idlist, string prjid, bool bDelete, out List<NoteInfoClass> noteList)
		{
			string userId;
			return GetRequestNoteInfo(idlist, prjid, bDelete, out noteList, out userId);
		}

		/// <summary>
		/// Fetches notes by id. deleteFlag, "Y" when bDelete is true and "N" otherwise, is sent
		/// only together with a non-empty idList. On "S", userId comes from the reply and each
		/// returned note gets the caller's prjid and a NoteType derived from its original file
		/// extension. Any other result gives 2.
		/// </summary>
		public int GetRequestNoteInfo(List<string> idlist, string prjid, bool bDelete, out List<NoteInfoClass> noteList, out string userId)
		{
			noteList = new List<NoteInfoClass>();
			userId = null;

			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				var arrayJson = new JArray();

				if (idlist.Count > 0)
				{
					for (int idx = 0; idx < idlist.Count; idx++)
					{
						arrayJson.Add(idlist[idx]);
					}
					trjson.Add("idList", arrayJson);
					if (bDelete)
					{
						trjson.Add("deleteFlag", "Y");
					}
					else
					{
						trjson.Add("deleteFlag", "N");
					}
				}
				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/info.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					NoteListResponse result = JsonConvert.DeserializeObject<NoteListResponse>(response);

					if (result.result == "S")
					{
						userId = result.userId;

						for (int idx = 0; idx < result.noteList.Count; idx++)
						{
							result.noteList[idx].PrjId = prjid;

							// Path.GetExtension keeps the leading dot, e.g. "report.docx" gives
							// ".docx", and gives an empty string for a name without one.
							// NoteTypeHelper maps that value to a NoteType.
							string extension = Path.GetExtension(result.noteList[idx].OrgFileName);

							result.noteList[idx].NoteType = NoteTypeHelper.GetNoteTypeFromExtension(extension);
						}

						noteList = result.noteList;
					}
					else
					{
						strErrorCode = result.errorCode;
						logger.Error($"Request Note Info Server fail errorCode - [{ strErrorCode }]");
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Note Info Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error($"노트 목록 조회 중 오류. prjId={prjid}", ex);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Lists all notes of one project in a single page (nowPage null, perPage 0), with one
		/// ordering entry whose property is "C". A non-"S" result gives 2 without its own error log
		/// line.
		/// </summary>
		public int GetRequestNoteList(string prjid, out List<NoteInfoClass> resultList)
		{
			resultList = new List<NoteInfoClass>();
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				trjson.Add("projectId", prjid);
				trjson.Add("nowPage", null);
				trjson.Add("perPage", 0);

				var listOrder = new JArray();
				var orderItem = new JObject();
				orderItem.Add("property", "C");
				listOrder.Add(orderItem);

				trjson.Add("listOrderList", listOrder);

				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/list.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					NoteListResponse result = JsonConvert.DeserializeObject<NoteListResponse>(response);

					logger.Info($"resultCode = {result.result}, errorCode = {result.errorCode}");

					if (result.result == "S")
					{
						// resultList refers to the same list the loop then updates, so the PrjId
						// and NoteType values set below are visible to the caller.
						resultList = result.noteList;

						for (int idx = 0; idx < result.noteList.Count; idx++)
						{
							result.noteList[idx].PrjId = prjid;

							string extension = Path.GetExtension(result.noteList[idx].OrgFileName);

							result.noteList[idx].NoteType = NoteTypeHelper.GetNoteTypeFromExtension(extension);
						}
					}
					else
					{
						strErrorCode = result.errorCode;
						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request Note List Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}

		/// <summary>
		/// Registers new notes under prjid. Each entry also carries creator and creDate, which
		/// GetRequestModifyNote does not send. An empty list sends an empty object without
		/// noteList.
		/// </summary>
		public int GetRequestNewNote(List<NoteInfoClass> notelist, string prjid)
		{
			try
			{
				strErrorCode = string.Empty;

				JObject trjson = new JObject();
				var arrayJson = new JArray();

				if (notelist.Count > 0)
				{
					for (int idx = 0; idx < notelist.Count; idx++)
					{
						JObject nl = new JObject();
						nl.Add("projectId", prjid);
						nl.Add("id", notelist[idx].NoteId);
						nl.Add("name", notelist[idx].NoteTitle);
						nl.Add("description", notelist[idx].Description);
						nl.Add("creator", notelist[idx].UserName);
						nl.Add("creDate", notelist[idx].NoteCretDate);
						nl.Add("status", notelist[idx].Status);
						nl.Add("orgFileId", notelist[idx].NoteFile);
						nl.Add("pdfFileId", notelist[idx].PreserveFile);
						nl.Add("inspector", notelist[idx].Inspector);

						arrayJson.Add(nl);
					}
					trjson.Add("noteList", arrayJson);
				}

				logger.Debug("Request New Note json string - " + trjson.ToString());

				string response = web.GetWebRequestJSON(strServerUrl + "/app/note/create.do", trjson.ToString(), false);

				if (!string.IsNullOrWhiteSpace(response))
				{
					JObject json = JObject.Parse(response);

					string resultCode = json["result"].ToString();
					// Only "F" gives 2. errorCode must be present, or the read throws and the
					// method returns -1.
					if (resultCode.Equals("F"))
					{
						strErrorCode = json["errorCode"].ToString();
						logger.Error($"Request New Note Server fail errorCode - [{ strErrorCode }]");

						return 2;
					}
				}
				else
				{
					strStatusCode = web.GetStatusCode();
					logger.Error($"Request New Note Web errorCode - [{ strStatusCode }]");
					return -1;
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
				strStatusCode = web.GetStatusCode();
				return -1;
			}

			return 1;
		}
		#endregion
	}
}
