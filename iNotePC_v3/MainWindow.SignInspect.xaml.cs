/*
 * Runs the signing, inspection and timestamp steps for the selected note, and also holds signer
 * and inspector settings, server address setup and the updater launch. ProcessSign and
 * ProcessInspect close their dialogs and start a Java jar (mode 1 signs, mode 2 inspects) on a
 * PDF. For signing this runs on a worker thread. For inspecting it runs on a worker thread in
 * Person mode and on the calling thread otherwise. The process's Exited event leads to
 * SignExitedEventHandler or InspectExitedEventHandler, which switch to the UI thread through
 * Dispatcher.Invoke. In Person mode they write the result to the local db. In the other mode they
 * send it with SaveFileUpload and reload the note from the server. These methods share
 * CurrentNoteInfo, CurrentPreserveFileInfo, CurNoteStatus and the inspectType field, so what each
 * handler does depends on what was set before the process ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using Microsoft.Win32;
using log4net;

using iNotePC_v3.data;
using iNotePC_v3.util;
using iNotePC_v3.ctl;
using System.Windows.Threading;
using System.Windows.Forms;
using Screen = System.Windows.Forms.Screen;
using MessageBox = System.Windows.MessageBox;
using System.Diagnostics.Eventing.Reader;

namespace iNotePC_v3
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
	{
		/// <summary>
		/// 사인에서 넘어온 공유폴더에서 선택한 파일 복사 및 pdf 파일 생성처리
		/// </summary>
		/// <param name="note">사인 대상 노트</param>
		/// <param name="signDate">사인 일시</param>
		private void SignSharedFolderFile(NoteInfoClass note, string signDate)
		{            
			string sourceFile;
			string copyFile;
			string targetFile;
			string extension = CurrentFileInfo.ContentType;
			// Drops one trailing "x" or "X" from the content type, so ".docx" becomes ".doc" and
			// ".xlsx" becomes ".xls", while ".pdf" stays the same; an empty type stays empty.
			string extensionExceptX = extension.Substring(0, extension.Length - (extension.EndsWith("x", StringComparison.CurrentCultureIgnoreCase) ? 1 : 0));

			// The first choice is the file in the temp path with the full extension; the second is
			// the file in the Vine path with the shortened extension.
			sourceFile = Path.Combine(CommonPathDefine.strTempPath, note.NoteFile + extension);
			string sourceExceptXFile = Path.Combine(CommonPathDefine.strVinePath, note.NoteFile + extensionExceptX);

			// isDocx is true only when the temp file is missing and the shortened-extension file
			// exists; if both are missing, sourceFile stays on the temp path.
			bool isDocx = !File.Exists(sourceFile) && File.Exists(sourceExceptXFile);
			if (isDocx)
			{
				sourceFile = sourceExceptXFile;
			}

			// The copy keeps the extension of the source that was picked, so the converter sees
			// the matching format; it is named with "_copy" so it does not overwrite the note
			// file, and it is removed by DeleteOldFile on failure or in the exit handler.
			copyFile = Path.Combine(CommonPathDefine.strVinePath, note.NoteFile + "_copy" + (isDocx ? extensionExceptX : extension));
			fileManage.FileCopy(sourceFile, copyFile);
			// The PDF is named by the PreserveFile GUID that ProcessSign assigned just before
			// cloning the note, which is the name the exit handler looks for in the temp path.
			targetFile = Path.Combine(CommonPathDefine.strTempPath, note.PreserveFile + ".pdf");

			// ConvertToPdf shows its own message for the Office conversions, so a failed
			// conversion can show two message boxes: that one and the one below.
			bool bPdfConvert = ConvertToPdf(note.NoteType, copyFile, targetFile);

			if (bPdfConvert)
			{
				// With a one-second limit, IsFileLocked tries to open the file, waits one second
				// after a sharing or lock error, and then gives up; in that case the method
				// returns here and no signer process is started.
				if (IsFileLocked(targetFile, 1))
				{
					logger.Info("보존파일 잠금 상태이므로 대기");
					return;
				}

				string signImgFile = string.Format("\"{0}\"", CommonPathDefine.strVinePath + "\\" + SignFileInfo.FileId + SignFileInfo.ContentType);
				// The label is "(signDate) Name" wrapped in quotes, with any double quote inside
				// escaped as \" so the label stays one command-line argument; a name A"B gives
				// "(X) A\"B" for a signDate of X.
				string signer = string.Format("\"{0}\"", ("(" + signDate + ") " + CurrentUserInfo.Name).Replace("\"", "\\\""));
				string jarPath = string.Format("\"{0}\"", CommonPathDefine.strJarFileName);
				string outFile = string.Format("\"{0}\"", targetFile);

				string javaArgs = string.Empty;

				// SignImgFile(FileId) 가 없을 경우 SIGN이 되어있지 않는 것으로 간주하고 javaArgs를 만든다.
				if (string.IsNullOrWhiteSpace(SignFileInfo.FileId))
				{
					// Arguments go in the order jar, mode 1, output PDF, signer label; the image
					// argument is added only when a sign image id exists.
					javaArgs = string.Format("-jar {0} 1 {1} {2}", jarPath, outFile, signer);
				}
				else
				{
					javaArgs = string.Format("-jar {0} 1 {1} {2} {3}", jarPath, outFile, signer, signImgFile);
				}

				// UseShellExecute must be false for CreateNoWindow to take effect, so java runs
				// without a console window.
				ProcessStartInfo startInfo = new ProcessStartInfo
				{
					FileName = string.Format("\"{0}\"", CommonPathDefine.strJavaExe),
					Arguments = javaArgs,
					CreateNoWindow = true,
					UseShellExecute = false
				};

				logger.Info("launch sign exec [" + startInfo.FileName + "]" + ". args = " + javaArgs);

				try
				{
					Process runProcess = new Process();

					// Exited is raised on a thread other than the UI thread, so every UI change in
					// this lambda goes through Dispatcher.Invoke.
					runProcess.Exited += (arg, e) =>
					{
						// A signer that exits with an error leaves the note unsigned.
						if (((Process)arg).ExitCode != 0)
						{
							MessageBox.Show("보존 파일(PDF) 생성에 실패하였습니다.", "파일 생성 실패");
							// Only the note passed in (the clone made by ProcessSign) loses its
							// PreserveFile; CurrentNoteInfo keeps the GUID.
							note.PreserveFile = "";
							DeleteOldFile(copyFile);
							Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
							{
								SetMenuButton();
								ProgressWindow.HideProgressWindow();
							}));
							return;
						}
						// The job data travels as the sender argument; SignExitedEventHandler
						// casts it back with "as".
						SignExitedEventHandler(new CurrentJobEntry() { fileInfo = CurrentFileInfo, noteInfo = note, projectInfo = CurrentProjectInfo }, null);
					};

					runProcess.StartInfo = startInfo;
					// Without EnableRaisingEvents the Exited handler above is never called.
					runProcess.EnableRaisingEvents = true;
					runProcess.Start();
				}
				catch (Exception e)
				{
					// A failure to start java is only logged here; nothing in this catch hides the
					// progress window.
					logger.Error(@"SIGN 프로세스 호출 중 오류", e);
				}
			}
			else
			{
				MessageBox.Show("보존 파일(PDF) 생성에 실패하였습니다.", "파일 생성 실패");
				note.PreserveFile = "";
				DeleteOldFile(copyFile);

				Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
				{
					SetMenuButton();
					ProgressWindow.HideProgressWindow();
				}));
			}

		}


		/// <summary>
		/// 사인 팝업창에서 확인버튼 누를경우 사인을 진행하는 함수, 쓰레드 생성됨
		/// </summary>
		/// <param name="window">사인 팝업창</param>
		/// <param name="signDate">사인 일시 정보</param>
		public void ProcessSign(SignWindow window, string signDate)
		{
			logger.Info("signDate = " + signDate);
			bool tabSaved = false;
			// The java check comes before window.Close, so on this error the sign dialog stays
			// open.
			if (!File.Exists(CommonPathDefine.strJavaExe))
			{
				MessageBox.Show("사인을 위한 실행 파일이 없습니다");
				return;
			}
			try
			{
				window.Close();

				// tabSaved stays false when the current tab is not open or Save returns false, and
				// then nothing below runs apart from the dialog having been closed.
				if (CurrentTab.IsOpened())
				{
					if (CurrentTab.IsDirty()) // 열려있으면서 편집된 문서
					{
						tabSaved = CurrentTab.Save();
					}
					else
					{
						tabSaved = true;
					}
				}

				if (tabSaved)
				{
					// The GUID is written to CurrentNoteInfo before cloning, so the clone and the
					// displayed note share the same preserve file name, while the worker thread
					// works only on the clone.
					CurrentNoteInfo.PreserveFile = System.Guid.NewGuid().ToString();
					NoteInfoClass copiedCurrentNote = CurrentNoteInfo.Clone();

					// CurNoteStatus is read when the thread runs, not when it is created.
					Thread t = new Thread(() =>
					{
						if (CurNoteStatus == AppStatus.Person)
						{
							SignFileThreadProc(copiedCurrentNote, signDate);
						}
						else
						{
							SignSharedFolderFile(copiedCurrentNote, signDate);
						}
					});
					t.Start();

					// The progress window is shown on this thread right after the worker starts;
					// the exit handler or a failure branch hides it.
					ProgressWindow.ShowProgressWindow(this);
				}
			}
			catch (Exception e)
			{
				logger.Error(@"error while signing", e);
			}
		}


		/// <summary>
		/// Java 쪽의 SIGN 처리 종료 이벤트를 구독하여 SIGN 종료되었을 때 UI Thread 에서 동작하도록 하는 EventHandler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SignExitedEventHandler(Object sender, EventArgs e)
		{
			// targetJobNote is null if the sender is not a CurrentJobEntry, so callers must pass
			// the job entry as the sender.
			CurrentJobEntry targetJobNote = sender as CurrentJobEntry;

			// Dispatcher.Invoke blocks the Exited thread until this UI work has finished.
			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				if (CurNoteStatus == AppStatus.Person)
				{
					// In Person mode the copy name uses the job's file content type, and both the
					// copy and the PDF are expected in the Vine path.
					string copyFile = Path.Combine(CommonPathDefine.strVinePath, targetJobNote.noteInfo.NoteFile + "_copy" + targetJobNote.fileInfo.ContentType);
					string targetFile = Path.Combine(CommonPathDefine.strVinePath, targetJobNote.noteInfo.PreserveFile + ".pdf");
					
					FileInfoClass preserveFileInfo = new FileInfoClass(targetJobNote.noteInfo.PreserveFile, targetJobNote.noteInfo.PrjId);
					
					preserveFileInfo.ContentType = ".pdf";
					preserveFileInfo.Name = targetJobNote.noteInfo.NoteTitle + preserveFileInfo.ContentType;
					preserveFileInfo.Path = CommonPathDefine.strVinePath;
					preserveFileInfo.FileSize = GetFileSize(targetFile);

					logger.Info("보존 파일 생성 완료. 파일명 = " + preserveFileInfo.Name + ", 경로 = " + preserveFileInfo.Path + ", 파일 크기 = " + preserveFileInfo.FileSize);

					// The file record is inserted before the note is updated to point at it;
					// status "S" is set on both the job note and CurrentNoteInfo so the list and
					// the detail view agree.
					db.InsertFileInfo(preserveFileInfo);
					targetJobNote.noteInfo.Status = "S";
					CurrentPreserveFileInfo = preserveFileInfo;
					CurrentNoteInfo.Status = "S";

					db.UpdateNoteStatus(targetJobNote.noteInfo.NoteId, targetJobNote.noteInfo.Status);
					db.UpdatePreserveFileNoteInfo(targetJobNote.noteInfo);
					db.UpdateSignInfo(targetJobNote.noteInfo);

					// This inner Invoke is called on the UI thread itself, so it runs its action
					// inline rather than queuing it.
					Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
					{
						GetNoteList(targetJobNote.projectInfo.PrjId, AppStatus.Person);
						SetNoteDetailInfo(targetJobNote.noteInfo, ref CurrentPreserveFileInfo);
						SetMenuButton();
						DeleteOldFile(copyFile);
						ProgressWindow.HideProgressWindow();
						ResultMsgWindow.DrawResultMsgWindow(this, "서명 완료", "서명이 완료되었습니다.");
					}));
				}
				else
				{
					// The shared-mode copy name uses CurrentFileInfo.ContentType, and the PDF path
					// matches the temp-path target written by SignSharedFolderFile.
					string copyFile = Path.Combine(CommonPathDefine.strVinePath, targetJobNote.noteInfo.NoteFile + "_copy" + CurrentFileInfo.ContentType);
					string targetFilePath = Path.Combine(CommonPathDefine.strTempPath, targetJobNote.noteInfo.PreserveFile + ".pdf");

					FileInfoClass preserveFileInfo = new FileInfoClass(targetJobNote.noteInfo.PreserveFile, targetJobNote.noteInfo.PrjId);

					preserveFileInfo.ContentType = ".pdf";
					preserveFileInfo.Name = targetJobNote.noteInfo.NoteTitle + preserveFileInfo.ContentType;
					preserveFileInfo.Path = CommonPathDefine.strTempPath;
					preserveFileInfo.FileSize = GetFileSize(targetFilePath);

					// No local db writes happen in this branch; the new status and preserve file
					// reach the server only through SaveFileUpload.
					CurrentPreserveFileInfo = preserveFileInfo;
					targetJobNote.noteInfo.Status = "S";
					CurrentNoteInfo.Status = "S";
					

					Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
					{
						bool noteUpdated = false;
						if (SaveFileUpload())
						{
							List<string> noteIdList = new List<string>();
							noteIdList.Add(CurrentNoteInfo.NoteId);

							// A return of 1 counts as success; if the reply lacks this note, the
							// local job note is shown instead.
							if (serverRequest.GetRequestNoteInfo(noteIdList, targetJobNote.noteInfo.PrjId, false, out sharedNoteInfoList) == 1)
							{
								NoteInfoClass updatedNote = sharedNoteInfoList.Where(a => a.NoteId == targetJobNote.noteInfo.NoteId).FirstOrDefault();
								SetNoteDetailInfo(updatedNote ?? targetJobNote.noteInfo, ref CurrentPreserveFileInfo);
								noteUpdated = true;
							}
						}

						SetMenuButton();
						DeleteOldFile(copyFile);
						ProgressWindow.HideProgressWindow();
						// The completion message appears only after both the upload and the reload
						// succeed; otherwise the progress window closes with no message.
						if (noteUpdated)
						{
							ResultMsgWindow.DrawResultMsgWindow(this, "서명 완료", "서명이 완료되었습니다.");
						}
					}));


				}
			}));
		}

		/// <summary>
		/// 점검 팝업창에서 확인버튼 누를경우 사인을 진행하는 함수, 쓰레드 생성됨
		/// </summary>
		/// <param name="window"></param>
		public void ProcessInspect(InspectWindow window, int type, string extFilePath, string inspectDate)
		{
			string sourceFile = string.Empty;
			string targetFile = string.Empty;

			logger.Debug("============ ProcessInspect Started ============");

			// inspectType is kept in a field because InspectExitedEventHandler gets no job data; a
			// second inspection started before the first one exits overwrites it.
			inspectType = type;

			try
			{
				window.Close();


				// In Person mode the work runs on a worker thread; sourceFile and targetFile are
				// captured by the lambda and set inside it.
				if(CurNoteStatus == AppStatus.Person)
				{
					Thread t = new Thread(() =>
					{
						// Type 1 stamps a copy of the external file saved beside it as
						// "<name>_점검완료<ext>". Type 2 replaces the preserve file with the external
						// file and starts no stamp process: the exit handler is called at once. Any
						// other type stamps the preserve file itself.
						if (type == 1)
						{
							sourceFile = extFilePath;
							string fileExt = Path.GetExtension(extFilePath);
							string fileName = Path.GetFileNameWithoutExtension(extFilePath);
							string fileDir = Path.GetDirectoryName(extFilePath);
							targetFile = Path.Combine(fileDir, fileName + "_점검완료" + fileExt);
							fileManage.FileCopy(sourceFile, targetFile);
						}
						else if (type == 2)
						{

							// The current preserve file is first moved to a "_replace" name to
							// free its path, then the external file is copied into that path, and
							// the moved file is deleted last.
							string preservePath = Path.Combine(CommonPathDefine.strVinePath, CurrentPreserveFileInfo.FileId + CurrentPreserveFileInfo.ContentType);
							string replacePath = Path.Combine(CommonPathDefine.strVinePath, CurrentPreserveFileInfo.FileId + "_replace" + CurrentPreserveFileInfo.ContentType);
							fileManage.FileMove(preservePath, replacePath);
							fileManage.FileCopy(extFilePath, preservePath);
							fileManage.FileDelete(replacePath);

							targetFile = extFilePath;
							// Called directly on the worker thread with null arguments; the
							// handler switches to the UI thread itself.
							InspectExitedEventHandler(null, null);
						}
						else
						{
							// The stamp is written into the preserve file in place in the Vine
							// path.
							targetFile = Path.Combine(CommonPathDefine.strVinePath, CurrentPreserveFileInfo.FileId + CurrentPreserveFileInfo.ContentType);
						}

						if (type != 2)
						{
							var jarPath = string.Format("\"{0}\"", CommonPathDefine.strJarFileName);
							var outFile = string.Format("\"{0}\"", targetFile);
							var signer = string.Format("\"{0}\"", ("(" + inspectDate + ") " + CurrentUserInfo.Name).Replace("\"", "\\\""));
							var inspectFile = string.Format("\"{0}\"", CommonPathDefine.strVinePath + "\\" + InspectFileInfo.FileId + InspectFileInfo.ContentType);
							string javaArgs = string.Empty;
							

							// Without an inspector image id, the image argument is left out and
							// the arguments keep the order jar, mode 2, output file, label.
							if (string.IsNullOrWhiteSpace(InspectFileInfo.FileId))
							{
								javaArgs = "-jar " + jarPath + " 2 " + outFile + " " + signer;
							}
							else
							{
								javaArgs = "-jar " + jarPath + " 2 " + outFile + " " + signer + " " + inspectFile;
							}

							// Only the Person branch adds the font path as the last argument.
							javaArgs = javaArgs + " \"" +CommonPathDefine.strFontPath + "\"";

							logger.Info($"점검 파라미터 = {javaArgs}");

							ProcessStartInfo startInfo = new ProcessStartInfo
							{
								FileName = string.Format("\"{0}\"", CommonPathDefine.strJavaExe),
								Arguments = javaArgs,
								CreateNoWindow = true,
								UseShellExecute = false
							};

							Process runProcess = new Process();

							runProcess.Exited += InspectExitedEventHandler;

							runProcess.StartInfo = startInfo;
							runProcess.EnableRaisingEvents = true; // 프로세스 종료 이벤트 발생
							runProcess.Start();
						}

						logger.Debug("============ ProcessInspect Thread Ended ============");
					});
					t.Start();
					logger.Debug("============ ProcessInspect Thread Start ============");
					// Shown on the calling thread after the worker starts;
					// InspectExitedEventHandler hides it.
					ProgressWindow.ShowProgressWindow(this);

				}
				else
				{
					// The shared branch starts the process on the calling thread, and every type
					// other than 1, including 2, stamps the temp PDF named by PreserveFile.
					if (type == 1)
					{
						sourceFile = extFilePath;
						string fileExt = Path.GetExtension(extFilePath);
						string fileName = Path.GetFileNameWithoutExtension(extFilePath);
						string fileDir = Path.GetDirectoryName(extFilePath);
						targetFile = Path.Combine(fileDir, fileName + "_점검완료" + fileExt);
						fileManage.FileCopy(sourceFile, targetFile);
					}
					else
					{
						targetFile = Path.Combine(CommonPathDefine.strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
					}

					// These arguments are built the same way as in the Person branch, but without
					// the font path.
					var jarPath = string.Format("\"{0}\"", CommonPathDefine.strJarFileName);
					var outFile = string.Format("\"{0}\"", targetFile);
					var signer = string.Format("\"{0}\"", ("(" + inspectDate + ") " + CurrentUserInfo.Name).Replace("\"", "\\\""));
					var inspectFile = string.Format("\"{0}\"", CommonPathDefine.strVinePath + "\\" + InspectFileInfo.FileId + InspectFileInfo.ContentType);
					string javaArgs = string.Empty;

					if (string.IsNullOrWhiteSpace(InspectFileInfo.FileId))
					{
						javaArgs = "-jar " + jarPath + " 2 " + outFile + " " + signer;
					}
					else
					{
						javaArgs = "-jar " + jarPath + " 2 " + outFile + " " + signer + " " + inspectFile;
					}

					ProcessStartInfo startInfo = new ProcessStartInfo
					{
						FileName = string.Format("\"{0}\"", CommonPathDefine.strJavaExe),
						Arguments = javaArgs,
						CreateNoWindow = true,
						UseShellExecute = false
					};

					Process runProcess = new Process();

					runProcess.Exited += InspectExitedEventHandler;

					runProcess.StartInfo = startInfo;
					runProcess.EnableRaisingEvents = true; // 프로세스 종료 이벤트 발생
					runProcess.Start();
					ProgressWindow.ShowProgressWindow(this);
				}
			}
			catch (Exception e)
			{
				// Only exceptions from this thread end up here; the log records the message and
				// the stack trace separately.
				logger.Error("Exception msg => " + e.Message);
				logger.Error("Exception => " + e.StackTrace);
			}


		}

		/// <summary>
		/// Java 쪽의 점검 프로세스 종료 이벤트를 구독하여 점검 종료되었을 때 UI Thread 에서 동작하도록 하는 EventHandler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void InspectExitedEventHandler(Object sender, EventArgs e)
		{
			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				// The progress window is hidden first, so it closes even when the note is left
				// unchanged.
				ProgressWindow.HideProgressWindow();

				if (CurNoteStatus == AppStatus.Person)
				{
					// In Person mode, types 0 and 2 set status "I" and write the inspection to the
					// db; type 1, which only stamped an external copy, and any other type just
					// hide the progress window.
					if (inspectType == 0 || inspectType == 2)
					{
						CurrentNoteInfo.Status = "I";
						db.UpdateNoteStatus(CurrentNoteInfo);
						db.UpdateInspectInfo(CurrentNoteInfo, CurrentInspectorInfo);
						GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Person);
						SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
						SetMenuButton();
						ResultMsgWindow.DrawResultMsgWindow(this, "점검 완료", "점검이 완료되었습니다.");
					}
				}
				else
				{
					// In shared mode only type 0 changes the note: it sets status "I" and the
					// inspector name, and then uploads.
					if (inspectType == 0)
					{
						CurrentNoteInfo.Status = "I";
						CurrentNoteInfo.Inspector = CurrentInspectorInfo.Name;


						// Already on the UI thread, so this runs inline, and the upload completes
						// before the message below.
						Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
						{
							if (SaveFileUpload())
							{
								List<string> noteIdList = new List<string>();
								noteIdList.Add(CurrentNoteInfo.NoteId);

								if (serverRequest.GetRequestNoteInfo(noteIdList, CurrentNoteInfo.PrjId, false, out sharedNoteInfoList) == 1)
								{
									NoteInfoClass updatedNote = sharedNoteInfoList.Where(a => a.NoteId == CurrentNoteInfo.NoteId).FirstOrDefault();
									SetNoteDetailInfo(updatedNote ?? CurrentNoteInfo, ref CurrentPreserveFileInfo);
								}
							}
						}));
					}
					// Unlike the sign handler, the completion message is shown whatever the upload
					// result was.
					SetMenuButton();
					ResultMsgWindow.DrawResultMsgWindow(this, "점검 완료", "점검이 완료되었습니다.");
				}

			}));
		}

		/// <summary>
		/// PDF 생성파일에 대해 KOSCOM 시점서버를 이용하여 시점인증하는 함수, 쓰레드 생성함
		/// </summary>
		/// <param name="window"></param>
		public void ProcessCetificateKOSCOM(CertificateWindow window)
		{
			bool bRet = false;

			try
			{
				window.Close();

				// The availability check only matters in Person mode; the shared branch always
				// passes true.
				bool certSvrAvailable = serverRequest.CheckTimestamp();
				logger.Info("공유 폴더 인증서버 사용 = " + (certSvrAvailable ? "Y" : "N"));

				if (CurNoteStatus == AppStatus.Person)
				{
					// In Person mode the timestamp covers the preserve file in the Vine path,
					// named by its FileId and content type.
					string targetPath = Path.Combine(CommonPathDefine.strVinePath, CurrentPreserveFileInfo.FileId + CurrentPreserveFileInfo.ContentType);

					// A return of 1 counts as success; only then is the status moved to "T" and
					// written to the db.
					if (serverRequest.GetRequestTimestamp(certSvrAvailable, strMacAddress, CurrentPreserveFileInfo.FileId, targetPath, ref bRet) == 1)
					{
						CurrentNoteInfo.Status = "T";

						db.UpdateNoteStatus(CurrentNoteInfo);
						db.UpdateTimestampRequestSignInfo(CurrentNoteInfo);
						GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Person);
						SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);

						SetMenuButton();
						ProgressWindow.HideProgressWindow();

						ResultMsgWindow.DrawResultMsgWindow(this, "인증 받기 완료", "인증이 정상적으로 처리되었습니다.");
					}
					else
					{
						logger.Error("Timestamp failed!! fileid =====> " + CurrentPreserveFileInfo.FileId);
						ProgressWindow.HideProgressWindow();
						// On failure the popup is built from the strErrorCode and strStatusCode
						// fields.
						DrawPopupMsg(strErrorCode, strStatusCode, 5);
					}
				}
				else
				{
					// Shared mode stamps the temp PDF named by PreserveFile, the same file the
					// sign and inspect steps wrote.
					string targetPath = Path.Combine(CommonPathDefine.strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");

					// 오로지 로컬 인증으로만 처리한다.
					if (serverRequest.GetRequestTimestamp(true, strMacAddress, CurrentNoteInfo.PreserveFile, targetPath, ref bRet) == 1)
					{
						CurrentNoteInfo.Status = "T";
						CurrentNoteInfo.Inspector = CurrentInspectorInfo.Name;

						bool saveFileUploaded = SaveFileUpload();

						if (saveFileUploaded)
						{
							List<string> noteIdList = new List<string>();
							noteIdList.Add(CurrentNoteInfo.NoteId);

							if (serverRequest.GetRequestNoteInfo(noteIdList, CurrentNoteInfo.PrjId, false, out sharedNoteInfoList) == 1)
							{
								// Every returned entry with a matching NoteId is applied to the
								// detail view in turn.
								for (int i = 0; i < sharedNoteInfoList.Count; i++)
								{
									if (CurrentNoteInfo.NoteId.Equals(sharedNoteInfoList[i].NoteId))
									{
										SetNoteDetailInfo(sharedNoteInfoList[i], ref CurrentPreserveFileInfo);
									}
								}
							}
						}

						SetMenuButton();
						ProgressWindow.HideProgressWindow();

						// As in the sign handler, the completion message depends on the upload
						// succeeding.
						if (saveFileUploaded)
						{
							ResultMsgWindow.DrawResultMsgWindow(this, "인증 받기 완료", "인증이 정상적으로 처리되었습니다.");
						}
					}
					else
					{
						logger.Error("Timestamp failed!! fileid =====> " + CurrentPreserveFileInfo.FileId);
						Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
						{
							ProgressWindow.HideProgressWindow();
							DrawPopupMsg(strErrorCode, strStatusCode, 5);
						}));
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions are only logged, so a progress window opened by the caller is not
				// hidden here.
				logger.Error("시점인증 처리 중 오류", e);
			}
		}

		/// <summary>
		/// 업데이트 확인하여 업데이트 프로그램 실행한 후 PC앱을 종료하는 함수
		/// </summary>
		/// <param name="window"></param>
		public void ProcessUpdate(Window window)
		{
			logger.Debug("============ ProcessUpdate Started ============");
			
			try
			{
				// window may be null; then only the updater launch runs.
				window?.Close();
				// Process.Start returns null when no new process was started; only when it returns
				// a process does Environment.Exit(0) end the app at once, skipping the normal
				// window shutdown.
				if (Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Update\\i-Note PC v3.1 Updater.exe") != null)
				{
					Environment.Exit(0);
				}
				else
				{
					MessageBox.Show("업데이트 요청이 실패하였습니다.\n잠시 후 다시 시도하여주십시오.", "업데이트 오류");
				}
			}
			catch (Exception ex)
			{
				// A missing updater executable throws here and is only logged, so the user sees no
				// message in that case.
				logger.Error("Exception msg => " + ex.Message);
				logger.Error("Exception => " + ex.StackTrace);
			}

			logger.Debug("============ ProcessUpdate Ended ============");
		}

		/// <summary>
		/// For 개인툴, Sign 버튼 상태관리
		/// </summary>
		private void SetSignBtnStatus(NoteInfoClass noteinfo)
		{
			logger.Debug("============ SetSignBtnStatus Started ============");

			// Status "S" enables inspection and timestamping. "I" enables only timestamping and
			// leaves btnInspect as it was. "T" disables signing and timestamping. Any other
			// status, including an empty one, enables signing only.
			if (noteinfo.Status == "S")
			{
				btnSign.IsEnabled = false;
				btnInspect.IsEnabled = true;
				btnCertificate.IsEnabled = true;
			}
			else if (noteinfo.Status == "I")
			{
				btnSign.IsEnabled = false;
				btnCertificate.IsEnabled = true;
			}
			else if (noteinfo.Status == "T")
			{
				btnSign.IsEnabled = false;
				btnCertificate.IsEnabled = false;
			}
			else
			{
				btnSign.IsEnabled = true;
				btnCertificate.IsEnabled = false;
			}

			logger.Debug("============ SetSignBtnStatus Ended ============");
		}

		/// <summary>
		/// 서명인 정보를 DB에서 업데이트
		/// </summary>
		/// <param name="password">비밀번호</param>
		public void SetSigner(string password, string fileid)
		{
			logger.Debug("============ SetSigner Started ============");

			// A null or whitespace value is stored as an empty string, never as null.
			if (!string.IsNullOrWhiteSpace(password))
			{
				CurrentUserInfo.SignPassword = password;
			}
			else
			{
				CurrentUserInfo.SignPassword = "";
			}

			if (!string.IsNullOrWhiteSpace(fileid))
			{
				CurrentUserInfo.SignFid = fileid;
			}
			else
			{
				CurrentUserInfo.SignFid = "";
			}

			// After the update, CurrentUserInfo is reloaded from the db by Name, so any field the
			// db stores differently replaces the value held in memory.
			db.UpdateSignerInfo(CurrentUserInfo);
			db.SelectUserInfo(ref CurrentUserInfo, CurrentUserInfo.Name);

			logger.Debug("============ SetSigner Ended ============");
		}

		/// <summary>
		/// 서명인 이미지 정보를 DB에서 업데이트
		/// </summary>
		/// <param name="fileid">FideID</param>
		public void SetSigner(string fileid)
		{
			logger.Debug("============ SetSigner Started ============");


			// This overload changes only the sign image id; the password in memory is written back
			// unchanged.
			if (!string.IsNullOrWhiteSpace(fileid))
			{
				CurrentUserInfo.SignFid = fileid;
			}
			else
			{
				CurrentUserInfo.SignFid = "";
			}

			db.UpdateSignerInfo(CurrentUserInfo);
			db.SelectUserInfo(ref CurrentUserInfo, CurrentUserInfo.Name);

			logger.Debug("============ SetSigner Ended ============");
		}

		/// <summary>
		/// 서명인 비밀번호 정보를 DB에 업데이트
		/// </summary>
		/// <param name="password"></param>
		public void SetSignerPassword(string password)
		{
			if (!string.IsNullOrWhiteSpace(password))
			{
				CurrentUserInfo.SignPassword = password;
			}
			else
			{
				CurrentUserInfo.SignPassword = "";
			}
			// Like SetSigner, this writes and then reloads CurrentUserInfo by Name.
			db.UpdateSignerInfo(CurrentUserInfo);
			db.SelectUserInfo(ref CurrentUserInfo, CurrentUserInfo.Name);
		}

		/// <summary>
		/// 점검자 정보를 DB에서 업데이트
		/// </summary>
		/// <param name="password">비밀번호</param>
		/// <param name="fileid">FideID</param>
		public void SetInspector(string password, string fileid)
		{
			logger.Debug("============ SetInspector Started ============");

			if (!string.IsNullOrWhiteSpace(password))
			{
				CurrentInspectorInfo.Password = password;
			}
			else
			{
				CurrentInspectorInfo.Password = "";
			}

			if (!string.IsNullOrWhiteSpace(fileid))
			{
				CurrentInspectorInfo.FileId = fileid;
			}
			else
			{
				CurrentInspectorInfo.FileId = "";
			}

			// Unlike the signer methods, this does not reload CurrentInspectorInfo from the db
			// afterwards.
			db.UpdateInspectorInfo(CurrentInspectorInfo);
			
			logger.Debug("============ SetInspector Ended ============");
		}

		/// <summary>
		/// 점검자 정보를 DB에서 비밀번호 정보를 업데이트
		/// </summary>
		/// <param name="password"></param>
		public void SetInspectorPassword(string password)
		{
			if (!string.IsNullOrWhiteSpace(password))
			{
				CurrentInspectorInfo.Password = password;
			}
			else
			{
				CurrentInspectorInfo.Password = "";
			}
			// Blank passwords are stored as empty strings before the write.
			db.UpdateInspectorInfo(CurrentInspectorInfo);
		}

		/// <summary>
		/// 점검자 정보를 DB에서 이미지 정보를 업데이트
		/// </summary>
		/// <param name="fileid"></param>
		public void SetInspectorImage(string fileid)
		{
			if (!string.IsNullOrWhiteSpace(fileid))
			{
				CurrentInspectorInfo.FileId = fileid;
			}
			else
			{
				CurrentInspectorInfo.FileId = "";
			}
			// Only the image id changes; the inspector password in memory is written back as it
			// is.
			db.UpdateInspectorInfo(CurrentInspectorInfo);
		}

		// 노트 아이디로 노트 정보를 얻어옴
		private bool GetNoteInfoFromDB(string noteId, out NoteInfoClass noteinfo, out FileInfoClass fileinfo)
		{
			bool ret = false;
			// The out values get new objects before the queries, so they are assigned even when a
			// query throws.
			noteinfo = new NoteInfoClass();
			fileinfo = new FileInfoClass();

			try
			{
				// The return value reflects only the note query; the file query's outcome is not
				// checked, and it is keyed by the note's PreserveFile.
				ret = db.SelectNoteInfo(out noteinfo, noteId);
				db.SelectFileInfo(out fileinfo, noteinfo.PreserveFile, "GetNoteInfoFromDB");
			}
			catch (Exception e)
			{
				logger.Error("노트 정보 조회 중 오류. noteId = " + noteId, e);
			}

			return ret;
		}

		/// <summary>
		/// 노트 타입에 따라 원본 파일을 PDF 파일로 변환하는 함수
		/// </summary>
		/// <param name="noteType">문서 변환 타입(e,w,f, 그 외는 ppt)</param>
		/// <param name="srcPath">원본 파일 경로</param>
		/// <param name="tgtPath">변환하려는 PDF 파일 경로</param>
		/// <returns></returns>
		private bool ConvertToPdf(string noteType, string srcPath, string tgtPath)
		{
			try
			{
				// noteType.Equals throws on a null type; the catch turns that into false without a
				// message box.
				if (noteType.Equals("e")) // pdf 경로로 변환하고 변환된 pdf 경로 리턴
				{
					if (!officeHelper.ExportExcelToPDF(srcPath, tgtPath))
					{
						MessageBox.Show("Excel to Pdf 변환에 실패하였습니다", "파일 변환 오류");
						return false;
					}
				}
				else if (noteType.Equals("w"))
				{
					if (!officeHelper.ExportWordToPDF(srcPath, tgtPath))
					{
						MessageBox.Show("Word to Pdf 변환에 실패하였습니다", "파일 변환 오류");
						return false;
					}
				}
				else if ("f".Equals(noteType))
				{
					// Type "f" copies the source to the target unchanged, overwriting an existing
					// target.
					File.Copy(srcPath, tgtPath, true);
				}
				else
				{
					// Any type other than "e", "w" or "f" is treated as PowerPoint.
					if (!officeHelper.ExportPowerpointToPDF(srcPath, tgtPath))
					{
						MessageBox.Show("Ppt to Pdf 변환에 실패하였습니다", "파일 변환 오류");
						return false;
					}
				}
			}
			catch (Exception e)
			{
				logger.Error(@"error while converting to PDF", e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// 파일이 점유 혹은 잠금 되었는지 체크하는 함수
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="secondToWait"></param>
		/// <returns></returns>
		public bool IsFileLocked(string filePath, int secondToWait)
		{
			logger.Debug("============ IsFileLocked Started ============");

			bool isLocked = true;
			int i = 0;

			// A secondToWait of 0 retries with no limit and no pause for as long as the file stays
			// locked.
			while (isLocked && ((i < secondToWait) || (secondToWait == 0)))
			{
				try
				{
					// Opening and closing the file at once is the test; a successful open returns
					// false right away.
					using (File.Open(filePath, FileMode.Open)) { }
					return false;
				}
				catch (IOException e)
				{
					// The low 16 bits of the HRESULT are the Win32 error code: 0x80070020 & 0xFFFF
					// gives 32 (sharing violation), and 33 is a lock violation.
					var errorCode = (Marshal.GetHRForException(e) & ((1 << 16) - 1));

					// Any other IOException, such as a missing file, sets isLocked to false, ends
					// the loop and returns false; exceptions that are not IOException propagate to
					// the caller.
					isLocked = errorCode == 32 || errorCode == 33 ? true : false;
					if (secondToWait != 0)
					{
						// Waits one second per failed try; with secondToWait 1, a locked file
						// fails once, waits, i becomes 1, and the method returns true.
						new System.Threading.ManualResetEvent(false).WaitOne(1000);
						i++;
					}

					continue;
				}
			}

			logger.Debug("============ IsFileLocked Ended ============");
			return isLocked;
		}


		/// <summary>
		/// 라이선스 서버 URL 설정
		/// </summary>
		public void SetLicenseServerURL()
		{
			string strLsServerUrl = "http://" + Properties.Settings.Default.ls_ServerIP + ":" + Properties.Settings.Default.ls_ServerPort;

			if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ls_ServerIP))
			{
				strLsServerUrl = string.Empty;
			}
			if (string.IsNullOrWhiteSpace(Properties.Settings.Default.ls_ServerPort))
			{
				strLsServerUrl = string.Empty;
			}

			serverRequest.strLsServerUrl = strLsServerUrl;
		}

		/// <summary>
		/// 업데이트 서버 URL 설정
		/// </summary>
		public void SetUpdateServerURL()
		{
			// Same rule as the license server: if either setting is blank, the URL is empty.
			string strUpServerUrl = "http://" + Properties.Settings.Default.up_ServerIP + ":" + Properties.Settings.Default.up_ServerPort;

			if (string.IsNullOrWhiteSpace(Properties.Settings.Default.up_ServerIP) ||
				string.IsNullOrWhiteSpace(Properties.Settings.Default.up_ServerPort))
			{
				strUpServerUrl = string.Empty;
			}

			serverRequest.strUpServerUrl = strUpServerUrl;
		}

		/// <summary>
		/// 공용폴더 서버 URL 설정. ServerRequest.strServerUrl 이 요청마다 Settings 에서 읽으므로 따로 둘 값이 없다.
		/// </summary>
		public void SetServerURL()
		{
		}

		/// <summary>
		/// 시점인증 서버 URL 설정. ServerRequest.GetRequestTimestamp 가 요청마다 Settings 에서 서버를 고르므로 따로 둘 값이 없다.
		/// </summary>
		public void SetTimestampServerURL(string linkType)
		{
		}

		/// <summary>
		/// 로컬 계정 정보 가지고 있기
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="pw">Password</param>
		public void SetUserInfo(string id, string pw)
		{
			// Kept in memory only, for GetUserId and GetUserPw.
			strUserId = id;
			strUserPw = pw;
		}

		/// <summary>
		/// 로컬 ID 정보 가져오기
		/// </summary>
		/// <returns></returns>
		public string GetUserId()
		{
			return strUserId;
		}

		/// <summary>
		/// 로컬 Password 정보 가져오기
		/// </summary>
		/// <returns></returns>
		public string GetUserPw()
		{
			return strUserPw;
		}

		// 제품정보관리 UI에서 라이선스 값 전달
		public void SendLicenseKey(ProductInfoWindow window)
		{
			window.Close();
			// strErrorCode is cleared before the request, so an error code seen afterwards comes
			// from this registration.
			strErrorCode = string.Empty;

			// A return of 1 counts as success; either way, the same modal dialog owned by this
			// window reports the outcome through SetData.
			if (serverRequest.GetRequestRegistLicenseKey(AppData.appLicenseKey, AppData.appEndDate) == 1)
			{
				LicenseMsgWindow licenseMsgWindow = new LicenseMsgWindow
				{
					Owner = this
				};
				licenseMsgWindow.SetData(true);
				licenseMsgWindow.ShowDialog();
			}
			else
			{
				LicenseMsgWindow licenseMsgWindow = new LicenseMsgWindow
				{
					Owner = this
				};
				licenseMsgWindow.SetData(false);
				licenseMsgWindow.ShowDialog();
			}
		}
	}
}
