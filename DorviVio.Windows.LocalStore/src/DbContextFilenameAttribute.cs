using System;

namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// Names the database file that a context opens, in the folder of the local store.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DbContextFilenameAttribute : Attribute
    {
        public DbContextFilenameAttribute(string filename)
        {
            Filename = filename;
        }

        public string Filename { get; private set; }
    }
}
