namespace DorviVio.Windows.Common.Interfaces
{
    /// <summary>
    /// Defines the <see cref="ITimerTask"/>: work a timer runs on each tick.
    /// </summary>
    public interface ITimerTask
    {
        void Process(object parameter);
    }
}
