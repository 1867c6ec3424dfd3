/*
 * Holds one project record read from JSON with Newtonsoft.Json, and derives readable status and
 * lock state from raw flag strings. JsonProperty attributes rename keys such as id, code, name and
 * title, while unattributed properties bind by their own names. The parameterless constructor sets
 * most strings to empty and Status to R, but leaves lockFlag and ManagerId null. Clone builds a
 * field-by-field copy. ProjectData returns the instance itself, so a list entry can be used
 * wherever a ProjectData member is read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace iNotePC_v3.data
{
    public class ProjectInfoClass
    {
        [JsonProperty("id")]
        public string PrjId { get; set; }

        [JsonProperty("code")]
        public string PrjCode { get; set; }

        public string Description { get; set; }

        public string MajorDept { get; set; }

        public string ManageDept { get; set; }

        public string OrderDept { get; set; }

        [JsonProperty("partnerDept")]
        public string Partner1 { get; set; }

        public string Partner2 { get; set; }

        [JsonProperty("endDate")]
        public string prjEndDate { get; set; }

        [JsonProperty("startDate")]
        public string prjStrtDate { get; set; }

        public string Security { get; set; }

        /// <summary>
        /// Share and Sibling bind as integers, and a missing JSON key leaves the constructor's 0.
        /// </summary>
        public int Share { get; set; }

        public int Sibling { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Any Status other than R, C, P or S falls through to 종료, including null or empty; for
        /// example Status "X" yields 종료.
        /// </summary>
        public string StatusDesc
        {
            get
            {
                // 준비(R), 진행(C), 보류(P), 중지(S), 종료(E) 처리 변경
                return (Status == "R") ? "준비" :
                       (Status == "C") ? "진행" :
                       (Status == "P") ? "보류" :
                       (Status == "S") ? "중지" : "종료";
            }
        }

        public string Status2 { get; set; }

        /// <summary>
        /// The JSON key name fills Title while the key title fills BusinessName, so the two are
        /// easy to swap by mistake.
        /// </summary>
        [JsonProperty("name")]
        public string Title { get; set; }

        // 이관 프로젝트 구분 날짜 필드
        public string TransferDate { get; set; }

        // 자동 보안 관련 필드
        public string AutoPolicy { get; set; }

        [JsonProperty("title")]
        public string BusinessName { get; set; }

        [JsonProperty("manager")]
        public string ManagerName { get; set; }

        [JsonProperty("managerId")]
        public string ManagerId { get; set; }

        // Storage_id, Locker_name 필드 (프로젝트 보관함 관련)
        public string StorageId { get; set; }
        public string LockerId { get; set; }
        public string LockerName { get; set; }

        /// <summary>
        /// Only the exact strings Y and N are recognised, and this stays null after construction
        /// until it is set.
        /// </summary>
        public string lockFlag { get; set; }

        /* 잠긴 프로젝트 여부 */
        public bool isLockedProject
        {
            get
            {
                // A null, empty or unrecognised lockFlag makes this false, so isLockedProject and
                // isUnlockedProject can both be false at once; they are not complements.
                if (!string.IsNullOrEmpty(lockFlag))
                {
                    if (lockFlag == "Y")
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /* 잠기지 않은 프로젝트 여부 */
        public bool isUnlockedProject
        {
            get
            {
                // The comparison is case-sensitive, so a lowercase n returns false here.
                if (!string.IsNullOrEmpty(lockFlag))
                {
                    if (lockFlag == "N")
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Status starts as R, so a fresh instance reports 준비 through StatusDesc.
        /// </summary>
        public ProjectInfoClass()
        {
            PrjId = string.Empty;
            PrjCode = string.Empty;
            Description = string.Empty;
            MajorDept = string.Empty;
            ManageDept = string.Empty;
            OrderDept = string.Empty;
            Partner1 = string.Empty;
            Partner2 = string.Empty;
            prjEndDate = string.Empty;
            prjStrtDate = string.Empty;
            Security = string.Empty;
            Share = 0;
            Sibling = 0;
            Status = "R";
            Status2 = string.Empty;
            Title = string.Empty;
            TransferDate = string.Empty;
            AutoPolicy = string.Empty;
            BusinessName = string.Empty;
            ManagerName = string.Empty;
            StorageId = string.Empty;
            LockerId = string.Empty;
            LockerName = string.Empty;
        }

        /// <summary>
        /// this() runs first, so every default is set before PrjId is replaced with the argument,
        /// which may itself be null.
        /// </summary>
        public ProjectInfoClass(string PrjId) : this()
        {
            this.PrjId = PrjId;
        }

        /// <summary>
        /// Copies every field, including lockFlag and ManagerId. Returns object, so callers must
        /// cast.
        /// </summary>
        public object Clone()
        {
            // Strings are immutable, so reassigning a property on the copy leaves the original
            // unchanged.
            return new ProjectInfoClass
            {
                PrjId = this.PrjId,
                PrjCode = this.PrjCode,
                Description = this.Description,
                MajorDept = this.MajorDept,
                ManageDept = this.ManageDept,
                OrderDept = this.OrderDept,
                Partner1 = this.Partner1,
                Partner2 = this.Partner2,
                prjEndDate = this.prjEndDate,
                prjStrtDate = this.prjStrtDate,
                Security = this.Security,
                Share = this.Share,
                Sibling = this.Sibling,
                Status = this.Status,
                Status2 = this.Status2,
                Title = this.Title,
                TransferDate = this.TransferDate,
                AutoPolicy = this.AutoPolicy,
                BusinessName = this.BusinessName,
                ManagerName = this.ManagerName,
                ManagerId = this.ManagerId,
                lockFlag = this.lockFlag,
                StorageId = this.StorageId,
                LockerId = this.LockerId,
                LockerName = this.LockerName,
            };
        }

        /* 과제 목록에서 이 과제의 정보 (ContentInfo.ProjectData 와 같은 모양으로 쓰인다) */
        [JsonIgnore]
        public ProjectInfoClass ProjectData
        {
            // Returns this rather than a copy; JsonIgnore keeps the self-reference out of
            // serialization, where Newtonsoft would otherwise report a self-referencing loop.
            get { return this; }
        }

        /* 보관함 프로젝트 이미지 src */
        public string GetImageSrc(bool hasExpiredDate)
        {
            // The open icon is used when hasExpiredDate is true and the closed icon otherwise.
            if (hasExpiredDate)
                return "/Image/icon_project_open.png";

            // The result depends only on the argument, and no field of the instance is read.
            return "/Image/icon_project_close.png";
        }
    }
}
