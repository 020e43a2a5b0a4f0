/*
 * Extends the string-result type with a nullable event id and a background operation Guid.
 */
using System;
using DorviVio.Desktop.ApiClient;

namespace DorviVio.Windows.Common.SoapResults
{
    public class EventIdSoapResult : StringSoapResult
    {
        public int? EventId { get; set; }
        public Guid BackgroundOperationId { get; set; }
    }
}
