// Stand-in for Autofac.Configuration (not served; its 4.x API has no ConfigurationSettingsReader):
// the ConfigurationSettingsReader of its 3.x API, over Autofac 4.9.4. It reads the "autofac" section
// of the application's config file and registers the modules listed there:
//   <section name="autofac" type="Autofac.Configuration.SectionHandler, Autofac.Configuration" />
//   <autofac><modules><module type="Ns.SomeModule, Assembly" /></modules></autofac>
// Components, parameters and properties of the real reader are not read.
using System;
using System.Configuration;
using System.Globalization;
using Autofac.Configuration.Elements;
using Autofac.Core;

namespace Autofac.Configuration
{
    public class ConfigurationSettingsReader : Module
    {
        private const string SectionName = "autofac";

        private readonly SectionHandler _sectionHandler;

        public ConfigurationSettingsReader()
        {
            _sectionHandler = ConfigurationManager.GetSection(SectionName) as SectionHandler;
            if (_sectionHandler == null)
            {
                throw new ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture,
                    "The configuration section '{0}' could not be read.", SectionName));
            }
        }

        protected override void Load(ContainerBuilder builder)
        {
            foreach (ModuleElement element in _sectionHandler.Modules)
            {
                var type = Type.GetType(element.Type);
                if (type == null)
                {
                    throw new ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture,
                        "The type '{0}' could not be found.", element.Type));
                }

                builder.RegisterModule((IModule)Activator.CreateInstance(type));
            }
        }
    }

    /// <summary>The "autofac" config section: the modules to register.</summary>
    public class SectionHandler : ConfigurationSection
    {
        [ConfigurationProperty("modules", IsRequired = false)]
        public ModuleElementCollection Modules => (ModuleElementCollection)this["modules"];
    }
}

namespace Autofac.Configuration.Elements
{
    using System.Configuration;

    [ConfigurationCollection(typeof(ModuleElement), AddItemName = "module")]
    public class ModuleElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new ModuleElement();

        protected override object GetElementKey(ConfigurationElement element) => ((ModuleElement)element).Type;
    }

    public class ModuleElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string Type => (string)this["type"];
    }
}
