namespace iNotePC_v3.Properties
{
    /// <summary>
    /// 프로그램 문자열
    /// </summary>
    internal static class Resources
    {
        internal const string ApplicationDisplayName = "i-Note PC v3.1";

        // 노트 열기 (OpenFileDialog.Filter): Office 2007 이상은 새 형식도 연다
        internal const string NewOfficeFileFilter = "노트 파일 (*.docx;*.xlsx;*.pptx;*.doc;*.xls;*.ppt;*.pdf)|*.docx;*.xlsx;*.pptx;*.doc;*.xls;*.ppt;*.pdf";
        internal const string OldOfficeFileFilter = "노트 파일 (*.doc;*.xls;*.ppt;*.pdf)|*.doc;*.xls;*.ppt;*.pdf";
    }
}
