namespace iNotePC_v3.data
{
    /// <summary>
    /// There is no constructor, so every string starts null. Until values are set, locked is false
    /// and all three type checks below are false.
    /// </summary>
    public class NoteInfo
    {
        public string Uid { get; set; }
        public string ImageSrc { get; set; }

        public string NoteTitle { get; set; }
        public string NoteCreator { get; set; }
        public string NoteDate { get; set; }
        public string NoteStatus { get; set; }
        public string NoteStatusCode { get; set; }
        public string NoteStatus2 { get; set; }
        public string NoteFile { get; set; }
        public string color { get; set; }

        public string NoteType { get; set; }

        public NoteInfoClass NoteData
        {
            get; set;
        }

        // 잠금(L) 또는 연결 잠금(Y) 상태의 노트
        public bool locked { get { return NoteStatus2 == "L" || NoteStatus2 == "Y"; } }

        /// <summary>
        /// These are the same NoteType codes as in NoteInfoClass: "w" Word, "e" Excel, "f" PDF.
        /// They are compared case-sensitively.
        /// </summary>
        public bool IsWordFile() { return NoteType == "w"; }
        public bool IsExcelFile() { return NoteType == "e"; }
        public bool IsPDF() { return NoteType == "f"; }
    }
}
