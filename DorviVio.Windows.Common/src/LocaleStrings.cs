/*
 * Exposes localized UI text as typed properties read from a WPF ResourceDictionary. The
 * constructor builds one static dictionary that merges this assembly's LocaleStrings.xaml with an
 * optional caller-supplied dictionary, and records itself as the shared instance. Instance builds
 * one with only the common strings if none exists yet. Every property looks up a key equal to its
 * own name, so adding a string means adding both a key in the XAML and a property here. Because
 * the dictionary is static, constructing a new LocaleStrings changes what every existing instance
 * returns.
 */
using System;
using System.Reflection;
using System.Windows;

namespace DorviVio.Windows.Common
{
    public class LocaleStrings
    {
        /// <summary>
        /// A pack URI naming LocaleStrings.xaml, compiled as a resource into this same assembly,
        /// whatever that assembly is named.
        /// </summary>
        public static readonly string LocaleStringsUri =
            "pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/LocaleStrings.xaml";

        private static ResourceDictionary sLocaleStrings = null;
        private static LocaleStrings sInstance = null;

        public LocaleStrings(ResourceDictionary localized)
        {
            var commonRes = new ResourceDictionary() { Source = new Uri(LocaleStringsUri, UriKind.Absolute) };

            sLocaleStrings = new ResourceDictionary();
            // Lookups in merged dictionaries check later entries first. Keys in the localized
            // dictionary therefore override the common ones, and missing keys fall back to the
            // common file.
            sLocaleStrings.MergedDictionaries.Add(commonRes);
            if (localized != null)
            {
                sLocaleStrings.MergedDictionaries.Add(localized);
            }

            sInstance = this;
        }

        public static LocaleStrings Instance
        {
            get
            {
                if (sInstance == null)
                {
                    // The constructor assigns sInstance itself, so the new object need not be
                    // stored here. This path has no localized dictionary.
                    new LocaleStrings(null);
                }
                
                return sInstance;
            }
        }

        /// <summary>
        /// ResourceDictionary returns null for an absent key, and the as cast returns null for a
        /// non-string value. Each of these properties therefore yields null rather than throwing
        /// when a string is missing.
        /// </summary>
        public string CommonError => sLocaleStrings["CommonError"] as string;

        public string CommonSslProtocolError => sLocaleStrings["CommonSslProtocolError"] as string;

        public string DeactivatedDevice => sLocaleStrings["DeactivatedDevice"] as string;

        public string DorviVio => sLocaleStrings["DorviVio"] as string;

        public string ErrorDownloadNoSpace => sLocaleStrings["ErrorDownloadNoSpace"] as string;

        public string ErrorOperationActiveTimeout => sLocaleStrings["ErrorOperationActiveTimeout"] as string;

        public string GenericLogin => sLocaleStrings["GenericLogin"] as string;

        public string GenericNetworkError => sLocaleStrings["GenericNetworkError"] as string;

        public string GenericWSAccessError => sLocaleStrings["GenericWSAccessError"] as string;

        public string HomingDaysTamper => sLocaleStrings["HomingDaysTamper"] as string;

        public string InvalidWSUrl => sLocaleStrings["InvalidWSUrl"] as string;

        public string LockedDevice => sLocaleStrings["LockedDevice"] as string;

        public string LoginBlocked => sLocaleStrings["LoginBlocked"] as string;

        public string LoginStatusAdError => sLocaleStrings["LoginStatusAdError"] as string;

        public string LoginStatusBlockLogin => sLocaleStrings["LoginStatusBlockLogin"] as string;

        public string LoginStatusInvalidLicense => sLocaleStrings["LoginStatusInvalidLicense"] as string;

        public string LoginStatusInvalidPassword => sLocaleStrings["LoginStatusInvalidPassword"] as string;

        public string LoginStatusInvalidUsername => sLocaleStrings["LoginStatusInvalidUsername"] as string;

        public string LoginStatusInvalidWsUrl => sLocaleStrings["LoginStatusInvalidWsUrl"] as string;

        public string LoginStatusNetworkError => sLocaleStrings["LoginStatusNetworkError"] as string;

        public string LoginStatusNoPermissions => sLocaleStrings["LoginStatusNoPermissions"] as string;

        public string LoginStatusPasswordExpired => sLocaleStrings["LoginStatusPasswordExpired"] as string;

        public string LoginStatusUserDisabled => sLocaleStrings["LoginStatusUserDisabled"] as string;

        public string LoginStatusUserLocked => sLocaleStrings["LoginStatusUserLocked"] as string;

        public string LoginStatusUserMustChangePassword => sLocaleStrings["LoginStatusUserMustChangePassword"] as string;

        public string LoginStatusUserMustChangePasswordinXDays => sLocaleStrings["LoginStatusUserMustChangePasswordinXDays"] as string;

        public string LoginStorageBlocked => sLocaleStrings["LoginStorageBlocked"] as string;

        public string NetworkError => sLocaleStrings["NetworkError"] as string;

        public string PCNotJoinedToDomain => sLocaleStrings["PCNotJoinedToDomain"] as string;

        public string PendingDevice => sLocaleStrings["PendingDevice"] as string;

        public string StringCancel => sLocaleStrings["StringCancel"] as string;

        public string StringOk => sLocaleStrings["StringOk"] as string;

        public string TlsProtocolError => sLocaleStrings["TlsProtocolError"] as string;

        public string UnlicensedDevice => sLocaleStrings["UnlicensedDevice"] as string;

        public string VersionsNotSupported => sLocaleStrings["VersionsNotSupported"] as string;
    }
}
