using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace iNotePC_v3.data
{
    /// <summary>
    /// 노트 정보 (StructNoteInfo 의 필드). 서버 JSON 의 노트 목록도 JsonProperty 이름으로 채운다.
    /// </summary>
    public class NoteInfoClass
    {
        [JsonProperty("id")]
        public string NoteId { get; set; }
        public string NoteContent { get; set; }
        [JsonProperty("orgFileId")]
        public string NoteFile { get; set; }
        public string NoteType { get; set; }
        public int Version { get; set; }
        [JsonProperty("name")]
        public string NoteTitle { get; set; }
        public string Description { get; set; }
        public string PrjId { get; set; }
        [JsonProperty("creator")]
        public string UserName { get; set; }
        [JsonProperty("modifierName")]
        public string ModyName { get; set; }
        [JsonProperty("creDate")]
        public string NoteCretDate { get; set; }
        [JsonProperty("modDate")]
        public string NoteModyDate { get; set; }
        public string Status { get; set; }
        // 공유 노트의 잠금 상태 (서버의 lockFlag Y 는 과제처럼 "L", N 은 "")
        [JsonProperty("lockFlag")]
        public string Status2 { get; set; }

        [JsonProperty("pdfFileId")]
        public string PreserveFile { get; set; }
        public string OrgFileName { get; set; }
        public string PdfFileName { get; set; }

        // 결재자, 검수자, Locker
        public string ModifierId { get; set; }
        public string Inspector { get; set; }
        public string LockerId { get; set; }
        public string LockerName { get; set; }

        public string RegDate { get; set; }

        // 공유 노트의 작성자, 과제 책임자 (서버 사용자 id)
        public string registrantId { get; set; }
        public string managerId { get; set; }

        public string StatusDesc
        {
            get
            {
                // 작성중(R), 서명완료(S), 점검완료(I), 인증완료(T), 점검요청(A), 점검요청취소(C)
                return (Status == "R") ? "작성중" :
                       (Status == "S") ? "서명완료" :
                       (Status == "I") ? "점검완료" :
                       (Status == "T") ? "인증완료" :
                       (Status == "A") ? "점검요청" :
                       (Status == "C") ? "점검요청취소" : "-";
            }
        }

        /* 잠긴 노트 여부 */
        public bool isLockedDocument
        {
            get { return Status2 == "L" || Status2 == "Y"; }
        }

        public NoteInfoClass()
        {
            InitInfo();
        }

        /// <summary>
        /// A new note starts in status "R" at Version 0, as StructNoteInfo does.
        /// </summary>
        public NoteInfoClass(string NoteId, string PrjId, string UserName) : this()
        {
            this.NoteId = NoteId;
            this.PrjId = PrjId;
            this.UserName = UserName;
            this.Status = "R";
        }

        /// <summary>
        /// Every field empty, Status included.
        /// </summary>
        public void InitInfo()
        {
            NoteId = NoteContent = NoteFile = NoteType = NoteTitle = Description = PrjId = UserName = string.Empty;
            ModyName = NoteCretDate = NoteModyDate = Status = Status2 = PreserveFile = OrgFileName = PdfFileName = string.Empty;
            ModifierId = Inspector = LockerId = LockerName = RegDate = registrantId = managerId = string.Empty;
            Version = 0;
        }

        // 서버 노트: lockFlag 를 Status2 로 바꾸고, PDF 가 없으면 PreserveFile 은 null
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Status2 = Status2 == "Y" ? "L" : "";
            if (string.IsNullOrEmpty(PreserveFile)) PreserveFile = null;
        }

        public static void InitNoteInfo(ref NoteInfoClass noteinfo)
        {
            noteinfo = new NoteInfoClass();
        }

        public NoteInfoClass Clone()
        {
            return (NoteInfoClass)MemberwiseClone();
        }

        public bool IsWordFile() { return NoteType == "w"; }
        public bool IsExcelFile() { return NoteType == "e"; }
        public bool IsPdfFile() { return NoteType == "f"; }
    }
}
