using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.ContextMenuEx;
using DorviVio.Windows.ShellEx;

namespace ShellExHost
{
    /// <summary>
    /// Does Explorer's part for the two shell extensions: creates them, hands them the paths given
    /// on the command line and calls what Explorer calls, printing what they answer. Both ask the
    /// sync app's window (found by its title) through Windows messages; off Windows that window
    /// can't be there, which the output says.
    /// </summary>
    public static class Program
    {
        private static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: ShellExHost <path> [<path> ...]");
                return 1;
            }
            var paths = args.Select(Path.GetFullPath).ToArray();

            ShowContextMenu(paths);
            ShowOverlays(paths);
            return 0;
        }

        /// <summary>012: Explorer hands the selection, asks CanShowMenu, builds the menu and clicks an item.</summary>
        private static void ShowContextMenu(string[] paths)
        {
            Console.WriteLine("012 context menu (ExplorerContextMenuExtension), selected: " + string.Join(", ", paths));
            var extension = new ExplorerContextMenuExtension();
            Console.WriteLine("  settings read from: " + GalsaRio.Common.Constants.ConfigPath + ", drives: "
                + string.Join(", ", Configuration.Instance.Storages.Select(s => s.Name).DefaultIfEmpty("none")));
            extension.Initialize(paths);

            var canShow = extension.QueryCanShowMenu();
            Console.WriteLine("  CanShowMenu: " + canShow + (canShow ? "" : OnWindows
                ? " (the app's window is not open; Explorer would stop here, the menu is built anyway)"
                : " (the app's window needs Windows; Explorer would stop here, the menu is built anyway)"));

            if (!OnWindows && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                Console.WriteLine("  CreateMenu: the menu is a WinForms control, which needs a display under Mono (headless: run under xvfb-run -a)");
                return;
            }
            var menu = extension.QueryCreateMenu();
            Console.WriteLine("  CreateMenu:" + (menu.Items.Count == 0 ? " (no items)" : ""));
            PrintItems(menu.Items, "    ");

            var item = Leaves(menu.Items).FirstOrDefault(i => i.Enabled);
            if (item == null)
            {
                return;
            }
            if (canShow)
            {
                Console.WriteLine("  click \"" + item.Text + "\": sent to the app's window");
                item.PerformClick();
            }
            else
            {
                Console.WriteLine("  click \"" + item.Text + "\": not done, it sends a message to the app's window, "
                    + (OnWindows ? "which is not open" : "which needs Windows"));
            }
        }

        /// <summary>010: for each overlay, Explorer asks IsMemberOf per path, GetOverlayInfo and GetPriority.</summary>
        private static void ShowOverlays(string[] paths)
        {
            Console.WriteLine("010 overlay icons (IShellIconOverlayIdentifier)");
            var overlayTypes = typeof(OverlayIconsBase).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(OverlayIconsBase)) && !t.IsAbstract).OrderBy(t => t.Name);
            foreach (var type in overlayTypes)
            {
                var overlay = (IShellIconOverlayIdentifier)Activator.CreateInstance(type);
                Console.WriteLine("  " + type.Name);

                const int bufferSize = 260;
                var buffer = Marshal.AllocHGlobal(bufferSize * 2);
                try
                {
                    Marshal.WriteInt16(buffer, 0);
                    overlay.GetOverlayInfo(buffer, bufferSize, out var iconIndex, out var flags);
                    Console.WriteLine("    GetOverlayInfo: icon " + Marshal.PtrToStringUni(buffer) + ", index " + iconIndex + ", flags " + flags);
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
                overlay.GetPriority(out var priority);
                Console.WriteLine("    GetPriority: " + priority);

                foreach (var path in paths)
                {
                    var result = overlay.IsMemberOf(path, (uint)File.GetAttributes(path));
                    Console.WriteLine("    IsMemberOf " + path + ": " + (result == 0 ? "0 (S_OK, overlay drawn)" : result + " (S_FALSE, not drawn)")
                        + (OnWindows ? "" : "; the app's window answers this, which needs Windows"));
                }
            }
            Console.WriteLine("  Registering the overlays is regasm's part (keys under HKLM, Windows' registry); not done by this example.");
        }

        private static void PrintItems(ToolStripItemCollection items, string indent)
        {
            foreach (ToolStripItem item in items)
            {
                Console.WriteLine(indent + (item is ToolStripSeparator ? "----" : item.Text) + (item.Enabled ? "" : " (disabled)"));
                if (item is ToolStripMenuItem menuItem)
                {
                    PrintItems(menuItem.DropDownItems, indent + "  ");
                }
            }
        }

        private static System.Collections.Generic.IEnumerable<ToolStripMenuItem> Leaves(ToolStripItemCollection items)
        {
            foreach (var item in items.OfType<ToolStripMenuItem>())
            {
                if (item.DropDownItems.Count == 0)
                {
                    yield return item;
                }
                foreach (var leaf in Leaves(item.DropDownItems))
                {
                    yield return leaf;
                }
            }
        }
    }
}
