using System;
using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Base of the AD service's login result: the common ESResult fields (code, message,
    /// details) that every login answer carries.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://tempuri.org/")]
    public class CommonLoginResult : EsAD2.ESResult
    {
    }
}
