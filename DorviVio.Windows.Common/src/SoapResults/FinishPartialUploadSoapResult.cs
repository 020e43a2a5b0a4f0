/*
 * Adds a non-nullable Guid OperationId, which hides the nullable OperationId of the base.
 */
using System;

namespace DorviVio.Windows.Common.SoapResults
{
    public class FinishPartialUploadSoapResult : StringSoapResult
    {
        public Guid OperationId { get; set;  }
    }
}
