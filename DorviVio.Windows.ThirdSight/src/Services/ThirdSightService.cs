/*
 * Inserts ThirdSight controls into the application's windows in response to messenger messages. It
 * registers for these messages only when the config is enabled at construction; otherwise it never
 * reacts. When a window loads, the main window gets a ThirdSightUC in its root grid and the
 * settings window gets a ThirdSightSettingsUC. A settings-change message re-checks every open
 * window. Windows are recognised by their exact full type name.
 */
using Autofac;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.ThirdSight.ViewModel;
using DorviVio.Windows.ThirdSight.Controls;
using DorviVio.Windows.ThirdSight.Interfaces;
using DorviVio.Windows.ThirdSight.Messages;
using GalaSoft.MvvmLight.Messaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DorviVio.Windows.ThirdSight.Services
{
    public class ThirdSightService
    {
        private readonly IMessenger _messenger;
        private readonly IThirdSightConfig _thirdSightConfig;
        private readonly ILifetimeScope _resolver;

        /// <summary>
        /// Compared by exact string equality with the window's runtime type name, so renaming that
        /// window type stops the match.
        /// </summary>
        private static string MAIN_WINDOW_TYPE_NAME = "DorviVio.Windows.Explorer.Windows.MainWindow";

        private static string SETTINGS_WINDOW_TYPE_NAME = "DorviVio.Windows.Explorer.Windows.SettingsWindow";

        /// <summary>
        /// Read from the config on each access, so handlers see later changes to the config,
        /// although registration was decided at construction.
        /// </summary>
        private bool _isEnabled => _thirdSightConfig.IsEnabled;

        public ThirdSightService(
            IMessenger messenger,
            IThirdSightConfig thirdSightConfig,
            ILifetimeScope resolver)
        {
            _messenger = messenger;
            _thirdSightConfig = thirdSightConfig;
            _resolver = resolver;

            if (thirdSightConfig.IsEnabled)
            {
                _messenger.Register<WindowLoadedMessage>(this, WindowLoadedMessageHandler);
                _messenger.Register<ThirdSightSettingsChangeMessage>(this, ThirdSightSettingsChangeMessageHandler);
            }
        }

        /// <summary>
        /// Every open window is passed to InjectThirdSight, which adds the panel to the main
        /// window only if it is not already there.
        /// </summary>
        private void ThirdSightSettingsChangeMessageHandler(ThirdSightSettingsChangeMessage message)
        {
            // The message's own IsEnabled value is not read; only the config decides.
            if (_isEnabled)
            {
                foreach (Window window in Application.Current.Windows)
                {
                    InjectThirdSight(window);
                }
            }
        }

        private void WindowLoadedMessageHandler(WindowLoadedMessage message)
        {
            // A null message gives a null window, and both inject methods then do nothing because
            // the IView cast fails.
            Window window = message?.Window;

            if (_isEnabled)
            {
                InjectThirdSight(window);
            }
            // Runs even when disabled; the settings control then leaves SettingsGrid null, so
            // nothing is added.
            InjectSettings(window);
        }

        private void InjectThirdSight(Window window)
        {
            var view = window as IView;
            if (view != null)
            {
                string windowTypeName = window.GetType().FullName;
                if (MAIN_WINDOW_TYPE_NAME.Equals(windowTypeName))
                {
                    // Duplicate guard: repeated settings-change messages would otherwise add
                    // another panel to the main window each time.
                    if (window.Content is Grid hostGrid && hostGrid.Children.OfType<ThirdSightUC>().Any())
                    {
                        return;
                    }

                    // Resolved from the container, with the window passed as the IView constructor
                    // argument.
                    var container = _resolver.Resolve<ThirdSightUC>(
                        new TypedParameter(typeof(IView), view));

                    var grid = window.Content as Grid;
                    // If the content is not a Grid, the resolved control is dropped.
                    grid?.Children.Add(container);
                }
            }
        }

        private void InjectSettings(Window window)
        {
            var view = window as IView;
            if (view != null)
            {
                string windowTypeName = window.GetType().FullName;
                if (SETTINGS_WINDOW_TYPE_NAME.Equals(windowTypeName))
                {
                    // A new control is created for each load of the settings window, and it
                    // positions itself in the grid from its constructor.
                    var container = _resolver.Resolve<ThirdSightSettingsUC>(
                        new TypedParameter(typeof(IView), view));

                    if (container.SettingsGrid != null)
                    {
                        container.SettingsGrid.Children.Add(container);
                    }
                }
            }
        }
    }
}
