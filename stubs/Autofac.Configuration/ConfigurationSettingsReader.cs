// Stand-in for Autofac.Configuration (not served; its 4.x API has no ConfigurationSettingsReader):
// the ConfigurationSettingsReader of its 3.x API, over Autofac 4.9.4. It reads the named section of
// the application's config file ("autofac" by default) and registers the modules listed there:
//   <section name="autofac" type="Autofac.Configuration.SectionHandler, Autofac.Configuration" />
//   <autofac defaultAssembly="..."><modules><module type="Ns.SomeModule, Assembly" /></modules></autofac>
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
        public const string DefaultSectionName = "autofac";

        public ConfigurationSettingsReader()
            : this(DefaultSectionName)
        {
        }

        public ConfigurationSettingsReader(string sectionName)
        {
            if (sectionName == null)
            {
                throw new ArgumentNullException(nameof(sectionName));
            }

            SectionHandler = ConfigurationManager.GetSection(sectionName) as SectionHandler;
            if (SectionHandler == null)
            {
                throw new ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture,
                    "The configuration section '{0}' could not be read.", sectionName));
            }
        }

        public SectionHandler SectionHandler { get; }

        protected override void Load(ContainerBuilder builder)
        {
            foreach (ModuleElement element in SectionHandler.Modules)
            {
                var type = LoadType(element.Type, SectionHandler.DefaultAssembly);
                builder.RegisterModule((IModule)Activator.CreateInstance(type));
            }
        }

        private static Type LoadType(string typeName, string defaultAssembly)
        {
            var type = Type.GetType(typeName);
            if (type == null && !string.IsNullOrEmpty(defaultAssembly))
            {
                type = Type.GetType(typeName + ", " + defaultAssembly);
            }

            if (type == null)
            {
                throw new ConfigurationErrorsException(string.Format(CultureInfo.CurrentCulture,
                    "The type '{0}' could not be found.", typeName));
            }

            return type;
        }
    }

    /// <summary>The "autofac" config section: the default assembly and the modules to register.</summary>
    public class SectionHandler : ConfigurationSection
    {
        [ConfigurationProperty("defaultAssembly", IsRequired = false)]
        public string DefaultAssembly => (string)this["defaultAssembly"];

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
