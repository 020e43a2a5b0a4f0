/*
 * When Autofac loads this module into a container builder, it merges the library's Theme.xaml
 * dictionary into the running application's resources, so those resources resolve
 * application-wide.
 */
using System;
using Autofac;
using System.Windows;

namespace DorviVio.Desktop.UI.Core
{
    public class UiCoreModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            InjectResources();
        }

        private static string LOCALE_STRINGS_RESOURCE_URL = @"/DorviVio.Desktop.UI.Core;component/Theme.xaml";
        private static void InjectResources()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri(LOCALE_STRINGS_RESOURCE_URL, UriKind.RelativeOrAbsolute);
            // Application.Current must be set, and each load appends another copy of the
            // dictionary.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }
    }
}
