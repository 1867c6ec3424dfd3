/*
 * Stores the signing and inspection record for one note as strings: request date, sign date,
 * signer name, inspection date and inspector name, all keyed by NoteId. Both constructors leave
 * every field empty except NoteId, which the second one takes as given. Clone copies all six
 * values into a new instance and returns it as object.
 */
namespace iNotePC_v3.data
{
    public class SignInfoClass
    {
        public SignInfoClass()
        {
            this.NoteId = string.Empty;
            this.ReqDate = string.Empty;
            this.SignDate = string.Empty;
            this.SignerName = string.Empty;
            this.InspectDate = string.Empty;
            this.InspectorName = string.Empty;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so a newly added field must be
        /// initialised in both constructors.
        /// </summary>
        public SignInfoClass(string NoteId)
        {
            this.NoteId = NoteId;
            this.ReqDate = string.Empty;
            this.SignDate = string.Empty;
            this.SignerName = string.Empty;
            this.InspectDate = string.Empty;
            this.InspectorName = string.Empty;
        }

        public object Clone()
        {
            return new SignInfoClass
            {
                NoteId = this.NoteId,
                ReqDate = this.ReqDate,
                SignDate = this.SignDate,
                SignerName = this.SignerName,
                InspectDate = this.InspectDate,
                InspectorName = this.InspectorName
            };
        }

        public string NoteId { get; set; }

        public string ReqDate { get; set; }

        public string SignDate { get; set; }

        public string SignerName { get; set; }

        public string InspectDate { get; set; }

        public string InspectorName { get; set; }
    }
}
