// Stand-in for System.Windows.Shell.TaskbarItemProgressState of WPF's PresentationFramework (test
// runs under Mono only): the progress states a view model keeps for the taskbar; nothing is shown.
namespace System.Windows.Shell
{
    public enum TaskbarItemProgressState
    {
        None,
        Indeterminate,
        Normal,
        Error
    }
}
