/*
 * Reads the optional Enabled attribute of the ThirdSight configuration section, falling back to a
 * new default section when the config file has none. A value set through the setter overrides the
 * configured one for that instance.
 */
using DorviVio.Windows.ThirdSight.Interfaces;
using System;
using System.Configuration;

namespace DorviVio.Windows.ThirdSight.Configuration
{
    public class ThirdSightSection : ConfigurationSection, IThirdSightConfig
    {
        private bool? _isEnabled;

        public static IThirdSightConfig GetConfig() => (IThirdSightConfig)ConfigurationManager.GetSection("ThirdSight") ?? new ThirdSightSection();

        [ConfigurationProperty("Enabled", IsRequired = false)]
        public bool IsEnabled
        {
            get
            {
                if (!_isEnabled.HasValue)
                {
                    // With the attribute absent, the property's default false is returned.
                    return Convert.ToBoolean(this["Enabled"]);
                }
                else
                {
                    return _isEnabled.Value;
                }
            }
            set
            {
                _isEnabled = value;
            }
        }
    }
}
