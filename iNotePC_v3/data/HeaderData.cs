namespace iNotePC_v3.data
{
    // 노트 탭의 헤더 (제목, 탭 번호, 문서 종류 아이콘)
    public class HeaderData
    {
        public string HeaderTitle { get; set; }
        public string TabIndex { get; set; }
        public string icon { get; set; }
    }

    // 서명 프로세스가 끝날 때 처리할 노트
    public class CurrentJobEntry
    {
        public FileInfoClass fileInfo;
        public NoteInfoClass noteInfo;
        public ProjectInfoClass projectInfo;
    }
}
