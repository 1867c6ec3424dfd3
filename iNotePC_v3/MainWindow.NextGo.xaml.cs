/*
 * Nests in MainWindow a private three-value choice: do nothing, copy or move.
 */
namespace iNotePC_v3
{

    public partial class MainWindow
    {
        private enum NextGo
        {
            Nothing,
            Copy,
            Move
        }
    }
}
