namespace iNotePC_v3.data
{
    /// <summary>
    /// 점검자 정보 (StructInspectorInfo 의 필드).
    /// </summary>
    public class InspectorInfoClass
    {
        public string Id { get; set; } // UserID
        public string Name { get; set; } // UserName
        public string Password { get; set; }
        public string FileId { get; set; }

        public InspectorInfoClass() : this(string.Empty)
        {
        }

        public InspectorInfoClass(string Id)
        {
            this.Id = Id;
            // Only Id can be null after construction; Name, Password and FileId always start
            // empty.
            Name = Password = FileId = string.Empty;
        }
    }
}
