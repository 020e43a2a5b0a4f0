namespace DorviVio.Windows.Common.Interfaces
{
    /// <summary>
    /// Defines the <see cref="IApplicationSettings"/>: values the running application provides.
    /// </summary>
    public interface IApplicationSettings
    {
        int FilesCountLimit { get; }

        ulong MinFreeSpace { get; }

        int LastXSecondsDeviation { get; }

        string ExecutableFullPath { get; }

        string InstanceName { get; }

        string InstanceTitle { get; }
    }
}
