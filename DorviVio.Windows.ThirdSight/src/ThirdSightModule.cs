/*
 * Registers the ThirdSight types with Autofac and merges the module's locale strings into the
 * running WPF application's resources, so a WPF Application must already exist when Autofac
 * applies this module.
 */
using Autofac;
using DorviVio.Windows.ThirdSight.Commands;
using DorviVio.Windows.ThirdSight.Configuration;
using DorviVio.Windows.ThirdSight.Controls;
using DorviVio.Windows.ThirdSight.Interfaces;
using DorviVio.Windows.ThirdSight.Services;
using DorviVio.Windows.ThirdSight.ViewModel;
using System;
using System.Windows;

namespace DorviVio.Windows.ThirdSight
{
    public class ThirdSightModule : Module
    {
        private static string LOCALE_STRINGS_RESOURCE_URL = @"/DorviVio.Windows.ThirdSight;component/Resources/LocaleStrings.xaml";

        protected override void Load(ContainerBuilder builder)
        {
            // These registrations set no lifetime, so each resolve creates a new instance.
            builder.RegisterType<SendToThirdSightCommand>();
            builder.RegisterType<ThirdSightState>();
            builder.RegisterType<ThirdSightSettingsState>();

            builder.RegisterType<ThirdSightUC>();
            builder.RegisterType<ThirdSightSettingsUC>();

            // The config is read on first resolve and that one instance is shared by every
            // consumer of IThirdSightConfig.
            builder.Register<IThirdSightConfig>(c => ThirdSightSection.GetConfig()).SingleInstance();
            // AutoActivate makes the container create this single service as soon as it is built,
            // even if nothing resolves it.
            builder.RegisterType<ThirdSightService>().SingleInstance().AutoActivate();

            InjectResources();
        }

        private static void InjectResources()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            // The component path points into this assembly's Resources folder and is not a full
            // absolute URI, so RelativeOrAbsolute is used.
            resourceDictionary.Source = new Uri(LOCALE_STRINGS_RESOURCE_URL, UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }
    }
}
