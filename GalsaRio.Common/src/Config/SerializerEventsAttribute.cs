/*
 * Attribute holding an optional AfterLoad string; it declares no usage restrictions.
 */
using System;

namespace GalsaRio.Common.Config
{
    public class SerializerEventsAttribute : Attribute
    {
        public string? AfterLoad { get; set; }
    }
}
