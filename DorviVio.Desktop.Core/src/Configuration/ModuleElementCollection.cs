/*
 * Holds the Module entries of a configuration collection, each keyed by its Type string. It
 * creates and identifies ModuleElement instances for the configuration system, and exposes them by
 * index or as a list.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace DorviVio.Desktop.Core.Configuration
{
    [ConfigurationCollection(typeof(ModuleElement))]
    public class ModuleElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// A basic map: entries are written as plain Module elements, not as add, remove or clear
        /// directives.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType =>
            ConfigurationElementCollectionType.BasicMapAlternate;

        protected override string ElementName => sElementName;

        private static readonly string sElementName = "Module";

        /// <summary>
        /// The match ignores case under the current culture, so module and MODULE tags are accepted
        /// as well.
        /// </summary>
        protected override bool IsElementName(string elementName)
        {
            return sElementName.Equals(elementName, StringComparison.CurrentCultureIgnoreCase);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleElement) element).Type;
        }

        public ModuleElement this[int index] => (ModuleElement) BaseGet(index);

        /// <summary>
        /// Builds a snapshot in index order, so later changes to which elements the collection
        /// holds don't change the returned list.
        /// </summary>
        public IEnumerable<ModuleElement> ToEnumerable()
        {
            List<ModuleElement> list = new List<ModuleElement>();
            for (int i = 0; i < Count; i++)
            {
                list.Add(this[i]);
            }
            return list;
        }
    }
}
