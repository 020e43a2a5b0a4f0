/*
 * Adds ThirdSight entries to the host window when the configuration enables them. The constructor
 * resolves a ThirdSightState view model from the Autofac scope, supplying the view as its IView
 * parameter. It then inserts this control's resource-defined menu items into the window's
 * storage-files context menu and its ribbon group into the first ribbon tab, binding both to that
 * view model.
 */
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.ThirdSight.Interfaces;
using DorviVio.Windows.ThirdSight.ViewModel;
using GalsaRio.PostSharp.Aspects;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.ThirdSight.Controls
{
    /// <summary>
    /// Interaction logic for ThirdSightUC.xaml
    /// </summary>
    public partial class ThirdSightUC : UserControl
    {
        [LazyLoad]
        static private string sStringVersions => (string)Application.Current.Resources["StringVersions"];
        [LazyLoad]
        static private string sStringNew => (string)Application.Current.Resources["StringNew"];

        public ThirdSightUC(IView view, ILifetimeScope iocScope, IThirdSightConfig thirdSightConfig)
        {
            InitializeComponent();

            if (thirdSightConfig.IsEnabled)
            {
                var thirdSightState = iocScope.Resolve<ThirdSightState>(new TypedParameter(typeof(IView), view));

                InjectContextMenu(view.Window.Resources, this.Resources, thirdSightState);
                InjectRibbonGroup(view.Window, this.Resources, thirdSightState);
            }
        }

        private static void InjectContextMenu(
            ResourceDictionary windowResources,
            ResourceDictionary myResources,
            ThirdSightState viewModel)
        {

            var contextMenu = windowResources["StorageFilesContextMenu"] as ContextMenu;

            // Looks for the item headed by the localized Versions string; if none matches, the
            // index stays 0 and the increment below puts the new items after the first entry.
            int insertIndex = 0;
            var versionsHeader = sStringVersions;
            for (int i = 0; i < contextMenu.Items.Count; i++)
            {
                if(((contextMenu.Items[i] as MenuItem)?.Header?.ToString() ?? "").Equals(versionsHeader))
                {
                    insertIndex = i;
                    break;
                }
            }

            insertIndex = insertIndex + 1;

            // The resource is read as an array of menu entries and inserted in its own order.
            foreach (var item in myResources["ThirdSightStorageFilesContextMenu"] as Array)
            {
                var control = item as Control;
                // Only Control entries get the view model as DataContext; other entries are
                // inserted unchanged.
                if (control != null) control.DataContext = viewModel;
                contextMenu.Items.Insert(insertIndex, item);
                // Advancing after each insert keeps the array's order instead of reversing it.
                insertIndex = insertIndex + 1;
            }
        }

        private static void InjectRibbonGroup(
            Window window,
            ResourceDictionary myResources,
            ThirdSightState viewModel)
        {
            var radRibbonView = window.FindName("radRibbonView") as RadRibbonView;
            // Without a ribbon named radRibbonView that has at least one item whose first item is
            // a RadRibbonTab, the group is silently not added.
            if (radRibbonView == null || radRibbonView.Items.Count <= 0)
            {
                return;
            }

            var homeTab = radRibbonView.Items[0] as RadRibbonTab;
            if (homeTab == null)
            {
                return;
            }

            int insertIndex = 0;
            var thirdSightHeader = sStringNew;
            for (int i = 0; i < homeTab.Items.Count; i++)
            {
                // Groups are matched by the localized New header text.
                var isNew = ((homeTab.Items[i] as RadRibbonGroup)?.Header?.ToString() ?? "").Equals(thirdSightHeader);

                if (isNew)
                {
                    insertIndex = i;
                    break;
                }
            }

            // The group goes right after the New group, or after the first group when no New group
            // exists.
            insertIndex = insertIndex + 1;

            var ribbonGroup = myResources["ThirdSightRibbonGroup"] as RadRibbonGroup;
            ribbonGroup.DataContext = viewModel;
            homeTab.Items.Insert(insertIndex, ribbonGroup);
        }
    }
}
