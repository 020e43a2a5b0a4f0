/*
 * Holds the bindable state of a debug settings panel: logging level, TLS mode, preview browser,
 * download and file-activity thread counts, feature flags and display strings. Many properties
 * read through getter helpers while their setters store straight into private backing fields, so
 * what a binding reads back is whatever the helper returns. Change notification is woven in by the
 * PostSharp and PropertyChanged attributes on the class, except for members that opt out. Two
 * setters act beyond this object: LogLevel passes the level to the GalsaRio logger, and
 * TlsModeConfigured saves to the shared configuration singleton and may show a restart notice
 * through the attached view.
 */
using System.Runtime.DesignerServices;
using System.Windows.Forms;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Log;
using GongSolutions.Wpf.DragDrop.Utilities;
using System.Collections.Generic;
using System;
using DorviVio.Desktop.UI.Core;
using DorviVio.Desktop.UI.Support;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.EsUpdates;
using PostSharp.Patterns.Model;
using PropertyChanged;
using DorviVio.Windows.Explorer.ViewModel.Main;
using GongSolutions.Wpf.DragDrop.Utilities;
using GalsaRio.Log;
using NLog;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public partial class DebugUCState
    {
        /// <summary>
        /// NLog logger named after this class; it shares the simple name Logger with the GalsaRio
        /// logger type.
        /// </summary>
        private static NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        #region private

        /// <summary>
        /// Last level assigned through LogLevel; LogLevelString reads this field directly rather
        /// than going through GetLogLevelValue.
        /// </summary>
        private LoggerLevel logLevel;
        private TLSProtocolForClientAppsType tlsModeBacking;
        private string defaultBrowserName;
        private TLSProtocolForClientAppsType tlsModeFallbackBacking;
        private string textSettingTwoBacking;
        private int downloadThreads;
        private int downloadMinSize;
        private int fileActivityThreadsNo;

        private DateTime lastStartedAt;
        
        private string systemNameText;
        private string homeFolderText;
        
        private bool flagSettingOneBacking;
        private bool flagSettingTwoBacking;
        private bool flagSettingThreeBacking;
        private bool flagSettingFourBacking;
        
        private bool flagSettingFiveBacking;
        private bool flagSettingSixBacking;
        private bool flagSettingSevenBacking;
        
        private bool flagSettingEightBacking;
        private bool flagSettingNineBacking;
        private string extraText;
        private bool flagSettingTenBacking;
        private bool flagSettingElevenBacking;
        private List<AppVersionChannelInfo> appVersionChannels;
        private int extraCount;
        private IView _view;
        private IFileActivityHandler _fileActivityHandler;
        private IUpdatesApi _updatesApi;
        private ICommand browseCommand;
        private ICommand openCommand;
        private ICommand browseCommand2;
        private ICommand resetCommand;

        #endregion

        #region properties

        /// <summary>
        /// Excluded from both weavers' change notification; the list starts empty.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public List<string> SupportedBrowsers { get; } = new List<string>();


        public LoggerLevel LogLevel
        {
            get { return GetLogLevelValue(); }
            // Stores the level locally and also hands it to the GalsaRio logger, so a change here
            // affects logging beyond this view model.
            set
            {
                //Update the new value to the property
                this.logLevel = value;
                // Written with its full namespace because the simple name Logger resolves to this
                // class's NLog field.
                GalsaRio.Log.Logger.SetLogDetailsLevel(value);
            }
        }

        public string LogLevelString
        {
            get { return logLevel.ToString(); }
            // Text input is parsed by SetLogLevelFromText rather than assigned to LogLevel
            // directly.
            set { SetLogLevelFromText(value); }
        }


        public TLSProtocolForClientAppsType TlsModeConfigured
        {
            get { return GetTlsModeValue(); }
            // Order matters: the old value is read through the getter before SetTlsModeValue runs,
            // then the mode is saved, then the restart check compares it with TlsModeInUse.
            // Example: if the old mode was TLS12 or Auto, no notice appears even when the new mode
            // differs from the one in use. From any other old mode, a new mode that differs from
            // TlsModeInUse brings up the notice.
            set
            {
                // Get the old value of property
                TLSProtocolForClientAppsType oldVal = this.TlsModeConfigured;
                //Update the new value to the property
                SetTlsModeValue(value);

                
                // 1) Update the configuration to use selected mode
                GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.UpdateSettings(config =>
                {
                    // The lambda reads the property getter, so it saves what GetTlsModeValue
                    // returns when the update runs, not the raw value argument.
                    config.UserSettings.TLSProtocolForClientApps = TlsModeConfigured;
                    return true;
                });
            
                // 2) Show restart app message (but still connect and communicate). Do not let it be looped for decision not applied when restart app, all the time.
                if (TlsModeConfigured != TlsModeInUse && (oldVal!=TLSProtocolForClientAppsType.TLS12
                                                          && oldVal!=TLSProtocolForClientAppsType.Auto))
                    ShowRestartMessage();
            }
        }

        public string TlsModeString
        {
            get { return TlsModeConfigured.ToString(); }
            set { SetTlsModeFromText(value); }
        }

        public string PreviewBrowserName
        {
            get { return defaultBrowserName; }
            set
            {
                //Update the new value to the property
                this.defaultBrowserName = value;
            }
        }

        /// <summary>
        /// Kept apart from the configured mode; the TlsModeConfigured setter compares the two to
        /// decide on the restart notice.
        /// </summary>
        public TLSProtocolForClientAppsType TlsModeInUse
        {
            get { return tlsModeFallbackBacking; }
            set { tlsModeFallbackBacking = value; }
        }

        /// <summary>
        /// Tells the user that the configured TLS mode is used from the next start on.
        /// </summary>
        private void ShowRestartMessage()
        {
            // With no view attached, the null-conditional call shows nothing and raises no error.
            _view?.ShowMessageBox("The selected TLS mode takes effect after the application restarts.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }

        /// <summary>
        /// The getter returns the backing field, while assignment goes through SetTextSettingTwo.
        /// </summary>
        public string TlsModeSpmString
        {
            get { return textSettingTwoBacking;}
            set { SetTextSettingTwo(value); }
        }

        /// <summary>
        /// The setter only stores into downloadThreads; the value bindings read back comes from
        /// GetNumberSettingOne.
        /// </summary>
        public int DownloadThreadsNo
        {
            get { return GetNumberSettingOne(); }
            set { downloadThreads = value;}
        }

        /// <summary>
        /// Same split: the setter writes downloadMinSize, and reads go through GetNumberSettingTwo.
        /// </summary>
        public int DownloadMinSize
        {
            get { return GetNumberSettingTwo(); }
            set { downloadMinSize = value;}
        }

        /// <summary>
        /// Same split: the setter writes fileActivityThreadsNo, and reads go through
        /// GetNumberSettingThree.
        /// </summary>
        public int FileActivityThreadsNo
        {
            get { return GetNumberSettingThree();}
            set { fileActivityThreadsNo = value;}
        }

        /// <summary>
        /// Private accessor over the start time that StartedAtString formats.
        /// </summary>
        private DateTime _StartedAt
        {
            get { return lastStartedAt;}
            set { lastStartedAt = value;}
        }
        
        /// <summary>
        /// Opted out of notification, so a binding keeps the text it first read even if the start
        /// time changes; the format is DateTime.ToString under the current culture.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public string StartedAtString
        {
            get { return _StartedAt.ToString(); }
        }

        /// <summary>
        /// The getter returns homeFolderText, while assignment goes through SetTextSettingThree.
        /// </summary>
        public string HomeFolderPath
        {
            get { return homeFolderText; }
            set { SetTextSettingThree(value); }
        }

        /// <summary>
        /// My Documents path, resolved once when the type is initialized.
        /// </summary>
        private static string sStringNoHomeFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        
        public string SystemNameString
        {
            get { return systemNameText; }
            set
            {
            }
        }

        /// <summary>
        /// Each flag property below follows one pattern: the getter calls its numbered
        /// GetFlagSetting helper, and the setter writes the matching backing field without calling
        /// that helper.
        /// </summary>
        public bool IsShowCopyPath
        {
            get { return GetFlagSettingOne(); }
            set
            {
                flagSettingOneBacking = value;
            }
        }

        public bool IsShowShareFiles
        {
            get { return GetFlagSettingTwo(); }
            set
            {
                flagSettingTwoBacking = value;
            }
        }

        public bool IsUseFilesCache
        {
            get { return GetFlagSettingThree(); }
            set
            {
                flagSettingThreeBacking = value;
            }
        }

        public bool IsLogingAllFSW
        {
            get { return GetFlagSettingFour(); }
            set { flagSettingFourBacking = value;}
        }

        public bool IsShowErrorsInFA
        {
            get { return GetFlagSettingFive(); }
            set { flagSettingFiveBacking = value;}
        }

        public bool IsPreviewEnableThumbnail 
        {
            get { return GetFlagSettingSix(); }
            set { flagSettingSixBacking = value;}
        }
        
        public bool IsPreviewStopBeforeLoad 
        {
            get { return GetFlagSettingSeven(); }
            set { flagSettingSevenBacking = value;}
        }
        #endregion

    }
}
