using System.Security.Cryptography;
using System.Security.Policy;
using System.Web.UI.WebControls;

using iNotePC_v3.ctl;

using log4net;

using Microsoft.Office.Core;
using Microsoft.Win32;
using System.ComponentModel;

namespace iNotePC_v3.data
{
    public class TabItemData: INotifyPropertyChanged
    {
        private string _FileFullPath;
        public string FileFullPath { get { return _FileFullPath; } }
        /// <summary>
        /// The path is fixed here and has no setter, so a tab never changes which file it stands
        /// for.
        /// </summary>
        public TabItemData(string fileFullPath) 
        { 
            _FileFullPath = fileFullPath; 
        }
        public AppStatus appStatus { get; set; }
        private NoteInfoClass _CurrentNoteInfo;

        /// <summary>
        /// 현재 노트의 제목을 Tab에서 header에 표시하기 위함
        /// </summary>
        public string HeaderTitle
        {
            get
            {
                // Shows "-" until a note is assigned, so the header is never null.
                if (CurrentNoteInfo == null)
                {
                    return "-";
                } else
                {
                    return CurrentNoteInfo.NoteTitle;
                }
            }
        }

        public ProjectInfoClass CurrentProjectInfo { get; set; }

        /// <summary>
        /// 현재 보고서 정보를 취득/설정하는 get/set
        /// DB에 데이터를 담고 CurrentNoteInfo 할당 전에 NotifyPropertyChanged("Header")를 미리 호출하여 Header title 갱신하는 것이 실패함.
        /// 따라서 데이터 갱신 후 명시적으로 UI 갱신을 위하여 하위 필드(_CurrentNoteInfo)가 아닌 CurrentNoteInfo를 통하여 설정 및 취득할 수 있도록 하고
        /// CurrentNoteInfo를 설정 한 경우에만 NotifyPropertyChanged("Header")가 자동으로 호출 되어 이벤트 콜백(TabControl_PropertyChanged)에서 Header를 갱신함
        /// </summary>
        public NoteInfoClass CurrentNoteInfo
        {
            get { return _CurrentNoteInfo; }
            set
            {
                _CurrentNoteInfo = value;
                // Listeners must match the name "Header", not "HeaderTitle". Only this setter
                // raises the event; the other Current properties notify nothing.
                OnPropertyChanged("Header");
            }
        }
        public FileInfoClass CurrentFileInfo { get; set; }
        public UserInfoClass CurrentUserInfo { get; set; }
        public SignInfoClass CurrentSignInfo { get; set; }
        public InspectorInfoClass CurrentInspectorInfo { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Without an argument, the caller's member name is used as the property name.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
