// Stand-in for Microsoft.Office.Core (office.dll, the Office shared types): only MsoTriState.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }
}
