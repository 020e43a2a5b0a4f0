// Stand-in for SharpShell (not served): SharpContextMenu, the base of a context-menu extension.
// The real one is a COM server: Explorer hands it the selection through IShellExtInit.Initialize
// and asks for the menu through IContextMenu.QueryContextMenu, which calls CanShowMenu and then
// CreateMenu and turns the strip into native menu items; a chosen item is clicked through
// IContextMenu.InvokeCommand. Here no COM is involved: a host (an example, a test) hands the
// selection with Initialize and calls QueryCanShowMenu and QueryCreateMenu; it clicks an item of
// the strip with ToolStripItem.PerformClick.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SharpShell.SharpContextMenu
{
    public abstract class SharpContextMenu
    {
        /// <summary>The paths of the items selected in Explorer.</summary>
        public IEnumerable<string> SelectedItemPaths { get; private set; } = Enumerable.Empty<string>();

        /// <summary>Whether the menu is shown for the current selection.</summary>
        protected abstract bool CanShowMenu();

        /// <summary>Builds the menu for the current selection.</summary>
        protected abstract ContextMenuStrip CreateMenu();

        /// <summary>The host's part of IShellExtInit.Initialize: the selected paths.</summary>
        public void Initialize(IEnumerable<string> selectedItemPaths)
        {
            SelectedItemPaths = selectedItemPaths.ToList();
        }

        /// <summary>The host's part of IContextMenu.QueryContextMenu, first step.</summary>
        public bool QueryCanShowMenu()
        {
            return CanShowMenu();
        }

        /// <summary>The host's part of IContextMenu.QueryContextMenu, second step.</summary>
        public ContextMenuStrip QueryCreateMenu()
        {
            return CreateMenu();
        }
    }
}
