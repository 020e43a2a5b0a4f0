/*
 * Extends SoapResult with a drive id, an optional drive Guid, a drive name, a path and a shared
 * flag, with no typed Result.
 */
using System;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GetSharedPathSoapResult: SoapResult
    {
        public int DriveId { get; set; }
        public Guid? DriveGuid { get; set; }
        public string DriveName { get; set; }
        public string Path { get; set; }
        public bool IsShared { get; set; }
    }
}
