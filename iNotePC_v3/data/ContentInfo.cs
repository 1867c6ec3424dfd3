namespace iNotePC_v3.data
{
    /// <summary>
    /// ProjectData and all string properties start null.
    /// </summary>
    public class ContentInfo
    {
        public string Uid { get; set; }
        public string ImageSrc { get; set; }

        public string PrjCode { get; set; }
        public string PrjTitle { get; set; }
        public string PrjStatus { get; set; }
        public string PrjStatus2 { get; set; }
        public string color { get; set; }

        public ProjectInfoClass ProjectData { get; set; }
    }
}
