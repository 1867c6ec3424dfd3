using System;

namespace iNotePC_v3
{
    /// <summary>
    /// A value type: assigning or passing it copies all four fields, so changing a copy leaves the
    /// caller's instance unchanged.
    /// </summary>
    public struct StructUserInfo
    {
        public string UserId;
        public string UserName;
        public string SignPassword;
        public string SignFid;

        /// <summary>
        /// Only the id and name come from the caller. SignPassword and SignFid start as
        /// string.Empty, not null, but default(StructUserInfo) or a parameterless new still leaves
        /// all four fields null.
        /// </summary>
        public StructUserInfo(string UserId, string UserName)
        {
            this.UserId = UserId;
            this.UserName = UserName;
            this.SignPassword = string.Empty;
            this.SignFid = string.Empty;
        }
    }

    /// <summary>
    /// Project fields are held as strings plus two ints, and the two dates are also plain strings.
    /// Because this is a struct, changing an element read out of a collection changes only the
    /// local copy.
    /// </summary>
    public struct StructProjectInfo
    {
        public string PrjId;
        public string PrjCode;
        public string Description;
        public string MajorDept;
        public string ManageDept;
        public string OrderDept;
        public string Partner1;
        public string Partner2;
        public string prjEndDate;
        public string prjStrtDate;
        public string Security;
        public int Share;
        public int Sibling;
        public string Status;
        public string Status2;
        public string Title;
        public string TransferDate;
        public string AutoPolicy;
        public string BusinessName;
        public string ManagerName;
        public string StorageId;
        public string LockerId;
        public string LockerName;

        /// <summary>
        /// Every field is assigned here, because a struct constructor must set every field on older
        /// C# versions. Strings start as "", so code can test a fresh record for "" instead of
        /// null. Status starts as "R", unlike default(StructProjectInfo), which gives null.
        /// </summary>
        public StructProjectInfo(string PrjId)
        {
            this.PrjId = PrjId;
            this.PrjCode = "";
            this.Description = "";
            this.MajorDept = "";
            this.ManageDept = "";
            this.OrderDept = "";
            this.Partner1 = "";
            this.Partner2 = "";
            this.prjEndDate = "";
            this.prjStrtDate = "";
            this.Security = "";
            // Share and Sibling start at 0, the same value as the int default.
            this.Share = 0;
            this.Sibling = 0;
            this.Status = "R";
            this.Status2 = "";
            this.Title = "";
            this.TransferDate = "";
            this.AutoPolicy = "";
            this.BusinessName = "";
            this.ManagerName = "";
            this.StorageId = "";
            this.LockerId = "";
            this.LockerName = "";
        }
    }

    /// <summary>
    /// The note's content, file names, people and dates are all kept as strings. Only Version is
    /// numeric.
    /// </summary>
    public struct StructNoteInfo
    {
        public string NoteId;
        public string NoteContent;
        public string NoteFile;
        public string NoteType;
        public int Version;
        public string NoteTitle;
        public string Description;
        public string PrjId;
        public string UserName;
        public string ModyName;
        public string NoteCretDate;
        public string NoteModyDate;
        public string Status;
        public string Status2;

        public string PreserveFile;
        public string OrgFileName;
        public string PdfFileName;

        // 결재자, 검수자, Locker
        public string ModifierId;
        public string Inspector;
        public string LockerId;
        public string LockerName;

        public string RegDate;

        /// <summary>
        /// NoteId, PrjId and UserName come from the caller and the rest start empty. As in
        /// StructProjectInfo, Status starts as "R".
        /// </summary>
        public StructNoteInfo(string NoteId, string PrjId, string UserName)
        {
            this.NoteId = NoteId;
            this.NoteContent = "";
            this.NoteFile = "";
            this.NoteType = "";
            // A new note starts at version 0.
            this.Version = 0;
            this.NoteTitle = "";
            this.Description = "";
            this.PrjId = PrjId;
            this.UserName = UserName;
            this.ModyName = "";
            this.NoteCretDate = "";
            this.NoteModyDate = "";
            this.Status = "R";
            this.Status2 = "";
            this.PreserveFile = "";
            this.OrgFileName = "";
            this.PdfFileName = "";
            this.ModifierId = "";
            this.Inspector = "";
            this.LockerId = "";
            this.LockerName = "";
            this.RegDate = "";
        }
    }

    public struct StructFileInfo
    {
        public string FileId;
        public string PrjId;
        public string FileRepositoryCode;
        public string ContentType;
        public string Name;
        public string Alias;
        /// <summary>
        /// FileSize is a long, so sizes above int.MaxValue (2,147,483,647 bytes) still fit.
        /// </summary>
        public long FileSize;
        public string Path;
        public string RegDate;
        public string Md5;

        /// <summary>
        /// Only the two ids are set from arguments. FileSize is 0 and every other string is "".
        /// </summary>
        public StructFileInfo(string FileId, string PrjId)
        {
            this.FileId = FileId;
            this.PrjId = PrjId;
            this.FileRepositoryCode = "";
            this.ContentType = "";
            this.Name = "";
            this.Alias = "";
            this.FileSize = 0;
            this.Path = "";
            this.RegDate = "";
            this.Md5 = "";
        }
    }

    /// <summary>
    /// The request, sign and inspect dates stay as unparsed strings, and "" marks a step with no
    /// value yet.
    /// </summary>
    public struct StructSignInfo
    {
        public string NoteId;
        public string ReqDate;
        public string SignDate;
        public string SignerName;
        public string InspectDate;
        public string InspectorName;

        /// <summary>
        /// Only NoteId comes in. The dates and names start as "", so a caller can check for "" to
        /// see which steps are still empty.
        /// </summary>
        public StructSignInfo(string NoteId)
        {
            this.NoteId = NoteId;
            this.ReqDate = "";
            this.SignDate = "";
            this.SignerName = "";
            this.InspectDate = "";
            this.InspectorName = "";
        }
    }

    public struct StructInspectorInfo
    {
        public string Id; // UserID
        public string Name; // UserName
        public string Password;
        public string FileId;

        /// <summary>
        /// Name, Password and FileId start as "". Id is taken exactly as passed in, so it may be
        /// null.
        /// </summary>
        public StructInspectorInfo(string Id)
        {
            this.Id = Id;
            this.Name = "";
            this.Password = "";
            this.FileId = "";
        }

    }
}
