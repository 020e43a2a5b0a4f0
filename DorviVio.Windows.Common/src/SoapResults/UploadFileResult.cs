/*
 * Adds an error case, a file name, a background operation id and the uploaded file's info to the
 * HTTP result fields.
 */
using System;
using System.Xml.Serialization;
using DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Common.SoapResults
{
    public class UploadFileResult: HTTPResult
    {
        public UploadFileResultErrorCase ErrorCase { get; set; }
        public string FileName { get; set; }
        public Guid? BackgroundOperationId { get; set; }
        public ESFileInfo FileInfo { get; set; }
    }
}
