/*
 * Power and session states, from normal operation through session end, suspend and resume.
 */
namespace DorviVio.Desktop.Core.Model
{
    public enum DevicePowerStatus
    {
        Operating,
        SessionEnding,
        SessionEnded,
        Suspending,
        Resuming
    }
}
