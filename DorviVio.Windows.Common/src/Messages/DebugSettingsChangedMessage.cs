/*
 * Message holding a DebugSettings reference that is assigned once in the constructor, not a copy
 * of it.
 */
namespace DorviVio.Windows.Common.Messages
{
    public class DebugSettingsChangedMessage
    {
        public DebugSettingsChangedMessage(Config.DebugSettings debug)
        {
            Debug = debug;
        }

        public Config.DebugSettings Debug { get; private set; }
    }
}
