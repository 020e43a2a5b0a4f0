/*
 * Upload outcome holder: OperationId defaults to Guid.Empty, RealServerSize may stay null, and
 * md5hasher starts null.
 */
using System;
using System.Security.Cryptography;

namespace DorviVio.Windows.FileActivity.Tasks.Models
{
    public class UploadResult
    {
        public Guid OperationId { get; set; } = Guid.Empty;
        public long? RealServerSize { get; set; }
        public MD5 md5hasher { get; set; } = null;
    }        
}
