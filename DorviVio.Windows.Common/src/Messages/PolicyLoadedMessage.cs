using DorviVio.Windows.Common.Provision;

namespace DorviVio.Windows.Common.Messages
{
    /// <summary>
    /// Sent once a policy has been loaded.
    /// </summary>
    public class PolicyLoadedMessage
    {
        public Policy Policy { get; private set; }

        public PolicyLoadedMessage(Policy policy)
        {
            Policy = policy;
        }
    }
}
