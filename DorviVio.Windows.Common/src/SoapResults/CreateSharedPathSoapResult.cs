/*
 * Extends SoapResult with a link string and a Guid Result that hides the base Result.
 */
using System;

namespace DorviVio.Windows.Common.SoapResults
{
    public class CreateSharedPathSoapResult: SoapResult
    {
        public Guid Result { get; set; }
        public string Link { get; set; }
    }
}
