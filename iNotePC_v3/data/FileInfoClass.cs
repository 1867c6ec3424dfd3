namespace iNotePC_v3.data
{
    /// <summary>
    /// 첨부 파일 정보 (StructFileInfo 의 필드). FileSize is a long, so sizes above int.MaxValue fit.
    /// </summary>
    public class FileInfoClass
    {
        public string FileId { get; set; }
        public string PrjId { get; set; }
        public string FileRepositoryCode { get; set; }
        public string ContentType { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public long FileSize { get; set; }
        public string Path { get; set; }
        public string RegDate { get; set; }
        public string Md5 { get; set; }

        public FileInfoClass() : this(string.Empty, string.Empty)
        {
        }

        public FileInfoClass(string FileId, string PrjId)
        {
            this.FileId = FileId;
            this.PrjId = PrjId;
            FileRepositoryCode = ContentType = Name = Alias = Path = RegDate = Md5 = string.Empty;
            FileSize = 0;
        }

        public static void InitFileInfo(ref FileInfoClass fileinfo)
        {
            fileinfo = new FileInfoClass();
        }

        /// <summary>
        /// Returns object, so callers must cast.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
