/*
 * Message carrying a file-activity task change; Change can only be set from inside the class.
 */
namespace DorviVio.Windows.Explorer.Messages
{
    public class FileActivityTaskMessage
    {
        public FileActivityTaskChange Change { get; private set; }
    }
}
