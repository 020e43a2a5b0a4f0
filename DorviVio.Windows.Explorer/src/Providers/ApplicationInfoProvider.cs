/*
 * Supplies the desktop core with the application's name, four-part version and fixed config and
 * profile paths. The log path, hide flag, instance name and URL to open are read from the
 * command-line parameters handler each time they are accessed.
 */
using Autofac;
using GalaSoft.MvvmLight.Messaging;
using DorviVio.Windows.Explorer.Handlers;
using System.Windows;
using Constants = DorviVio.Windows.Common.Constants;


namespace DorviVio.Windows.Explorer.Providers
{
    public class ApplicationInfoProvider : DorviVio.Desktop.Core.Interface.IApplicationInfoProvider
    {
        CommandLineParametersHandler _parametersHelper;
        public string AppName => "MELNOLIX Share";

        /// <summary>
        /// ToString(4) renders all four version components, so a revision of 0 still appears as a
        /// trailing ".0".
        /// </summary>
        public string AppVersion => DorviVio.Windows.Common.Constants.APP_VERSION.ToString(4);

        public string ConfigPath => GalsaRio.Common.Constants.ConfigPath;

        public string ProfilePath => GalsaRio.Common.Constants.ProfilePath;

        public string LogPath => _parametersHelper.LogPath;

        public bool IsHide => _parametersHelper.IsHide;

        public string InstanceName => _parametersHelper.InstanceName;

        public string UrlToOpen => _parametersHelper.UrlToOpen;

        public ApplicationInfoProvider(CommandLineParametersHandler commandLineParametersHelper)
        {
            _parametersHelper = commandLineParametersHelper;
        }
    }
}
