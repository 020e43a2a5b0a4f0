/*
 * Adds a nullable background operation Guid to the HTTP result fields.
 */
using System;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.SoapResults
{
    public class DownloadFileResult: HTTPResult
    {
        public Guid? BackgroundOperationId { get; set; }
    }
}
