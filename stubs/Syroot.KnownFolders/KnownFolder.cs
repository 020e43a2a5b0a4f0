// Stand-in for Syroot.Windows.IO.KnownFolders (not served): KnownFolder and the KnownFolderType
// values 012 looks up. The real package asks the Windows shell (SHGetKnownFolderPath); this one
// takes the path from Environment.GetFolderPath (on Linux under Mono: the home folder and the
// folders Mono knows beneath it, others empty). Types without an Environment folder (the virtual
// ones, and those Environment does not name) throw, as the real one does for folders it can't
// resolve.
using System;
using System.Collections.Generic;

namespace Syroot.Windows.IO
{
    public enum KnownFolderType
    {
        AccountPictures,
        AddNewPrograms,
        ApplicationShortcuts,
        CDBurning,
        CommonOEMLinks,
        CommonPrograms,
        CommonStartMenu,
        CommonStartup,
        CommonTemplates,
        Desktop,
        Profile,
        PublicFavorites,
        RecycleBinFolder
    }

    public class KnownFolder
    {
        private static readonly Dictionary<KnownFolderType, Environment.SpecialFolder> SpecialFolders = new Dictionary<KnownFolderType, Environment.SpecialFolder>
        {
            { KnownFolderType.CDBurning, Environment.SpecialFolder.CDBurning },
            { KnownFolderType.CommonOEMLinks, Environment.SpecialFolder.CommonOemLinks },
            { KnownFolderType.CommonPrograms, Environment.SpecialFolder.CommonPrograms },
            { KnownFolderType.CommonStartMenu, Environment.SpecialFolder.CommonStartMenu },
            { KnownFolderType.CommonStartup, Environment.SpecialFolder.CommonStartup },
            { KnownFolderType.CommonTemplates, Environment.SpecialFolder.CommonTemplates },
            { KnownFolderType.Desktop, Environment.SpecialFolder.DesktopDirectory },
            { KnownFolderType.Profile, Environment.SpecialFolder.UserProfile },
        };

        private readonly KnownFolderType _type;

        public KnownFolder(KnownFolderType type)
        {
            _type = type;
        }

        /// <summary>The folder's path; throws for a folder that has no Environment folder.</summary>
        public string Path
        {
            get
            {
                if (!SpecialFolders.TryGetValue(_type, out var folder))
                {
                    throw new NotSupportedException($"The known folder {_type} has no path here.");
                }
                return Environment.GetFolderPath(folder);
            }
        }
    }
}
