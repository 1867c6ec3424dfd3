/*
 * Handles the main window's project list and note list: picking projects by mouse or arrow keys,
 * building each context menu, choosing note icons, running note menu commands, and shutting down.
 * Personal projects and notes are read from the local database through db, and shared ones come
 * from the server through serverRequest, whose calls return 1 on success. Choosing a project sets
 * CurrentProjectInfo, loads its notes with GetNoteList, then refreshes the highlight and buttons
 * with SetCurrentProjectItem and SetMenuButton. The handlers share selectedProjectId,
 * selectedProjectIndex, selectedNoteId and selectedNoteIndex, so a later menu or key action uses
 * whatever the last selection stored.
 */
using AcroPDFLib;
using iNotePC_v3.ctl;
using iNotePC_v3.data;
using iNotePC_v3.Properties;
using iNotePC_v3.util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace iNotePC_v3
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Colours each realized note row: one fill for the note shown in the editor, another for
		/// notes open in any tab in allTabs, and white with black text for all others. If a row's
		/// container isn't realized yet, layout is forced and the container is fetched again, but
		/// that row isn't coloured in this pass. After each row, once the current note's index is
		/// known, the grid scrolls to it, selects it and takes focus.
		/// </summary>
		private void SetCurrentNoteItem(AppStatus folder)
		{
			ListView noteGrid = ((folder == AppStatus.Person) ? PersonalNoteDataGrid : SharedNoteDataGrid);
			int currentIndex = -1;
			for (int i = 0; i < noteGrid.Items.Count; i++)
			{
				ListViewItem dataGridRow = noteGrid.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
				if (dataGridRow == null)
				{
					noteGrid.UpdateLayout();
					dataGridRow = (noteGrid.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem);
				}
				else
				{
					NoteInfo noteInfo = (NoteInfo)dataGridRow.Content;
					bool isCurrentNote = CurrentNoteInfo.NoteId == noteInfo.Uid;
					bool isOpened = (from a in allTabs
						where a.CurrentNoteInfo.NoteId == noteInfo.Uid
						select a).Any();
					logger.Info("index = " + i + " ==> isCurrentNote = " + isCurrentNote + ", opened = " + isOpened);
					if (isCurrentNote)
					{
						dataGridRow.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 29, 131, 170));
						dataGridRow.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
						currentIndex = i;
					}
					else if (isOpened)
					{
						dataGridRow.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 255, 0));
						dataGridRow.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
					}
					else
					{
						dataGridRow.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
						dataGridRow.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
					}
				}
				noteGrid.UpdateLayout();
				if (currentIndex != -1)
				{
					noteGrid.ScrollIntoView(noteGrid.Items[currentIndex]);
					noteGrid.SelectedIndex = currentIndex;
				}
				noteGrid.Focus();
			}
		}

		/// <summary>
		/// Selects a project on left click. Clicking the project that is already current stores the
		/// selection but reloads nothing.
		/// </summary>
		private void ProjectDataGrid_MouseLeftUp(object sender, MouseButtonEventArgs e)
		{
			int selectedIndex = ProjectDataGrid.SelectedIndex;
			if (selectedIndex < 0)
			{
				return;
			}
			ContentInfo projInfo = ProjectDataGrid.Items[selectedIndex] as ContentInfo;
			selectedProjectId = projInfo.Uid;
			selectedProjectIndex = selectedIndex;
			if (projInfo.Uid == CurrentProjectInfo.PrjId)
			{
				return;
			}
			// A personal project is loaded from its local copy: the clone keeps edits to
			// CurrentProjectInfo from changing the list item's ProjectData.
			if (CurFolderStatus == AppStatus.Person)
			{
				CurrentProjectInfo = projInfo.ProjectData.Clone() as ProjectInfoClass;
				GetNoteList(projInfo.Uid, AppStatus.Person);
				SetCurrentProjectItem();
				SetMenuButton();
				ClearNoteDetailInfo();
				return;
			}
			// The server fetch is queued through the Dispatcher so the progress window can appear
			// before the request blocks the UI thread. It is hidden at the end of the queued work
			// on both success and failure.
			ProgressWindow.ShowProgressWindow(this);
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				// GetRequestProjectInfo fills CurrentProjectInfo through the ref argument; a
				// result of 1 means success.
				if (serverRequest.GetRequestProjectInfo(ref CurrentProjectInfo, projInfo.Uid) == 1)
				{
					GetNoteList(projInfo.Uid, AppStatus.Shared);
					SetCurrentProjectItem();
					SetMenuButton();
				}
				else
				{
					logger.Error("Select project info failed!! prjid =====> " + projInfo.Uid);
					// Only error code "005" clears the shared note list and refreshes the project
					// highlight and buttons; other errors just log and leave the old notes listed.
					if (strErrorCode == "005")
					{
						ClearNoteListView(AppStatus.Shared);
						SetCurrentProjectItem();
						SetMenuButton();
					}
				}
				ClearNoteDetailInfo();
				ProgressWindow.HideProgressWindow();
				selectedNoteId = "";
			}, Array.Empty<object>());
		}

		/// <summary>
		/// Builds the project context menu, which must hold at least six MenuItems in the
		/// "projectContextMenu" resource. Items 2 and 3 are shown only in the personal folder. This
		/// visibility is set before the selection check, so it changes even when nothing is
		/// selected and the menu isn't opened.
		/// </summary>
		private void ProjectDataGrid_MouseRightUp(object sender, MouseButtonEventArgs e)
		{
			ContextMenu contextMenu = FindResource("projectContextMenu") as ContextMenu;
			MenuItem firstItem = (MenuItem)contextMenu.Items[0];
			MenuItem secondItem = (MenuItem)contextMenu.Items[1];
			MenuItem thirdItem = (MenuItem)contextMenu.Items[2];
			MenuItem fourthItem = (MenuItem)contextMenu.Items[3];
			MenuItem fifthItem = (MenuItem)contextMenu.Items[4];
			MenuItem sixthItem = (MenuItem)contextMenu.Items[5];
			secondItem.Visibility = (thirdItem.Visibility = ((CurFolderStatus == AppStatus.Person) ? Visibility.Visible : Visibility.Collapsed));
			int selectedIndex = ProjectDataGrid.SelectedIndex;
			if (selectedIndex < 0)
			{
				return;
			}
			ContentInfo contentInfo = ProjectDataGrid.Items[selectedIndex] as ContentInfo;
			selectedProjectId = contentInfo.Uid;
			selectedProjectIndex = selectedIndex;
			SetMenuItemEnable(ref firstItem, true);
			// Status "L" or "Y" marks the project as locked: items 2, 3, 4 and 6 are disabled and
			// item 5 takes item 4's place.
			if (contentInfo.PrjStatus2 == "L" || contentInfo.PrjStatus2 == "Y")
			{
				SetMenuItemEnable(ref secondItem, false);
				SetMenuItemEnable(ref thirdItem, false);
				SetMenuItemEnable(ref sixthItem, false);
				SetMenuItemEnable(ref fourthItem, false);
				SetMenuItemEnable(ref fifthItem, true);
				fourthItem.Visibility = Visibility.Collapsed;
				fifthItem.Visibility = Visibility.Visible;
			}
			else
			{
				SetMenuItemEnable(ref secondItem, true);
				SetMenuItemEnable(ref thirdItem, true);
				SetMenuItemEnable(ref sixthItem, true);
				SetMenuItemEnable(ref fourthItem, true);
				SetMenuItemEnable(ref fifthItem, false);
				fourthItem.Visibility = Visibility.Visible;
				fifthItem.Visibility = Visibility.Collapsed;
			}
			// Read-only mode, the app lock or an empty project list disable every item, overriding
			// the status rules above.
			if (isAppReadOnlyMode || isAppLocked || projectListCount == 0)
			{
				SetMenuItemEnable(ref firstItem, false);
				SetMenuItemEnable(ref secondItem, false);
				SetMenuItemEnable(ref thirdItem, false);
				SetMenuItemEnable(ref fourthItem, false);
				SetMenuItemEnable(ref fifthItem, false);
				SetMenuItemEnable(ref sixthItem, false);
			}
			// In the personal folder items 4 and 5 are always hidden, whatever their enabled
			// state.
			if (CurFolderStatus == AppStatus.Person)
			{
				fifthItem.Visibility = Visibility.Collapsed;
				fourthItem.Visibility = Visibility.Collapsed;
			}
			else
			{
				// Runs after the read-only block, so in the shared folder items 4 and 5 are enabled
				// only for the manager, and only where the read-only and lock rules allow them.
				bool isManager = userUuid == contentInfo.ProjectData.ManagerId;
				bool isBlocked = isAppReadOnlyMode || isAppLocked || projectListCount == 0;
				bool isProjectLocked = contentInfo.PrjStatus2 == "L" || contentInfo.PrjStatus2 == "Y";
				SetMenuItemEnable(ref fourthItem, isManager && !isBlocked && !isProjectLocked);
				SetMenuItemEnable(ref fifthItem, isManager && !isBlocked && isProjectLocked);
			}
			SetContentlistIcon();
			contextMenu.PlacementTarget = sender as ListView;
			contextMenu.IsOpen = true;
			List<MenuItem> menuItems = new List<MenuItem>();
			menuItems.Add(firstItem);
			menuItems.Add(secondItem);
			menuItems.Add(thirdItem);
			menuItems.Add(fourthItem);
			menuItems.Add(fifthItem);
			menuItems.Add(sixthItem);
			// Swaps each menu icon to match its enabled state. contextMenuImageMap is keyed by the
			// Image's Name and holds the enabled path in Item1 and the disabled path in Item2;
			// icons without a map entry are left unchanged.
			foreach (MenuItem item in menuItems)
			{
				if (item == null || !(item.Icon is Image))
				{
					continue;
				}
				Image image = item.Icon as Image;
				string iconName = image.Name;
				if (contextMenuImageMap.ContainsKey(iconName))
				{
					string source = (item.IsEnabled ? contextMenuImageMap[iconName].Item1 : contextMenuImageMap[iconName].Item2);
					image.Source = new BitmapImage(new Uri(source, UriKind.Relative));
				}
			}
		}

		/// <summary>
		/// Handles keys for the project list, called from both KeyDown (isPressed true) and KeyUp
		/// (isPressed false). The Delete branch doesn't check isPressed.
		/// </summary>
		private void ProjectDataGrid_KeyPressed(KeyEventArgs e, bool isPressed)
		{
			if (e.Key != Key.Up && e.Key != Key.Down)
			{
				if (e.Key == Key.Delete)
				{
					if (string.IsNullOrWhiteSpace(selectedProjectId))
					{
						return;
					}
					// Uses selectedProjectIndex from the last selection, not the grid's current
					// SelectedIndex. Only status "L" blocks deletion here, with a lock warning;
					// status "Y" opens the delete window.
					if ((ProjectDataGrid.Items[selectedProjectIndex] as ContentInfo).PrjStatus2 == "L")
					{
						ProjectLockWarningWindow projectLockWarningWindow = new ProjectLockWarningWindow();
						projectLockWarningWindow.SetData(1);
						projectLockWarningWindow.Owner = this;
						projectLockWarningWindow.ShowDialog();
					}
					else
					{
						ProjectDeleteWindow projectDeleteWindow = new ProjectDeleteWindow();
						projectDeleteWindow.Owner = this;
						projectDeleteWindow.ShowDialog();
					}
				}
			}
			else
			{
				// Arrow keys act only on key up, after the ListView has already moved its
				// selection, so SelectedIndex is the newly reached row.
				if (isPressed)
				{
					return;
				}
				if (e.Key == Key.Up)
				{
					selectedProjectIndex = ProjectDataGrid.SelectedIndex;
					if (selectedProjectIndex < 0)
					{
						return;
					}
					ContentInfo contentInfo = ProjectDataGrid.Items[selectedProjectIndex] as ContentInfo;
					selectedProjectId = contentInfo.Uid;
					if (contentInfo.Uid == CurrentProjectInfo.PrjId)
					{
						return;
					}
					if (CurFolderStatus == AppStatus.Person)
					{
						CurrentProjectInfo = contentInfo.ProjectData.Clone() as ProjectInfoClass;
						GetNoteList(contentInfo.Uid, AppStatus.Person);
						// After loading, the grid selection is cleared, so the row highlight comes
						// from SetCurrentProjectItem rather than from ListView selection.
						ProjectDataGrid.SelectedIndex = -1;
						SetCurrentProjectItem();
						SetMenuButton();
						ClearNoteDetailInfo();
						return;
					}
					// Unlike a mouse click, arrow navigation asks the server synchronously with no
					// progress window and shows failures with DrawPopupMsg.
					int result = serverRequest.GetRequestProjectInfo(ref CurrentProjectInfo, contentInfo.Uid);
					if (result == 1)
					{
						GetNoteList(contentInfo.Uid, AppStatus.Shared);
						ProjectDataGrid.SelectedIndex = -1;
						SetCurrentProjectItem();
						SetMenuButton();
					}
					else
					{
						logger.Error("Select project info failed!! prjid =====> " + contentInfo.Uid);
						DrawPopupMsg(strErrorCode, strStatusCode, result, null);
					}
					ClearNoteDetailInfo();
				}
				else
				{
					// This branch repeats the Up branch step for step for the Down key.
					if (e.Key != Key.Down)
					{
						return;
					}
					selectedProjectIndex = ProjectDataGrid.SelectedIndex;
					if (selectedProjectIndex < 0)
					{
						return;
					}
					ContentInfo nextContentInfo = ProjectDataGrid.Items[selectedProjectIndex] as ContentInfo;
					selectedProjectId = nextContentInfo.Uid;
					if (nextContentInfo.Uid == CurrentProjectInfo.PrjId)
					{
						return;
					}
					if (CurFolderStatus == AppStatus.Person)
					{
						CurrentProjectInfo = nextContentInfo.ProjectData.Clone() as ProjectInfoClass;
						GetNoteList(nextContentInfo.Uid, AppStatus.Person);
						ProjectDataGrid.SelectedIndex = -1;
						SetCurrentProjectItem();
						SetMenuButton();
						ClearNoteDetailInfo();
						return;
					}
					int nextResult = serverRequest.GetRequestProjectInfo(ref CurrentProjectInfo, nextContentInfo.Uid);
					if (nextResult == 1)
					{
						GetNoteList(nextContentInfo.Uid, AppStatus.Shared);
						ProjectDataGrid.SelectedIndex = -1;
						SetCurrentProjectItem();
						SetMenuButton();
					}
					else
					{
						logger.Error("Select project info failed!! prjid =====> " + nextContentInfo.Uid);
						DrawPopupMsg(strErrorCode, strStatusCode, nextResult, null);
					}
					ClearNoteDetailInfo();
				}
			}
		}

		/// <summary>
		/// Marks Enter as handled in the preview phase so the ListView never acts on it.
		/// </summary>
		private void ProjectDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				e.Handled = true;
			}
		}

		private void ProjectDataGrid_KeyDown(object sender, KeyEventArgs e)
		{
			ProjectDataGrid_KeyPressed(e, isPressed: true);
		}

		private void ProjectDataGrid_KeyUp(object sender, KeyEventArgs e)
		{
			ProjectDataGrid_KeyPressed(e, isPressed: false);
		}

		private void SetContentlistIcon()
		{
		}

		/// <summary>
		/// Picks a note icon path from the note's status and file type. Status "L" or "Y" picks the
		/// locked set. Word, Excel and PDF are tested in turn, and anything else falls back to the
		/// PowerPoint icon. For example, a note with Status2 "Y" that is none of those types gets
		/// "/image/s_icon_note_ppt_lock.png".
		/// </summary>
		private string SelectImageSource(NoteInfoClass noteInfo)
		{
			if (noteInfo.Status2 == "L" || noteInfo.Status2 == "Y")
			{
				if (noteInfo.IsWordFile())
				{
					return "/image/s_icon_note_word_lock.png";
				}
				if (noteInfo.IsExcelFile())
				{
					return "/image/s_icon_note_excel_lock.png";
				}
				if (noteInfo.IsPdfFile())
				{
					return "/image/s_icon_note_pdf_lock.png";
				}
				return "/image/s_icon_note_ppt_lock.png";
			}
			// Without a lock, PDF is tested before Word and Excel, while the locked branch tests
			// it last; a note matching more than one type can get a different kind of icon
			// depending on its lock state.
			if (noteInfo.IsPdfFile())
			{
				return "/image/s_icon_note_pdf.png";
			}
			if (noteInfo.IsWordFile())
			{
				return "/image/s_icon_note_word.png";
			}
			if (noteInfo.IsExcelFile())
			{
				return "/image/s_icon_note_excel.png";
			}
			return "/image/s_icon_note_ppt.png";
		}

		/// <summary>
		/// Sets the icon on a NoteInfo list item in place, using its locked flag instead of a
		/// status code. It follows the same type order and PowerPoint fallback as
		/// SelectImageSource.
		/// </summary>
		private void SetNoteStatusIcon(ref NoteInfo note)
		{
			if (note.locked)
			{
				if (note.IsWordFile())
				{
					note.ImageSrc = "/image/s_icon_note_word_lock.png";
				}
				else if (note.IsExcelFile())
				{
					note.ImageSrc = "/image/s_icon_note_excel_lock.png";
				}
				else if (note.IsPDF())
				{
					note.ImageSrc = "/image/s_icon_note_pdf_lock.png";
				}
				else
				{
					note.ImageSrc = "/image/s_icon_note_ppt_lock.png";
				}
			}
			else if (note.IsPDF())
			{
				note.ImageSrc = "/image/s_icon_note_pdf.png";
			}
			else if (note.IsWordFile())
			{
				note.ImageSrc = "/image/s_icon_note_word.png";
			}
			else if (note.IsExcelFile())
			{
				note.ImageSrc = "/image/s_icon_note_excel.png";
			}
			else
			{
				note.ImageSrc = "/image/s_icon_note_ppt.png";
			}
		}

		/// <summary>
		/// Saves every tab that IsDirty reports changed, then closes its document. An exception is
		/// logged for that tab only, so the remaining tabs are still processed.
		/// </summary>
		private void CloseAllTab()
		{
			logger.Info("closing " + allTabs.Count + " tabs");
			foreach (OfficeTabItem tab in allTabs)
			{
				try
				{
					logger.Info("trying to closing tab - " + tab.tabIndex + "/" + allTabs.Count);
					if (tab.IsDirty())
					{
						tab.Save();
					}
					tab.CloseDoc();
				}
				catch (Exception ex)
				{
					logger.Error("error while closing document", ex);
				}
			}
			// The list is cleared even if some documents failed to close, and the window title is
			// reset.
			allTabs.Clear();
			SetWindowTitle(null);
		}

		/// <summary>
		/// Shuts down in order: save the window position, log out from the server if logged in,
		/// close all tabs (saving unsaved documents), close the database, close helper windows,
		/// then run the base handler.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			logger.Debug("============ OnClosed Started ============");
			if (windowLocationHelper != null)
			{
				windowLocationHelper.Save();
			}
			try
			{
				if (isLogin)
				{
					serverRequest.WebLogout();
				}
				CloseAllTab();
				// The database close has its own try so a failure there still lets the helper
				// windows close. A failure in an earlier step jumps to the outer catch and skips
				// base.OnClosed.
				try
				{
					db.CloseDB();
				}
				catch (Exception exception)
				{
					logger.Error("[Error] Close failed!!", exception);
				}
				if (introWindow != null)
				{
					introWindow.Close();
				}
				if (msgWindow != null)
				{
					msgWindow.Close();
				}
				base.OnClosed(e);
			}
			catch (Exception exception2)
			{
				logger.Error("error while closing", exception2);
			}
			logger.Debug("============ BYE ============");
		}

		public void UpdateProjectItem(ref ProjectInfoClass projectinfo)
		{
			// Precondition: selectedProjectIndex must point at the edited project in
			// ProjectDataGrid. PrjStatus2 is not updated here.
			ContentInfo contentInfo = ProjectDataGrid.Items[selectedProjectIndex] as ContentInfo;
			// The list icon is always drawn without the expiry flag.
			contentInfo.ImageSrc = projectinfo.GetImageSrc(hasExpiredDate: false);
			contentInfo.PrjCode = projectinfo.PrjCode;
			contentInfo.PrjTitle = projectinfo.Title;
			contentInfo.PrjStatus = projectinfo.StatusDesc;
			contentInfo.ProjectData = projectinfo;
			// Refresh redraws the rows so the new values appear, since the fields are set directly
			// on the bound item.
			ProjectDataGrid.Items.Refresh();
		}

		/// <summary>
		/// Wraps each ProjectInfoClass in a ContentInfo row and binds the list to a grid. The
		/// original object is kept in ProjectData for later clones and menu checks. The result
		/// replaces the grid's ItemsSource and the first row is selected.
		/// </summary>
		public void SetProjectListView(List<ProjectInfoClass> projectlist, AppStatus target)
		{
			List<ContentInfo> list = new List<ContentInfo>();
			for (int i = 0; i < projectlist.Count; i++)
			{
				ContentInfo contentInfo = new ContentInfo();
				contentInfo.Uid = projectlist[i].PrjId;
				contentInfo.ImageSrc = projectlist[i].GetImageSrc(hasExpiredDate: false);
				contentInfo.PrjCode = projectlist[i].PrjCode;
				contentInfo.PrjTitle = projectlist[i].Title;
				contentInfo.PrjStatus = projectlist[i].StatusDesc;
				contentInfo.PrjStatus2 = projectlist[i].Status2;
				contentInfo.ProjectData = projectlist[i];
				list.Add(contentInfo);
			}
			logger.Info("리스트 과제 목록 설정 - " + CurFolderStatus);
			// Undefined targets ProjectDataGrid, the list the handlers in this file work on;
			// Shared and Person target their own folder grids.
			ListView listView = ((target == AppStatus.Undefined) ? ProjectDataGrid : ((target == AppStatus.Shared) ? SharedProjectDataGrid : ((target != AppStatus.Person) ? null : PersonalProjectDataGrid)));
			listView.ItemsSource = list;
			listView.SelectedIndex = 0;
			listView.Items.Refresh();
		}

		/// <summary>
		/// Loads a project's notes into the note grid for the given folder, or empties the grid
		/// when the load fails or returns no notes.
		/// </summary>
		private void GetNoteList(string prjId, AppStatus status)
		{
			int result = 0;
			if (status == AppStatus.Person)
			{
				// The database load is timed and its duration logged in milliseconds.
				DateTime now = DateTime.Now;
				List<NoteInfoClass> noteList = new List<NoteInfoClass>();
				bool loaded = db.SelectNoteList(noteList, prjId);
				TimeSpan timeSpan = DateTime.Now - now;
				logger.Info("노트 목록 불러오는데 걸린 시간 = " + timeSpan.TotalMilliseconds);
				if (loaded)
				{
					// Math.Max with 0 does not change the count, so this is simply a check that at
					// least one note was returned.
					if (Math.Max(noteList.Count, 0) > 0)
					{
						SetNoteListView(AppStatus.Person, ref noteList);
					}
					else
					{
						ClearNoteListView(AppStatus.Person);
					}
				}
				else
				{
					ClearNoteListView(AppStatus.Person);
				}
			}
			else
			{
				List<NoteInfoClass> sharedNoteList = new List<NoteInfoClass>();
				// On a server failure the error popup is shown before the shared list is cleared,
				// so stale notes from the previous project don't stay listed.
				result = serverRequest.GetRequestNoteList(prjId, out sharedNoteList);
				if (result == 1)
				{
					if (Math.Max(sharedNoteList.Count, 0) > 0)
					{
						SetNoteListView(AppStatus.Shared, ref sharedNoteList);
					}
					else
					{
						ClearNoteListView(AppStatus.Shared);
					}
				}
				else
				{
					logger.Error("Select note list failed!! prjid =====> " + prjId);
					DrawPopupMsg(strErrorCode, strStatusCode, result, null);
					ClearNoteListView(AppStatus.Shared);
				}
			}
		}

		/// <summary>
		/// Runs a note context-menu command chosen by the clicked MenuItem's Tag string, which must
		/// not be null. Tag "22" does nothing, and unknown tags fall through with no action.
		/// Nothing runs while selectedNoteId is empty.
		/// </summary>
		private void noteMenuitem_Click(object sender, RoutedEventArgs e)
		{
			ListView noteGrid = ((CurFolderStatus == AppStatus.Person) ? PersonalNoteDataGrid : SharedNoteDataGrid);
			int result = 0;
			if (string.IsNullOrWhiteSpace(selectedNoteId))
			{
				return;
			}
			MenuItem menuItem = sender as MenuItem;
			string header = menuItem.Tag.ToString();
			logger.Debug("noteMenuitem_Click selectedNoteId =====> " + selectedNoteId + ", menu = " + menuItem.Header?.ToString() + "/" + header);
			// Tag "0" edits and tag "2" modifies the note at selectedNoteIndex, so that index must
			// still match the row being acted on.
			if (header.Equals("0"))
			{
				NoteInfo item = noteGrid.Items[selectedNoteIndex] as NoteInfo;
				InitializeEditNote(item);
			}
			else if (header.Equals("1"))
			{
				ShowNoteInfo(selectedNoteId, CurrentProjectInfo.Title, SelectedPreserveFileInfo.Name);
			}
			else if (header.Equals("2"))
			{
				// Personal notes get their details and preserved-file name from the local database
				// before the modify window opens.
				if (CurFolderStatus == AppStatus.Person)
				{
					NoteInfo noteInfo = noteGrid.Items[selectedNoteIndex] as NoteInfo;
					SelectedNoteInfo = noteInfo.NoteData;
					db.SelectFileInfo(out SelectedPreserveFileInfo, SelectedNoteInfo.PreserveFile, "noteMenuItemCLick_9461");
					NoteModifyWindow noteModifyWindow = new NoteModifyWindow { Owner = this };
					noteModifyWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedPreserveFileInfo.Name);
					noteModifyWindow.ShowDialog();
					return;
				}
				List<string> list = new List<string>();
				list.Add(selectedNoteId);
				// The shared path fetches fresh note info from the server. If no returned note
				// matches, SelectedNoteInfo keeps its earlier value. The file name is the one the
				// server gives for the note.
				result = serverRequest.GetRequestNoteInfo(list, CurrentProjectInfo.PrjId, false, out sharedNoteInfoList);
				if (result == 1)
				{
					for (int i = 0; i < sharedNoteInfoList.Count; i++)
					{
						if (selectedNoteId.Equals(sharedNoteInfoList[i].NoteId))
						{
							SelectedNoteInfo = sharedNoteInfoList[i];
						}
					}
					NoteModifyWindow sharedModifyWindow = new NoteModifyWindow { Owner = this };
					sharedModifyWindow.SetNoteData(SelectedNoteInfo, CurrentProjectInfo.Title, SelectedNoteInfo.PdfFileName);
					sharedModifyWindow.ShowDialog();
				}
				else
				{
					DrawPopupMsg(strErrorCode, strStatusCode, result, null);
				}
			}
			else if (header.Equals("3"))
			{
				RequestNoteDelete();
			}
			else if (header.Equals("31"))
			{
				RequestInspection(RequestMode.Request);
			}
			else if (header.Equals("32"))
			{
				RequestInspection(RequestMode.Cancel);
			}
			else if (header.Equals("4"))
			{
				// Copy and move direction follow the current folder: personal notes go to shared
				// and shared notes go to personal.
				CheckLoginAndGo(NextGo.Copy, (CurFolderStatus == AppStatus.Person) ? NoteCopyDirection.PersonalToShared : NoteCopyDirection.SharedToPersonal);
			}
			else if (header.Equals("5"))
			{
				CheckLoginAndGo(NextGo.Move, (CurFolderStatus == AppStatus.Person) ? NoteCopyDirection.PersonalMoveToShared : NoteCopyDirection.SharedMoveToPersonal);
			}
			else if (!(header == "22"))
			{
				if (header.Equals("6"))
				{
					NoteLockWindow.ShowLockedWindow(this);
				}
				else if (header == "6-1")
				{
					// The unlock runs in both folders, but the confirmation window is shown only
					// for the personal folder.
					ProcessNoteUnLock();
					if (CurFolderStatus == AppStatus.Person)
					{
						NoteUnlockWindow.ShowUnlockedWindow(this);
					}
				}
				else if (header.Equals("7"))
				{
					if (CurFolderStatus == AppStatus.Person)
					{
						NoteInfo noteInfo2 = noteGrid.Items[selectedNoteIndex] as NoteInfo;
						SelectedNoteInfo = noteInfo2.NoteData;
						db.SelectFileInfo(out SelectedPreserveFileInfo, SelectedNoteInfo.PreserveFile, "noteMenuItemClick9542");
						NoteDownloadWindow noteDownloadWindow = new NoteDownloadWindow { Owner = this };
						noteDownloadWindow.SetData(0, SelectedNoteInfo.PreserveFile);
						noteDownloadWindow.ShowDialog();
					}
					else
					{
						NoteDownloadWindow sharedDownloadWindow = new NoteDownloadWindow { Owner = this };
						sharedDownloadWindow.SetData(1, SelectedNoteInfo.PreserveFile);
						sharedDownloadWindow.ShowDialog();
					}
				}
			}
		}

		private void RequestNoteDelete()
		{
			NoteDeleteWindow noteDeleteWindow = new NoteDeleteWindow();
			noteDeleteWindow.Owner = this;
			noteDeleteWindow.ShowDialog();
		}

		/// <summary>
		/// Builds the notes for an inspection request or cancel, and does nothing outside the
		/// shared folder. The first selectedNoteCount selected rows are checked. A request takes
		/// notes with status "S" or "C", and a cancel takes only notes with status "A"; other notes
		/// are skipped.
		/// </summary>
		private void RequestInspection(RequestMode requestMode)
		{
			if (CurFolderStatus != AppStatus.Person)
			{
				List<NoteInfo> list = new List<NoteInfo>();
				for (int i = 0; i < selectedNoteCount; i++)
				{
					NoteInfo item = SharedNoteDataGrid.SelectedItems[i] as NoteInfo;
					if ((requestMode == RequestMode.Request && (item.NoteStatusCode == "S" || item.NoteStatusCode == "C")) || (requestMode == RequestMode.Cancel && item.NoteStatusCode == "A"))
					{
						logger.Info("대상 노트 =====> #" + i + "/" + selectedNoteCount + " :: " + item.NoteTitle + "(" + item.Uid + ")");
						list.Add(item);
					}
				}
				if (!list.Any())
				{
					System.Windows.MessageBox.Show((requestMode == RequestMode.Request) ? "서명 완료된 노트만 점검 요청 할 수 있습니다" : "점검 요청된 노트가 없습니다", "대상 없음", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}
				// A manager name is required before asking for confirmation. The dialog shows
				// department and name joined by "/", or the name alone when the department is
				// empty: dept "D" and name "M" give "D/M", and an empty dept gives "M".
				logger.Info("책임자 = " + CurrentProjectInfo.ManagerName + ", 부서 = " + CurrentProjectInfo.ManageDept);
				if (string.IsNullOrWhiteSpace(CurrentProjectInfo.ManagerName))
				{
					System.Windows.MessageBox.Show("프로젝트 책임자 정보가 없어 처리할 수 없습니다");
					return;
				}
				bool confirmed = ((requestMode == RequestMode.Request) ? NoteInspectionConfirmWindow.ShowInspectionDialog(this, CurrentProjectInfo.ManageDept + (string.IsNullOrEmpty(CurrentProjectInfo.ManageDept) ? "" : "/") + CurrentProjectInfo.ManagerName) : NoteInspectionConfirmWindow.ShowCancelInspectionDialog(this));
				if (confirmed)
				{
					PerformRequestInspect(requestMode, list);
				}
			}
		}

		/// <summary>
		/// Sends one server request for all target note ids. On success each note's status changes
		/// locally, to "A" for a request or "C" for a cancel, so a cancelled note can be requested
		/// again. A note open in the editor gets the same status through CurrentNoteInfo.
		/// </summary>
		private void PerformRequestInspect(RequestMode requestMode, List<NoteInfo> targetNotes)
		{
			int result = serverRequest.RequestInspection(requestMode, targetNotes.Select((NoteInfo a) => a.Uid).ToList(), out string matchCode);
			if (result == 1)
			{
				foreach (NoteInfo targetNote in targetNotes)
				{
					targetNote.NoteStatusCode = ((requestMode == RequestMode.Request) ? "A" : "C");
					targetNote.NoteStatus = ((requestMode == RequestMode.Request) ? "점검요청" : "점검요청취소");
					if (CurrentNoteInfo.NoteId == targetNote.Uid)
					{
						CurrentNoteInfo.Status = targetNote.NoteStatusCode;
					}
				}
				SharedNoteDataGrid.Items.Refresh();
				// The grid is refreshed with the local changes and then the note list is reloaded
				// from the server.
				GetNoteList(CurrentProjectInfo.PrjId, AppStatus.Shared);
				System.Windows.MessageBox.Show((requestMode == RequestMode.Request) ? "점검 요청이 되었습니다" : "점검 요청이 취소되었습니다", "요청 완료", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else
			{
				// On failure matchCode from the server is passed on to the error popup.
				DrawPopupMsg(strErrorCode, strStatusCode, result, matchCode);
			}
		}

		/// <summary>
		/// Runs a copy or move once a server session exists. A copy between personal folders, or a
		/// user already logged in, proceeds at once. Otherwise shared folder settings must be
		/// available first.
		/// </summary>
		private void CheckLoginAndGo(NextGo destination, NoteCopyDirection noteCopyDirection)
		{
			logger.Info("현재 로그인 상태 isLogin = " + isLogin + ", 목적지 = " + destination);
			if (isLogin || noteCopyDirection == NoteCopyDirection.InterPersonFolder)
			{
				ShowNext(destination, noteCopyDirection);
				return;
			}
			if (!CheckSharedFolderInformationAvailable())
			{
				SharedWarningWindow.ShowPopupDialog(this);
				return;
			}
			// With auto-login the stored id and password are used. Otherwise a login dialog asks
			// for them and nothing happens unless the user chooses to try. In both cases ShowNext
			// is handed to PerformLogin as the continuation.
			if (Settings.Default.AutoLogin)
			{
				PerformLogin(strUserId, strUserPw, delegate
				{
					ShowNext(destination, noteCopyDirection);
				});
				return;
			}
			SharedLoginWindow.ShowLoginDialog(this, strUserId, delegate(bool tryLogin, string id, string password)
			{
				if (tryLogin)
				{
					PerformLogin(id, password, delegate
					{
						ShowNext(destination, noteCopyDirection);
					});
				}
			});
		}

		/// <summary>
		/// Gets the shared project list from the server and stores it in the view model whatever
		/// the result. The server's result code is returned so the caller can check it.
		/// </summary>
		private int requestServerContentList()
		{
			List<ProjectInfoClass> clist;
			int requestContentList = serverRequest.GetRequestContentList(out clist);
			_viewModel.SharedProjectList = clist;
			return requestContentList;
		}
	}
}
