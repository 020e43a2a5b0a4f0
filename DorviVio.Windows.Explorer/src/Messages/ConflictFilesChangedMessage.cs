/*
 * Message with the new conflict file count and whether new conflicts were added; the constructor
 * fixes both.
 */
namespace DorviVio.Windows.Explorer.Messages
{
    public class ConflictFilesChangedMessage
    {
        public int NewCount { get; private set; }
        public bool IsNewAdded { get; private set; }
        public ConflictFilesChangedMessage(int newCount, bool isNewAdded)
        {
            NewCount = newCount;
            IsNewAdded = isNewAdded;
        }
    }
}
