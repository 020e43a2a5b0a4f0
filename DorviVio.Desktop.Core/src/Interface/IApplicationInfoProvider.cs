/*
 * Read-only contract exposing the application's name, version, config, log and profile paths, plus
 * instance and startup options.
 */
namespace DorviVio.Desktop.Core.Interface
{
    public interface IApplicationInfoProvider
    {
        string AppName { get; }
        string AppVersion { get; }
        string ConfigPath { get; }
        string LogPath { get; }
        string ProfilePath { get; }
        bool IsHide { get; }
        string InstanceName { get; }
        string UrlToOpen { get; }
    }
}
