/*
 * Builds a device id string by joining each component's value with hyphens, in the dictionary's
 * enumeration order, e.g. "A" and "B" give "A-B".
 */
using DeviceId;
using System.Collections.Generic;
using System.Linq;

namespace DorviVio.Desktop.Services.Provider
{
    public class DeviceIdFormatter : IDeviceIdFormatter
    {
        public string GetDeviceId(IDictionary<string, IDeviceIdComponent> components)
        {
            return string.Join("-", components.Values.ToList().ConvertAll(c => c.GetValue()));
        }
    }
}
