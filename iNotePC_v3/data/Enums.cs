namespace iNotePC_v3.data
{
    // 개인 폴더(Person), 공용 폴더(Shared)
    public enum AppStatus
    {
        Person,
        Shared,
        Undefined,
        // 조각마다 달리 쓰인 개인 폴더의 이름
        Personal = Person,
        PERSONAL = Person,
        Folder = Person,
    }

    // 설치된 오피스: OLD 는 2003 이하(.doc, .xls, .ppt), NEW 는 2007 이상
    public enum OfficeVersionEnum
    {
        None,
        UNKNOWN,
        OLD,
        NEW,
    }

    public enum NoteCopyDirection
    {
        PersonalToShared,
        SharedToPersonal,
        PersonalMoveToShared,
        SharedMoveToPersonal,
        InterPersonFolder,
    }

    // 점검 요청, 점검 요청 취소
    public enum RequestMode
    {
        Request,
        Cancel,
    }

    public enum FileTypeEnum
    {
        None,
        Word,
        Excel,
        PowerPoint,
        PDF,
    }

    public enum SecurityCompareResultEnum
    {
        Initial,
        Ok,
        Expired,
        Abnormal,
        // SecurityCompareDate 는 정보 없음을 Initial 로 돌려준다
        InfoIsNone = Initial,
    }

    // ServerRequest 의 결과: 1 성공, 2 서버 오류 코드(F)
    public enum CommunicationStatus
    {
        SUCCESS = 1,
        FAIL = 2,
    }

    // SERVER_SUCCESS 는 ServerRequest 의 성공(1). ERROR_LOGIN 은 DrawPopupMsg 의 msgType 으로, 서버 오류 코드 메시지(2)를 보인다
    public enum EnumTypes
    {
        SERVER_SUCCESS = 1,
        ERROR_LOGIN = 2,
    }

    // ProjectLockWarningWindow.SetData 의 type: 1 은 과제 잠금, 그 외는 노트 잠금 문구
    public enum LockWarningType
    {
        NoteDeleteLinkLocked = 0,
    }
}
