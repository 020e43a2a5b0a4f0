// Stand-in for SharpShell (not served): the attribute that tells SharpShell's registration which
// shell items a server is registered for. Nothing reads it here; no registration is written.
using System;

namespace SharpShell.Attributes
{
    /// <summary>The kinds of shell items a server can be associated with.</summary>
    public enum AssociationType
    {
        /// <summary>Every file and every folder.</summary>
        AllFilesAndFolders
    }

    /// <summary>Names the shell items a COM server is associated with.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType)
        {
        }
    }
}
