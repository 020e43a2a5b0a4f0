/*
 * Reads the OptionalModules section from application configuration and exposes its Module entries
 * through IModulesSection.
 */
using System.Collections.Generic;
using System.Configuration;

namespace DorviVio.Desktop.Core.Configuration
{
    public class ModulesSection : ConfigurationSection, IModulesSection
    {
        public static IModulesSection GetConfig()
        {
            // When the section is absent, a new empty section is returned, so callers get an empty
            // Modules sequence instead of null. A section of another type makes the cast throw.
            return (IModulesSection) ConfigurationManager.GetSection("OptionalModules") ?? new ModulesSection();
        }

        public IEnumerable<ModuleElement> Modules => ModulesList.ToEnumerable();

        [ConfigurationProperty("Modules")]
        [ConfigurationCollection(typeof(ModuleElementCollection))]
        public ModuleElementCollection ModulesList => (ModuleElementCollection) this["Modules"];
    }

    public interface IModulesSection
    {
        IEnumerable<ModuleElement> Modules { get; }
    }
}
