/*
 * Message pairing a Version with a backend-changed flag; both are fixed at construction because
 * their setters are private.
 */
using System;

namespace DorviVio.Windows.Common.Messages
{
    public class ApiVersionChangedMessage
    {
        public bool IsBackendChanged { get; private set; }
        public Version Version { get; private set; }

        public ApiVersionChangedMessage(Version version, bool isBackendChanged)
        {
            Version = version;
            IsBackendChanged = isBackendChanged;
        }
    }
}
