namespace iNotePC_v3.data
{
    /// <summary>
    /// 서버 응답 공통 (result "S" 성공, "F" 실패와 errorCode). Property names stay lower-case to match the JSON keys.
    /// </summary>
    public class ServerResponseBase
    {
        public string result { get; set; }
        public string errorCode { get; set; }
    }

    // 라이선스 인증 (verify.do) 응답 모델
    public class CertificateLicenseResponse : ServerResponseBase
    {
        public string startDate { get; set; }
        public string endDate { get; set; }
        public string licenseType { get; set; }
        public string licensePeriod { get; set; }
    }

    /// <summary>
    /// 라이선스 갱신 결과. Dates are yyyy-MM-dd.
    /// </summary>
    public class LicenseKeyInfo
    {
        public string result;
        public string strErrorCode;
        public string strStatusCode;
        public string appStartDate;
        public string appEndDate;
        public string appType;
        public string appYear;
    }
}
