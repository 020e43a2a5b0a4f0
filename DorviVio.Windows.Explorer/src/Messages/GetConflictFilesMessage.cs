/*
 * Message with a settable count of conflict files.
 */
namespace DorviVio.Windows.Explorer.Messages
{
    public class GetConflictFilesMessage
    {
        public int Count { get; set; }
    }
}
