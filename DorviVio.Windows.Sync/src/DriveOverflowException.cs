/*
 * Exception whose two constructors build the message "Drive Overflow - {driveName} !", for example
 * "Drive Overflow - D: !".
 */
using System;

namespace DorviVio.Windows.Sync
{
    public class DriveOverflowException : Exception
    {
        public DriveOverflowException(string driveName) : base($"Drive Overflow - {driveName} !") {
        }

        public DriveOverflowException(string driveName, Exception innerException) : base($"Drive Overflow - {driveName} !", innerException) {
        }

    }
}
