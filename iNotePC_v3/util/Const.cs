namespace iNotePC_v3.util
{
    public static class Const
    {
        // 노트 작성일시, 수정일시
        public const string FULL_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
    }

    public static class NoteTypeHelper
    {
        /// <summary>
        /// "e" spreadsheet, "w" document, "f" PDF, anything else "p" (PowerPoint). The comparison
        /// is case-sensitive, as in the rest of the code.
        /// </summary>
        public static string GetNoteTypeFromExtension(string extension)
        {
            if (extension == ".xlsx" || extension == ".xls")
            {
                return "e";
            }
            else if (extension == ".docx" || extension == ".doc")
            {
                return "w";
            }
            else if (extension == ".pdf")
            {
                return "f";
            }
            return "p";
        }
    }
}
