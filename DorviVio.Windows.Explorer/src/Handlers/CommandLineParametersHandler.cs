/*
 * Parses the app's start switches into properties and process-wide paths. The constructor
 * registers one descriptor per switch, each bound to an On handler that the base parser calls.
 * Those handlers write the Profile, Config and LogPath folders into Constants and the logger, and
 * set InstanceName, IsHide and UrlToOpen for the rest of the app to read. The properties hold
 * nothing until Parse has run. After the base parse, Parse looks only for a failed Url check and,
 * if it finds one, closes the app.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Resources;
using GalsaRio.Common;
using GalsaRio.Common.Helpers;
using GalsaRio.Log;
using GalsaRio.PostSharp.Aspects;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.Handlers
{
    using Constants = GalsaRio.Common.Constants;

    /// <summary>
    /// Class to handle custom command prompt parameters.
    /// </summary>
    public class CommandLineParametersHandler : CommandLineParametersHelper
    {
        /// <summary>
        /// Kept only so Parse can shut the app down when the Url switch fails its check.
        /// </summary>
        private Application _application;

        public bool IsHide { get; private set; }

        public string InstanceName { get; private set; }

        /// <summary>
        /// True for any non-empty UrlToOpen, which only the Url switch handler sets.
        /// </summary>
        public bool HasUrlToOpen
        {
            get
            {
                return !string.IsNullOrEmpty(UrlToOpen);
            }
        }

        public string UrlToOpen { get; private set; }

        public bool UpdateSerial { get; private set; }

        /// <summary>The log folder a Profile or LogPath switch set; null when none did.</summary>
        public string LogPath { get; private set; }

        [LazyLoad]
        public string InstanceTitle => GetInstanceTitle();

        /// <summary>
        /// The switches the app reads (each with the prefix "-"): Profile, Config and LogPath
        /// (folders, created when missing), Instance, Hide and Url (an app or web link). No switch
        /// re-saves the device serial that the start checks.
        /// </summary>
        public CommandLineParametersHandler(Application application) : base(new List<CommandLineParameterDescriptor>())
        {
            _application = application;

            // The base starts with an empty list and these descriptors are added through
            // ApplyDescriptors. Hide is the only one without HasValue, so it is a bare flag that
            // takes no value after it.
            CommandLineParameterDescriptor[] descriptors =
            {
                new DirectoryCommandLineParameterDescriptor { Name = "Profile", HasValue = true, IsCreateWhenNotExist = true, ProcessCommandLineParameter = OnProfile },
                new DirectoryCommandLineParameterDescriptor { Name = "Config", HasValue = true, IsCreateWhenNotExist = true, ProcessCommandLineParameter = OnConfig },
                new DirectoryCommandLineParameterDescriptor { Name = GalsaRio.Log.Constants.CMD_LINE_LOG_PATH, HasValue = true, IsCreateWhenNotExist = true, ProcessCommandLineParameter = OnLog },
                new CommandLineParameterDescriptor { Name = "Instance", HasValue = true, ProcessCommandLineParameter = OnInstance },
                new CommandLineParameterDescriptor { Name = "Hide", ProcessCommandLineParameter = OnHide },
                new UrlCommandLineParameterDescriptor { Name = "Url", HasValue = true, ProcessCommandLineParameter = OnUrl },
            };

            ApplyDescriptors(descriptors);
        }

        /// <summary>
        /// Lays out a profile folder: its Config and Logs subfolders become the config and log
        /// paths, and its last folder name, with spaces made underscores, becomes InstanceName.
        /// Example: C:\Profiles\Work Team gives C:\Profiles\Work Team\Config\, C:\Profiles\Work
        /// Team\Logs and Work_Team. A path with a trailing backslash has an empty file name, so
        /// InstanceName becomes empty.
        /// </summary>
        private void ApplyProfilePath(string profilePath)
        {
            string configPath = System.IO.Path.Combine(profilePath, "Config");
            // ConfigPath always ends with a backslash, here and in ApplyConfigPath.
            if (!configPath.EndsWith("\\"))
            {
                configPath += "\\";
            }
            Constants.ConfigPath = configPath;

            // Save logs in sub-folder.
            LogPath = System.IO.Path.Combine(profilePath, "Logs");
            Logger.SetCustomLogPath(LogPath);

            Constants.ProfilePath = profilePath;
            // Both this and the Instance switch write InstanceName, and both Profile and Config
            // write ConfigPath, so whichever handler runs last wins.
            InstanceName = System.IO.Path.GetFileName(profilePath).Replace(" ", "_");
        }

        private void ApplyConfigPath(string configPath)
        {
            if (!configPath.EndsWith("\\"))
            {
                configPath += "\\";
            }
            Constants.ConfigPath = configPath;
        }

        private void ApplyLogPath(string logPath)
        {
            LogPath = logPath;
            Logger.SetCustomLogPath(logPath);
        }

        public override void Parse(string[] args)
        {
            // The base parse runs the switch handlers, so Errors is read only afterwards; a null
            // Errors skips the check.
            base.Parse(args);

            var errors = Errors?.ToList();

            if (errors != null)
            {
                // Verify the specific error of the "Url" parameter
                var urlArgError = errors.Find(e => (e as CommandLineParameterValueValidationException)?.Descriptor?.Name == "Url") as CommandLineParameterValueValidationException;
                if (urlArgError != null)
                {
                    // Show message and close the application.
                    MessageBox.Show(string.Format(LocaleStrings.Instance.StringErrorDorviVioUrlIsNotValid, urlArgError.Descriptor.Value),
                        MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    // The message box blocks until it is closed, and only then is shutdown
                    // requested.
                    _application.Shutdown();
                }
            }
        }

        private void OnProfile(CommandLineParameterDescriptor p)
        {
            ApplyProfilePath(p.Value);
        }

        private void OnConfig(CommandLineParameterDescriptor p)
        {
            ApplyConfigPath(p.Value);
        }

        private void OnLog(CommandLineParameterDescriptor p)
        {
            ApplyLogPath(p.Value);
        }

        private void OnInstance(CommandLineParameterDescriptor p)
        {
            InstanceName = p.Value;
        }

        private void OnHide(CommandLineParameterDescriptor p)
        {
            IsHide = true;
        }

        private void OnUrl(CommandLineParameterDescriptor p)
        {
            UrlToOpen = p.Value;
        }

        private void OnUpdateSerial(CommandLineParameterDescriptor p)
        {
            UpdateSerial = true;
        }

        private string GetInstanceTitle()
        {
            // Example: InstanceName Work_Team gives "Sample Files (Work_Team)"; a null or empty
            // name gives just "Sample Files".
            return $"Sample Files{(string.IsNullOrEmpty(InstanceName) ? "" : $" ({InstanceName})")}";
        }
    }
}
