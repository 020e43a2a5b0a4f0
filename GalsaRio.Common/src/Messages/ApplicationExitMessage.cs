/*
 * Empty message whose type alone identifies an application exit notification.
 */
namespace GalsaRio.Common.Messages
{
    public class ApplicationExitMessage
    {
    }
}
