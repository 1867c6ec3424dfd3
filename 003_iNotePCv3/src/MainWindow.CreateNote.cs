/*
 * Creates a note from the new-note dialogs and opens it in the embedded office control axOffice.
 * Both methods first close any open document. If the current note is not personal, its temp copy
 * is uploaded, an optional PDF is uploaded, and the note info is posted to the server; a personal
 * note is only saved or closed. When CurFolderStatus is Person, a worker thread writes local files
 * and database rows and hands UI work back through Dispatcher.Invoke while pWindow is visible.
 * Otherwise CreateOpenNote uploads and registers the note synchronously. Both methods share
 * CurrentNoteInfo, CurrentFileInfo, CurrentSignInfo, CurNoteStatus and strErrorCode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using iNotePC_v3.Models;
using iNotePC_v3.Utils;

namespace iNotePC_v3
{
	/// <summary>
	/// MainWindow.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Builds a brand-new note whose content is a copy of fileName, then opens it. The dialog
		/// is closed before any work starts, so a later failure is reported only by message boxes
		/// and the log. The catch at the end sees only exceptions raised on the calling thread.
		/// Exceptions inside the worker thread's delegate are outside this try block.
		/// </summary>
		public void CreateOpenNote(NewNoteWindow window, string notetitle, string description, string prjid, string notetype, string fileName)
		{
			try
			{
				bool result = false;
				int res = 0;
				window.Close();

				logger.Debug("============ CreateOpenNote Started ============");
				logger.Debug("notetitle =====> " + notetitle);
				logger.Debug("description =====> " + description);
				logger.Debug("prjid =====> " + prjid);
				logger.Debug("notetype =====> " + notetype);
				logger.Debug("fileName =====> " + fileName);

				if (axOffice.IsOpened)
				{
					// 공유중인 노트에서 노트 생성시
					if (CurNoteStatus != AppStatus.Person)
					{
						// Status "R" decides whether the open document is saved before closing.
						// Close runs only when Save returns true, so a failed save leaves the
						// document open.
						if (CurrentNoteInfo.Status == "R")
						{
							if (axOffice.IsOpened == true)
							{
								if (axOffice.Save() == true)
								{
									axOffice.Close();
								}
							}
						}
						else
						{
							if (axOffice.IsOpened == true)
							{
								axOffice.Close();
							}
						}

						// The upload name reuses the original file's extension, for example
						// "plan.xlsm" keeps ".xlsm". Only when that extension is blank does
						// NoteType choose: "e" gives ".xlsx", "w" gives ".docx", and any other
						// value gives ".pptx".
						string extension = Path.GetExtension(CurrentNoteInfo.OrgFileName);
						if (string.IsNullOrWhiteSpace(extension))
						{
							if (CurrentNoteInfo.NoteType == "e")
							{
								extension = ".xlsx";
							}
							else if (CurrentNoteInfo.NoteType == "w")
							{
								extension = ".docx";
							}
							else
							{
								extension = ".pptx";
							}
						}
						// The same file name, NoteFile plus extension, is used in both folders.
						// The document edited in strTempPath is staged as a copy in strUploadPath
						// for the upload.
						string inpath = Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + extension);
						string outpath = Path.Combine(strUploadPath, CurrentNoteInfo.NoteFile + extension);
						if (File.Exists(inpath))
						{
							FileCopy(inpath, outpath);
						}
						else
						{
							MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
						}

						if (File.Exists(outpath))
						{
							// Note file upload
							res = getRequestUpload(CurrentNoteInfo.NoteFile, "Y", outpath);
							// A result of 1 counts as success everywhere in this method. The
							// staged copy is deleted only on success, so after a failed upload it
							// stays in strUploadPath.
							if (res == 1)
							{
								FileDelete(outpath);

								// Preserve file upload
								if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
								{
									// The preserve file is looked for as PreserveFile + ".pdf" in
									// the temp folder, next to the note's document.
									inpath = Path.Combine(strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");

									if (File.Exists(inpath))
									{
										res = getRequestUpload(CurrentNoteInfo.PreserveFile, "Y", inpath);
										if (res == 1)
										{
											List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
											noteinfos.Add(CurrentNoteInfo);

											res = getRequestModifyNote(noteinfos);
											if (res == 1)
											{
												GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
											}
											else
											{
												logger.Error("Preserve file upload failed!! prjid =====> " + this.selectedProjectId);
												DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
											}
										}
										else
										{
											// When the "Y" upload fails with error code "015", the
											// same file is sent once more with "N" as the second
											// argument. Any other code goes straight to the error
											// popup.
											if (this.strErrorCode.Equals("015"))
											{
												res = getRequestUpload(CurrentNoteInfo.PreserveFile, "N", inpath);
												if (res == 1)
												{
													List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
													noteinfos.Add(CurrentNoteInfo);

													res = getRequestModifyNote(noteinfos);
													if (res == 1)
													{
														GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
													}
													else
													{
														logger.Error("Preserve file upload failed!! prjid =====> " + this.selectedProjectId);
														DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
													}
												}
												else
												{
													logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
													logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
													DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
												}
											}
											else
											{
												logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
												logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
												DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
											}
										}
									}
									else
									{
										// 보존용 파일 변환 실패
										List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
										noteinfos.Add(CurrentNoteInfo);

										res = getRequestModifyNote(noteinfos);
										if (res == 1)
										{
											GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
										}
										else
										{
											logger.Error("Preserve file upload failed!! prjid =====> " + this.selectedProjectId);
											DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
										}
									}
								}
								else
								{
									// With no PreserveFile, the note info is still posted. Unlike
									// the other branches, the note list is not refreshed on
									// success here.
									List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
									noteinfos.Add(CurrentNoteInfo);

									res = getRequestModifyNote(noteinfos);
									if (res != 1)
									{
										logger.Error("Save note failed!! prjid =====> " + this.selectedProjectId);
										DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
									}
								}
							}
							else
							{
								logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
								logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
								DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
							}
						}
						else
						{
							MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
						}
					}
					// 기본 노트 오픈 후 신규 노트 생성시
					else
					{
						// For a personal note nothing is uploaded. The document is only saved
						// (when Status is "R") and closed.
						if (CurrentNoteInfo.Status == "R")
						{
							if (axOffice.IsOpened == true)
							{
								if (axOffice.Save() == true)
								{
									axOffice.Close();
								}
							}
						}
						else
						{
							if (axOffice.IsOpened == true)
							{
								axOffice.Close();
							}
						}
					}
					// The title is cleared only when a document was open. The Person branch sets
					// it again after the new note opens.
					SetWindowTitle(null);
				}

				SetProgressPosition();

				// CurFolderStatus, not the status of the note just closed, decides whether the new
				// note is stored locally (Person) or on the server.
				if (CurFolderStatus == AppStatus.Person)
				{
					// The delegate captures the method's parameters and runs file copying and
					// database inserts off the UI thread. Dispatcher.Invoke blocks the worker
					// until the UI thread has run each block.
					Thread thd = new Thread(delegate ()
					{
						// Two separate GUIDs are generated. One goes to the constructor and the
						// other becomes NoteFile, the base name of the stored document.
						StructNoteInfo createNoteInfo = new StructNoteInfo(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.UserName);
						createNoteInfo.NoteFile = Guid.NewGuid().ToString();
						createNoteInfo.NoteTitle = notetitle;
						createNoteInfo.Description = description;
						createNoteInfo.NoteType = notetype;
						createNoteInfo.Status = "R";
						createNoteInfo.NoteCretDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
						createNoteInfo.NoteModyDate = "";

						StructSignInfo createSignInfo = new StructSignInfo(createNoteInfo.NoteId);
						StructFileInfo createFileInfo = new StructFileInfo(createNoteInfo.NoteFile, createNoteInfo.PrjId);

						// officeVersion "new" selects the x-suffixed formats and any other value
						// selects the legacy ones. For example, notetype "w" gives ".docx" with
						// "new" and ".doc" otherwise.
						if (officeVersion.Equals("new"))
						{
							if (notetype == "e")
							{
								createFileInfo.ContentType = ".xlsx";
							}
							else if (notetype == "w")
							{
								createFileInfo.ContentType = ".docx";
							}
							else
							{
								createFileInfo.ContentType = ".pptx";
							}
						}
						else
						{
							if (notetype == "e")
							{
								createFileInfo.ContentType = ".xls";
							}
							else if (notetype == "w")
							{
								createFileInfo.ContentType = ".doc";
							}
							else
							{
								createFileInfo.ContentType = ".ppt";
							}
						}

						// Name is the display name, such as title "Budget" with type "e" giving
						// "Budget.xlsx". The file on disk is named NoteFile + ContentType.
						createFileInfo.Name = createNoteInfo.NoteTitle + createFileInfo.ContentType;
						createFileInfo.Path = strVinePath;

						FileCopy(fileName, Path.Combine(strVinePath, createNoteInfo.NoteFile + createFileInfo.ContentType));

						createFileInfo.FileSize = GetFileSize(Path.Combine(strVinePath, createNoteInfo.NoteFile + createFileInfo.ContentType));

						// The sign and file rows are inserted only when the note row insert
						// returns true.
						result = db.InsertNoteInfo(createNoteInfo);
						if (result == true)
						{
							db.InsertSignInfo(createSignInfo);
							db.InsertFileInfo(createFileInfo);

							// These assignments happen on the worker thread before the Dispatcher
							// block reads them on the UI thread.
							CurrentNoteInfo = createNoteInfo;
							CurrentFileInfo = createFileInfo;
							CurrentSignInfo = createSignInfo;

							this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
							{
								// note openned
								SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
								SetWindowTitle(CurrentNoteInfo.NoteTitle);
								// btn enable
								SetMenuButton();

								InitNoteListItemColor();
								// add note item
								AddNoteItem(ref CurrentNoteInfo);
								GetNoteLIst(CurrentNoteInfo.PrjId, AppStatus.Person);
								// Marking the note as Person makes the next creation take the
								// save-and-close path instead of the upload path.
								CurNoteStatus = AppStatus.Person;

								// The path is rebuilt from the same NoteFile and ContentType used
								// by the copy above, so it names the file just written.
								string path = Path.Combine(strVinePath, CurrentNoteInfo.NoteFile + CurrentFileInfo.ContentType);
								if (File.Exists(path))
								{
									try
									{
										// Open can fail in two ways. A false result and a thrown
										// exception each get their own message, and only a
										// successful open scrolls the note list.
										if (axOffice.Open(path) == false)
										{
											MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
										}
										else
										{
											LIstViewScrollUp(notelistView);
										}
									}
									catch (Exception ec)
									{
										MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 오류");
										logger.Error("axOffice open failed ===> " + ec.Message);
										logger.Error("axOffice open failed ===> " + ec.StackTrace);
									}
								}
								else
								{
									MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[파일이 존재하지 않습니다.]", "파일 열기 오류");
								}
							}));
						}
						else
						{
							// On a failed insert the progress window is hidden here and hidden
							// again below. The hide below runs on both outcomes.
							this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
							{
								pWindow.Hide();
							}));

							MessageBox.Show("노트 열기에 실패하였습니다. 노트 정보를 확인하여 주십시오.", "노트 열기 오류");
							logger.Error("Open note failed!! noteid =====> " + createNoteInfo.NoteId);
						}
						this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
						{
							pWindow.Hide();
						}));
						logger.Debug("============ CreateOpenNote Thread Ended ============");
					});
					// If this method runs on the UI thread, the worker's Dispatcher.Invoke calls
					// wait until this method returns. Because of that, the Hide requests cannot
					// run before this Show.
					thd.Start();
					logger.Debug("============ CreateNote Thread Start ============");
					pWindow.Show();
				}
				else
				{
					// In this path the note is built and sent on the calling thread with no
					// progress window. NoteModyDate is not set here.
					StructNoteInfo createNoteInfo = new StructNoteInfo(Guid.NewGuid().ToString(), prjid, CurrentUserInfo.UserName);
					createNoteInfo.NoteFile = Guid.NewGuid().ToString();
					createNoteInfo.NoteTitle = notetitle;
					createNoteInfo.Description = description;
					createNoteInfo.NoteType = notetype;
					createNoteInfo.Status = "R";
					createNoteInfo.NoteCretDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

					List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
					noteinfos.Add(createNoteInfo);

					// CurrentFileInfo is replaced before the upload, so it already describes the
					// new file even if the upload or registration fails.
					CurrentFileInfo = new StructFileInfo(createNoteInfo.NoteFile, createNoteInfo.PrjId);
					if (officeVersion.Equals("new"))
					{
						if (notetype == "e")
						{
							CurrentFileInfo.ContentType = ".xlsx";
						}
						else if (notetype == "w")
						{
							CurrentFileInfo.ContentType = ".docx";
						}
						else
						{
							CurrentFileInfo.ContentType = ".pptx";
						}
					}
					else
					{
						if (notetype == "e")
						{
							CurrentFileInfo.ContentType = ".xls";
						}
						else if (notetype == "w")
						{
							CurrentFileInfo.ContentType = ".doc";
						}
						else
						{
							CurrentFileInfo.ContentType = ".ppt";
						}
					}

					CurrentFileInfo.Name = createNoteInfo.NoteTitle + CurrentFileInfo.ContentType;
					// The document stays in strTempPath under NoteFile + ContentType. The
					// shared-note close branch of a later call looks for it there.
					CurrentFileInfo.Path = strTempPath;

					string tempFile = Path.Combine(strTempPath, createNoteInfo.NoteFile + CurrentFileInfo.ContentType);
					// The size is read from the temp copy, not from fileName.
					FileCopy(fileName, tempFile);

					CurrentFileInfo.FileSize = GetFileSize(tempFile);

					// Note file upload
					res = getRequestUpload(createNoteInfo.NoteFile, "N", tempFile);
					// The note is registered with the server only after its file uploads. A failed
					// registration leaves the uploaded file without a note.
					if (res == 1)
					{
						res = getRequestNewNote(noteinfos, CurrentProjectInfo.PrjId);
						if (res == 1)
						{
							// CurrentNoteInfo changes only after the server accepts the new note.
							CurrentNoteInfo = createNoteInfo;

							// note openned
							SetNoteDetailInfo(CurrentNoteInfo, ref CurrentPreserveFileInfo);
							CurrentSignInfo = new StructSignInfo(CurrentNoteInfo.NoteId);

							InitNoteListItemColor();
							// add note item
							AddNoteItem(ref CurrentNoteInfo);
							GetNoteLIst(CurrentNoteInfo.PrjId, AppStatus.Shared);
							// Shared status makes the next creation upload this note when it
							// closes it.
							CurNoteStatus = AppStatus.Shared;

							SetWindowTitle(CurrentNoteInfo.NoteTitle);
							// btn enable
							SetMenuButton();
							if (File.Exists(tempFile))
							{
								try
								{
									if (axOffice.Open(tempFile) == false)
									{
										MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
									}
									else
									{
										LIstViewScrollUp(notelistView);
									}
								}
								catch (Exception ec)
								{
									MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 오류");
									logger.Error("axOffice open failed ===> " + ec.Message);
									logger.Error("axOffice open failed ===> " + ec.StackTrace);
								}
							}
							else
							{
								MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[파일이 존재하지 않습니다.]", "파일 열기 오류");
							}
						}
						else
						{
							logger.Error("Create open note failed!! prjid =====> " + this.CurrentProjectInfo.PrjId);
							DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
						}
					}
					else
					{
						logger.Error("File upload failed!! noteid =====> " + createNoteInfo.NoteId);
						logger.Error("File upload failed!! fileid =====> " + createNoteInfo.NoteFile);
						DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
					}
				}
			}
			catch (Exception ec)
			{
				logger.Error("Exception msg => " + ec.Message);
				logger.Error("Exception => " + ec.StackTrace);
			}
		}

		/// <summary>
		/// Produces the file and local records for the note already held in CurrentNoteInfo, then
		/// opens it. Unlike CreateOpenNote, the window argument may be null, and nothing happens
		/// for non-Person folders beyond closing the current document.
		/// </summary>
		public void CreateNote(NoteCreateWindow window)
		{
			try
			{
				bool result = false;
				int res = 0;

				if (window != null)
				{
					window.Close();
				}

				if (axOffice.IsOpened)
				{
					// 공유중인 노트에서 노트 생성시
					if (CurNoteStatus != AppStatus.Person)
					{
						if (CurrentNoteInfo.Status == "R")
						{
							if (axOffice.IsOpened == true)
							{
								if (axOffice.Save() == true)
								{
									axOffice.Close();
								}
							}
						}
						else
						{
							if (axOffice.IsOpened == true)
							{
								axOffice.Close();
							}
						}

						string extension = Path.GetExtension(CurrentNoteInfo.OrgFileName);
						if (string.IsNullOrWhiteSpace(extension))
						{
							if (CurrentNoteInfo.NoteType == "e")
							{
								extension = ".xlsx";
							}
							else if (CurrentNoteInfo.NoteType == "w")
							{
								extension = ".docx";
							}
							else
							{
								extension = ".pptx";
							}
						}
						string inpath = Path.Combine(strTempPath, CurrentNoteInfo.NoteFile + extension);
						string outpath = Path.Combine(strUploadPath, CurrentNoteInfo.NoteFile + extension);
						// No existence check comes before this copy. The File.Exists test on
						// outpath below catches a missing source.
						FileCopy(inpath, outpath);
						if (File.Exists(outpath))
						{
							// Note file upload
							res = getRequestUpload(CurrentNoteInfo.NoteFile, "Y", outpath);
							if (res == 1)
							{
								FileDelete(outpath);

								// Preserve file upload
								if (!string.IsNullOrWhiteSpace(CurrentNoteInfo.PreserveFile))
								{
									inpath = Path.Combine(strTempPath, CurrentNoteInfo.PreserveFile + ".pdf");
									if (File.Exists(inpath))
									{
										res = getRequestUpload(CurrentNoteInfo.PreserveFile, "Y", inpath);
										if (res == 1)
										{
											List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
											noteinfos.Add(CurrentNoteInfo);

											res = getRequestModifyNote(noteinfos);
											if (res == 1)
											{
												GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
											}
											else
											{
												logger.Error("Preserve file upload failed!! prjid =====> " + this.selectedProjectId);
												DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
											}
										}
										else
										{
											if (this.strErrorCode.Equals("015"))
											{
												res = getRequestUpload(CurrentNoteInfo.PreserveFile, "N", inpath);
												if (res == 1)
												{
													List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
													noteinfos.Add(CurrentNoteInfo);

													res = getRequestModifyNote(noteinfos);
													if (res == 1)
													{
														GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
													}
													else
													{
														logger.Error("Preserve file upload failed!! prjid =====> " + this.selectedProjectId);
														DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
													}
												}
												else
												{
													logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
													logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
													DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
												}
											}
											else
											{
												logger.Error("Preserve file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
												logger.Error("Preserve file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
												DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
											}
										}
									}
									else
									{
										// 보존용 파일 변환 실패
										List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
										noteinfos.Add(CurrentNoteInfo);

										res = getRequestModifyNote(noteinfos);
										if (res == 1)
										{
											GetNoteLIst(CurrentProjectInfo.PrjId, AppStatus.Shared);
										}
										else
										{
											logger.Error("Preserve file upload failed!! prjid =====> " + this.selectedProjectId);
											DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
										}
									}
								}
								else
								{
									List<StructNoteInfo> noteinfos = new List<StructNoteInfo>();
									noteinfos.Add(CurrentNoteInfo);

									res = getRequestModifyNote(noteinfos);
									if (res != 1)
									{
										logger.Error("Save note failed!! prjid =====> " + this.selectedProjectId);
										DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
									}
								}
							}
							else
							{
								logger.Error("note file upload failed!! noteid =====> " + CurrentNoteInfo.NoteId);
								logger.Error("note file upload failed!! fileid =====> " + CurrentNoteInfo.NoteFile);
								DrawPopupMsg(this.strErrorCode, this.strStatusCode, res);
							}
						}
						else
						{
							MessageBox.Show("파일이 존재하지 않습니다.", "파일 오류");
						}
					}
					// 기본 노트 오픈 후 신규 노트 생성시
					else
					{
						if (CurrentNoteInfo.Status == "R")
						{
							if (axOffice.IsOpened == true)
							{
								if (axOffice.Save() == true)
								{
									axOffice.Close();
								}
							}
						}
						else
						{
							if (axOffice.IsOpened == true)
							{
								axOffice.Close();
							}
						}
					}
					SetWindowTitle(null);
				}
				SetProgressPosition();

				// This is the only branch that creates anything. For any other folder status the
				// method ends after positioning the progress window.
				if (CurFolderStatus == AppStatus.Person)
				{
					Thread thd = new Thread(delegate ()
					{
						// The records are built from CurrentNoteInfo, so it must already describe
						// the note to create before this method is called.
						StructSignInfo createSignInfo = new StructSignInfo(CurrentNoteInfo.NoteId);
						StructFileInfo createFileInfo = new StructFileInfo(CurrentNoteInfo.NoteFile, CurrentNoteInfo.PrjId);

						if (officeVersion.Equals("new"))
						{
							if (CurrentNoteInfo.NoteType == "e")
							{
								createFileInfo.ContentType = ".xlsx";
							}
							else if (CurrentNoteInfo.NoteType == "w")
							{
								createFileInfo.ContentType = ".docx";
							}
							else
							{
								createFileInfo.ContentType = ".pptx";
							}
						}
						else
						{
							if (CurrentNoteInfo.NoteType == "e")
							{
								createFileInfo.ContentType = ".xls";
							}
							else if (CurrentNoteInfo.NoteType == "w")
							{
								createFileInfo.ContentType = ".doc";
							}
							else
							{
								createFileInfo.ContentType = ".ppt";
							}
						}
						createFileInfo.Name = CurrentNoteInfo.NoteTitle + createFileInfo.ContentType;
						createFileInfo.Path = strVinePath;

						// The file comes from CreateNoteFile rather than a copy. The size lookup
						// assumes it is written to strVinePath as NoteFile + ContentType.
						if (CreateNoteFile(CurrentNoteInfo.NoteType, CurrentNoteInfo.NoteFile, 0))
						{
							createFileInfo.FileSize = GetFileSize(Path.Combine(strVinePath, CurrentNoteInfo.NoteFile + createFileInfo.ContentType));

							// SelectSignInfo fills CurrentSignInfo by ref. A new row is inserted
							// and used only when no row is found, so repeated calls reuse existing
							// records.
							result = db.SelectSignInfo(ref CurrentSignInfo, CurrentNoteInfo.NoteId);
							if (result == false)
							{
								db.InsertSignInfo(createSignInfo);
								CurrentSignInfo = createSignInfo;
							}
							// The same find-or-insert rule applies to the file row, keyed by
							// NoteFile.
							result = db.SelectFileInfo(ref CurrentFileInfo, CurrentNoteInfo.NoteFile);
							if (result == false)
							{
								db.InsertFileInfo(createFileInfo);
								CurrentFileInfo = createFileInfo;
							}

							// Only the file is opened here. Title, buttons and the note list are
							// not updated, unlike in CreateOpenNote.
							this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
							{
								string path = Path.Combine(strVinePath, CurrentNoteInfo.NoteFile + CurrentFileInfo.ContentType);
								if (File.Exists(path))
								{
									try
									{
										if (axOffice.Open(path) == false)
										{
											MessageBox.Show("오류 발생으로 인해 파일을 여는데 실패하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 실패");
										}
										else
										{
											LIstViewScrollUp(notelistView);
										}
									}
									catch (Exception ec)
									{
										MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[알수 없는 오류가 발생하였습니다.]", "파일 열기 오류");
										logger.Error("axOffice open failed ===> " + ec.Message);
										logger.Error("axOffice open failed ===> " + ec.StackTrace);
									}
								}
								else
								{
									MessageBox.Show("파일을 여는 동안 오류가 발생하였습니다.\n[파일이 존재하지 않습니다.]", "파일 열기 오류");
								}
							}));
						}
						else
						{
							this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
							{
								pWindow.Hide();
							}));

							MessageBox.Show("신규 노트 파일 생성에 실패하였습니다.", "노트 생성 오류");

							// The early return skips the final hide and end log, but the progress
							// window has already been hidden just above.
							return;
						}
						this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
						{
							pWindow.Hide();
						}));
						logger.Debug("============ CreateNote Thread Ended ============");
					});
					thd.Start();
					logger.Debug("============ CreateNote Thread Start ============");
					pWindow.Show();
				}

			}
			catch (Exception ec)
			{
				// Only exceptions from the calling thread reach this handler. They are logged and
				// not rethrown.
				logger.Error("Exception msg => " + ec.Message);
				logger.Error("Exception => " + ec.StackTrace);
			}
		}
	}
}
