/*
 * Holds the fields of an application update response in public fields: status and error codes,
 * next and final version details, and a remaining count kept both as the string appRestCount and
 * the int restCount.
 */
namespace iNotePC_v3.data
{
    public class UpdateApplicationResponse
    {
        public string strStatusCode;
        public string strErrorCode;
        public string appNextVersion;
        public string appNextId;
        public string appRestCount;
        public string appNextDate;
        public int restCount;
        public string appNextDescription;
        public string appFinalVersion;
        public string appFinalRegDate;

        public UpdateApplicationResponse() { }
    }
}
