/*
 * Private get and set pairs that back this settings view model's log level, TLS mode, text, number
 * and flag settings, its update channel list and selected index, and four command slots. Most
 * pairs only read or write one private field. The log level and TLS mode each also have text
 * converters that turn an enum into its member name and parse that name back, which lets a
 * text-based selector drive an enum setting. The text getters, the text parsers and the index
 * guard go through other members (LogLevel, TlsModeConfigured, _StartedAt, UpdateChannels) rather
 * than through the fields declared here.
 */
using GalsaRio.Log;
using PostSharp.Patterns.Model;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Diagnostics;
using System.Windows.Documents;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Provision;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Utils;
using DorviVio.Windows.LocalStore;
using GalaSoft.MvvmLight.Messaging;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Common.EsUpdates;
using DorviVio.Windows.Common.Wpf;
using DorviVio.Windows.Preview.Modules.PreviewDocument;
using Application = System.Windows.Application;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    public partial class DebugUCState
    {
        /// <summary>
        /// Looks up the string by resource key in the running application's resource dictionary;
        /// the as cast gives null instead of throwing when the entry is not a string.
        /// </summary>
        private static string LoadNoHomeFolderText()
        {
            return Application.Current.Resources["StringNoHomeFolder"] as string;
        }

        /// <summary>
        /// ConvertAll builds a new list of just the keys on every call, so a caller can change the
        /// result without touching BrowsersList.SupportedBrowsers.
        /// </summary>
        private List<string> GetSupportedBrowserNames()
        {
            return BrowsersList.SupportedBrowsers.ConvertAll(b => b.Key);
        }

        /// <summary>
        /// GetLogLevelText and SetLogLevelFromText read and write LogLevel, not this field
        /// directly, so any link between the two paths depends on how LogLevel is backed.
        /// </summary>
        private LoggerLevel LogLevelValue;

        private LoggerLevel GetLogLevelValue()
        {
            return LogLevelValue;
        }

        private void SetLogLevelValue(LoggerLevel value)
        {
            LogLevelValue = value;
        }

        /// <summary>
        /// Enum ToString yields the member name, for example Production gives "Production", which
        /// is the exact text SetLogLevelFromText matches when reading a value back.
        /// </summary>
        private string GetLogLevelText()
        {
            return LogLevel.ToString();
        }

        /// <summary>
        /// string.Equals here is an ordinal, case-sensitive match on the member names: "Normal"
        /// gives Normal and "Production" gives Production. Any other text, including "normal" or an
        /// empty string, falls through to Debug. A null value throws, because Equals is called on
        /// it.
        /// </summary>
        private void SetLogLevelFromText(string value)
        {
            LogLevel = value.Equals(LoggerLevel.Normal.ToString()) ? LoggerLevel.Normal :
                               value.Equals(LoggerLevel.Production.ToString()) ? LoggerLevel.Production :
                                                                                     LoggerLevel.Debug;
        }

        private TLSProtocolForClientAppsType TlsModeValue;

        private TLSProtocolForClientAppsType GetTlsModeValue()
        {
            return TlsModeValue;
        }

        private void SetTlsModeValue(TLSProtocolForClientAppsType value)
        {
            TlsModeValue = value;
        }

        /// <summary>
        /// Reads TlsModeConfigured rather than TlsModeValue, giving the member name that
        /// SetTlsModeFromText parses back.
        /// </summary>
        private string GetTlsModeText()
        {
            return TlsModeConfigured.ToString();
        }

        /// <summary>
        /// Any text that matches neither Auto nor TLS10 falls through to TLS12, so a
        /// misspelled or empty value picks TLS12. A null value throws on Equals.
        /// </summary>
        private void SetTlsModeFromText(string value)
        {
            // The match is case-sensitive as well, so "tls10" does not select TLS10 and ends up as
            // TLS12.
            TlsModeConfigured = value.Equals(TLSProtocolForClientAppsType.Auto.ToString()) ?
                                        TLSProtocolForClientAppsType.Auto :
                                            value.Equals(TLSProtocolForClientAppsType.TLS10.ToString()) ?
                                                        TLSProtocolForClientAppsType.TLS10 :
                                                            TLSProtocolForClientAppsType.TLS12;
        }

        private string TextSettingOne;

        private string GetTextSettingOne()
        {
            return TextSettingOne;
        }

        private void SetTextSettingOne(string value)
        {
            TextSettingOne = value;
        }

        private TLSProtocolForClientAppsType TlsModeFallback;

        private string TextSettingTwo;

        private string GetTextSettingTwo()
        {
            return TextSettingTwo;
        }

        private void SetTextSettingTwo(string value)
        {
            TextSettingTwo = value;
        }

        private int NumberSettingOne;

        private int GetNumberSettingOne()
        {
            return NumberSettingOne;
        }

        private void SetNumberSettingOne(int value)
        {
            NumberSettingOne = value;
        }

        private int NumberSettingTwo;

        private int GetNumberSettingTwo()
        {
            return NumberSettingTwo;
        }

        private void SetNumberSettingTwo(int value)
        {
            NumberSettingTwo = value;
        }

        private int NumberSettingThree;

        private int GetNumberSettingThree()
        {
            return NumberSettingThree;
        }

        private void SetNumberSettingThree(int value)
        {
            NumberSettingThree = value;
        }

        private DateTime TimestampSetting;

        /// <summary>
        /// The "g" format gives the general short date and short time pattern of the current
        /// culture, so the text changes with the user's regional settings and carries no seconds.
        /// </summary>
        private string GetStartedAtText()
        {
            return $"{_StartedAt:g}";
        }

        private string TextSettingThree;

        private string GetTextSettingThree()
        {
            return TextSettingThree;
        }

        private void SetTextSettingThree(string value)
        {
            TextSettingThree = value;
        }

        private string TextSettingFour;

        private string GetTextSettingFour()
        {
            return TextSettingFour;
        }

        private void SetTextSettingFour(string value)
        {
            TextSettingFour = value;
        }

        private bool FlagSettingOne;

        private bool GetFlagSettingOne()
        {
            return FlagSettingOne;
        }

        private void SetFlagSettingOne(bool value)
        {
            FlagSettingOne = value;
        }


        private bool FlagSettingTwo;

        private bool GetFlagSettingTwo()
        {
            return FlagSettingTwo;
        }

        private void SetFlagSettingTwo(bool value)
        {
            FlagSettingTwo = value;
        }

        private bool FlagSettingThree;

        private bool GetFlagSettingThree()
        {
            return FlagSettingThree;
        }

        private void SetFlagSettingThree(bool value)
        {
            FlagSettingThree = value;
        }

        private bool FlagSettingFour;

        private bool GetFlagSettingFour()
        {
            return FlagSettingFour;
        }

        private void SetFlagSettingFour(bool value)
        {
            FlagSettingFour = value;
        }

        private bool FlagSettingFive;

        private bool GetFlagSettingFive()
        {
            return FlagSettingFive;
        }

        private void SetFlagSettingFive(bool value)
        {
            FlagSettingFive = value;
        }

        private bool FlagSettingSix;

        private bool GetFlagSettingSix()
        {
            return FlagSettingSix;
        }

        private void SetFlagSettingSix(bool value)
        {
            FlagSettingSix = value;
        }

        private bool FlagSettingSeven;

        private bool GetFlagSettingSeven()
        {
            return FlagSettingSeven;
        }

        private void SetFlagSettingSeven(bool value)
        {
            FlagSettingSeven = value;
        }

        private bool FlagSettingEight;

        private bool GetFlagSettingEight()
        {
            return FlagSettingEight;
        }

        private void SetFlagSettingEight(bool value)
        {
            FlagSettingEight = value;
        }

        private bool FlagSettingNine;

        private bool GetFlagSettingNine()
        {
            return FlagSettingNine;
        }

        private void SetFlagSettingNine(bool value)
        {
            FlagSettingNine = value;
        }

        private string TextSettingFive;

        private string GetTextSettingFive()
        {
            return TextSettingFive;
        }

        private void SetTextSettingFive(string value)
        {
            TextSettingFive = value;
        }

        private bool FlagSettingTen;

        private bool GetFlagSettingTen()
        {
            return FlagSettingTen;
        }

        private void SetFlagSettingTen(bool value)
        {
            FlagSettingTen = value;
        }

        private bool FlagSettingEleven;

        private List<AppVersionChannelInfo> UpdateChannelList;

        private List<AppVersionChannelInfo> GetUpdateChannelList()
        {
            return UpdateChannelList;
        }

        private void SetUpdateChannelList(List<AppVersionChannelInfo> value)
        {
            UpdateChannelList = value;
        }

        private int _updateChannelSelectedIndex;

        private int GetUpdateChannelIndex()
        {
            return _updateChannelSelectedIndex;
        }

        /// <summary>
        /// An out-of-range value is ignored without any error, and the previous selection is kept.
        /// The bounds come from UpdateChannels, not from the UpdateChannelList field.
        /// </summary>
        private void SetUpdateChannelIndex(int value)
        {
            // With three channels, 0 to 2 are stored, while 3 or -1 return early. If
            // UpdateChannels is null, every value is rejected, so the index keeps its last value.
            if (value < 0 || UpdateChannels == null || UpdateChannels.Count <= value)
                return;

            _updateChannelSelectedIndex = value;
        }

        /// <summary>
        /// The four numbered command pairs map in order onto the Cancel, Save, Browse and
        /// StartBackupNow slots below, with One as Cancel, Two as Save, Three as Browse and Four as
        /// StartBackupNow.
        /// </summary>
        private ICommand GetCommandOne()
        {
            return CancelCommandSlot;
        }

        private void SetCommandOne(ICommand value)
        {
            CancelCommandSlot = value;
        }

        private ICommand GetCommandTwo()
        {
            return SaveCommandSlot;
        }

        private void SetCommandTwo(ICommand value)
        {
            SaveCommandSlot = value;
        }

        private ICommand GetCommandThree()
        {
            return BrowseCommandSlot;
        }

        private void SetCommandThree(ICommand value)
        {
            BrowseCommandSlot = value;
        }

        private ICommand GetCommandFour()
        {
            return StartBackupNowCommandSlot;
        }

        private void SetCommandFour(ICommand value)
        {
            StartBackupNowCommandSlot = value;
        }

        // Backing members the pieces of this class read and write (declared nowhere else).
        private ICommand BrowseCommandSlot;
        private ICommand CancelCommandSlot;
        private ICommand SaveCommandSlot;
        private ICommand StartBackupNowCommandSlot;
    }
}
