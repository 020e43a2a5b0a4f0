/*
 * Adds a Guid Result that hides the base Result. The second constructor stores the given
 * SoapResult itself in the base object Result and leaves the Guid empty.
 */
using System;

namespace DorviVio.Windows.Common.SoapResults
{
    public class GuidSoapResult : SoapResult
    {
        public Guid Result { get; set; }

        public GuidSoapResult() { }
        public GuidSoapResult(SoapResult res)
        {
            base.Result = res;
        }
    }

}
