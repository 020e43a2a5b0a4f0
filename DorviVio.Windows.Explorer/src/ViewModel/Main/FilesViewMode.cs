/*
 * Holds four fixed display presets for the file view: a list layout and three icon sizes, each
 * with icon dimensions and font sizes. The static constructor builds each preset once, and the two
 * attributes add property-change notification.
 */
#region Includes

using System;
using System.Runtime.CompilerServices;
using PostSharp.Patterns.Model;
using PropertyChanged;

#endregion

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class FilesViewMode
    {
        #region Fields

        /// <summary>
        /// These are assigned only in the static constructor, so each preset is one shared
        /// instance.
        /// </summary>
        public static readonly FilesViewMode ListMode;
        public static readonly FilesViewMode SmallIconsMode;
        public static readonly FilesViewMode MediumIconsMode;
        public static readonly FilesViewMode LargeIconsMode;

        #endregion

        #region Properties

        /// <summary>
        /// Private setters let the initializers below set values, while code outside the class can
        /// only read them.
        /// </summary>
        public FilesViewModeType Type { get; private set; }

        public FilesViewIconSize IconSize { get; private set; }

        public double IconWidth { get; private set; }

        public double IconHeight { get; private set; }

        public double IconFontSize { get; private set; }

        public double OverlayIconFontSize { get; private set; }

        #endregion

        #region Constructor

        static FilesViewMode()
        {
            // 0.4f is a float literal widened to double, so the stored value is the float nearest
            // 0.4.
            ListMode = new FilesViewMode
            {
                Type = FilesViewModeType.List,
                IconSize = FilesViewIconSize.None,
                IconWidth = 1,
                IconHeight = 1,
                IconFontSize = 1,
                OverlayIconFontSize = 0.4f
            };

            SmallIconsMode = new FilesViewMode
            {
                Type = FilesViewModeType.Icons,
                IconSize = FilesViewIconSize.Small,
                IconWidth = 100,
                IconHeight = 100,
                IconFontSize = 30,
                OverlayIconFontSize = 12
            };

            // Sizes scale from the small preset, 1.5 times for medium and 2 times for large,
            // keeping fonts at 0.3 and overlays at 0.12 of the icon width: 150 × 0.3 = 45.
            MediumIconsMode = new FilesViewMode
            {
                Type = FilesViewModeType.Icons,
                IconSize = FilesViewIconSize.Medium,
                IconWidth = 150,
                IconHeight = 150,
                IconFontSize = 45,
                OverlayIconFontSize = 18
            };

            LargeIconsMode = new FilesViewMode
            {
                Type = FilesViewModeType.Icons,
                IconSize = FilesViewIconSize.Large,
                IconWidth = 200,
                IconHeight = 200,
                IconFontSize = 60,
                OverlayIconFontSize = 24
            };
        }

        #endregion
    }
}
