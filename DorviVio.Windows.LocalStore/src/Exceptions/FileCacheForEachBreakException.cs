using System;

namespace DorviVio.Windows.LocalStore.Exceptions
{
    /// <summary>
    /// Thrown from a ForEachFiles or ForEachFilesInProgress action to end the loop early.
    /// </summary>
    public class FileCacheForEachBreakException : Exception
    {
    }
}
