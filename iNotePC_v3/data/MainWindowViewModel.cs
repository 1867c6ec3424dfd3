/*
 * Holds the bindable state of the main window: the current folder and note status, the project and
 * note lists for the personal and shared folders, and their counts. The visibility and count
 * properties are computed from the backing fields on each read. For that reason, the setters raise
 * PropertyChanged for the property they set and also for the properties computed from it. Changing
 * items inside an existing list raises nothing; only assigning a new list through a setter tells
 * bound views to refresh.
 */
using log4net;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace iNotePC_v3.data
{
    /// <summary>
    /// 메인 화면으로 연계될 값들을 관리해주는 화면 간 연계 wrapper class
    /// </summary>
    class MainWindowViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Member Variables
        /// </summary>
        ILog log = LogManager.GetLogger(typeof(MainWindowViewModel));
        /// <summary>
        /// The note count properties read Count without a null check, so these lists start empty
        /// and must never be set to null.
        /// </summary>
        private List<NoteInfo> personalNoteItems = new List<NoteInfo>();
        private List<NoteInfo> sharedNoteItems = new List<NoteInfo>();

        public MainWindowViewModel()
        {
        }

        /// <summary>
        /// Member class property 
        /// </summary>
        private AppStatus curFolderStatus; 
        public AppStatus CurFolderStatus
        {
            get { return this.curFolderStatus; }
            set
            {
                // Both folder visibilities are computed from this field, so they must be announced
                // here as well, or bound panels would keep showing the old folder.
                this.curFolderStatus = value;
                NotifyPropertyChanged("CurFolderStatus");
                NotifyPropertyChanged("IsPersonalFolderVisible");
                NotifyPropertyChanged("IsSharedFolderVisible");
            }
        }

        private AppStatus curNoteStatus;

        public AppStatus CurNoteStatus
        {
            get { return this.curNoteStatus; }
            set 
            {
                this.curNoteStatus = value;
                NotifyPropertyChanged("CurNoteStatus");
            }
        }

        public Visibility IsPersonalFolderVisible
        {
            get
            {
                // Only Personal shows this panel. Any other status collapses it: for example,
                // Shared gives Collapsed here and Visible in IsSharedFolderVisible.
                if (curFolderStatus == AppStatus.Personal)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility IsSharedFolderVisible
        {
            get
            {
                // Mirrors IsPersonalFolderVisible, so at most one of the two folder panels is
                // visible at a time.
                if (curFolderStatus == AppStatus.Shared)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        private List<ProjectInfoClass> sharedProjectList;

        public List<ProjectInfoClass> SharedProjectList
        {
            get
            {
                // The getter creates an empty list on first read so bindings never receive null.
                if (sharedProjectList == null)
                {
                    sharedProjectList = new List<ProjectInfoClass>();
                }
                return sharedProjectList;
            }
            set
            {
                // Replacing the list also changes the count, so both names are announced. A null
                // value is accepted: the getter later replaces it with an empty list, and the
                // count reports 0 until then.
                log.Info("공유 폴더 과제 목록 변경");
                sharedProjectList = value;
                NotifyPropertyChanged("SharedProjectList");
                NotifyPropertyChanged("SharedProjectListCount");
            }
        }

        public int SharedProjectListCount
        {
            get
            {
                // Checks the field directly rather than calling the getter, so reading the count
                // does not create the list as a side effect.
                if(sharedProjectList == null)
                {
                    return 0;
                }
                return sharedProjectList.Count;
            }
        }

        private List<ProjectInfoClass> personalProjectList;

        public List<ProjectInfoClass> PersonalProjectList
        {
            get
            {
                if (personalProjectList == null)
                {
                    personalProjectList = new List<ProjectInfoClass>();
                }
                return personalProjectList;
            }
            set
            {
                // Same pattern as SharedProjectList: the list and its count are announced
                // together.
                log.Info("개인 폴더 과제 목록 변경");
                personalProjectList = value;
                NotifyPropertyChanged("PersonalProjectList");
                NotifyPropertyChanged("PersonalProjectListCount");
            }
        }

        public int PersonalProjectListCount
        {
            get
            {
                if (personalProjectList == null)
                {
                    return 0;
                }
                return personalProjectList.Count;
            }
        }

        public List<NoteInfo> PersonalNoteItems
        { 
            get
            {
                return personalNoteItems;
            }
            set
            {
                // Unlike the project lists, there is no lazy creation, so the value stored here is
                // exactly what bindings and the count will read.
                personalNoteItems = value;
                NotifyPropertyChanged("PersonalNoteItems");
                NotifyPropertyChanged("PersonalNoteItemsCount");
            }
        }
        public int PersonalNoteItemsCount
        {
            get
            {
                return personalNoteItems.Count;
            }
        }
        public List<NoteInfo> SharedNoteItems
        {
            get
            {
                return sharedNoteItems;
            }
            set
            {
                sharedNoteItems = value;
                NotifyPropertyChanged("SharedNoteItems");
                NotifyPropertyChanged("SharedNoteItemsCount");
            }
        }
        public int SharedNoteItemsCount
        {
            get
            {
                return sharedNoteItems.Count;
            }
        }

        /// <summary>
        /// PropertyChanged event와 PropertyChangeEventArgs 객체 생성
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 사용자가 Property 값을 변경 할 때마다 NotifyPropertyChanged 함수를 호출하자. 
        /// </summary>
        /// <param name="name"></param>
        public void NotifyPropertyChanged([CallerMemberName] string name = null)
        {
            // If no one has subscribed, no event is raised. Every call in this class passes an
            // explicit name, because setters also announce other properties; CallerMemberName only
            // fills in the name when it is omitted.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
