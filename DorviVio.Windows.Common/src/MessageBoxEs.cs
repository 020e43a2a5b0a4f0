/*
 * Wraps WinForms MessageBox so every box uses the shared Title caption. The overloads fill in the
 * Information icon, an OK button and no owner as defaults, and funnel into two core Show methods,
 * one with MessageBoxOptions and one without. The InvokeShow extension methods marshal a box onto
 * a form's UI thread and drop a request while that form already has one open.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorviVio.Windows.Common
{
    public static class MessageBoxEs
    {
        public static string Title = "";
        /// <summary>
        /// Used as a set of forms that have a box open; the stored objects are never read.
        /// </summary>
        private static Dictionary<Form, object> isMessageBoxShown = new Dictionary<Form, object>();

        public static void Show(string message)
        {
            Show(message, MessageBoxIcon.Information, null);
        }

        public static void Show(string message, IWin32Window owner)
        {
            Show(message, MessageBoxIcon.Information, owner);
        }

        public static void Show(string message, MessageBoxIcon icon)
        {
            Show(message, icon, null);
        }

        public static void Show(string message, MessageBoxIcon icon, IWin32Window owner)
        {
            Show(message, icon, MessageBoxButtons.OK, owner);
        }

        public static void Show(string message, MessageBoxIcon icon, MessageBoxOptions options)
        {
            Show(message, icon, options, null);
        }

        public static void Show(string message, MessageBoxIcon icon, MessageBoxOptions options, IWin32Window owner)
        {
            Show(message, icon, MessageBoxButtons.OK, options, owner);
        }

        public static DialogResult Show(string message, MessageBoxIcon icon, MessageBoxButtons buttons, IWin32Window owner)
        {
            // A null owner selects the MessageBox overload that takes no owner.
            if (owner != null)
            {
                return MessageBox.Show(owner, message, Title, buttons, icon);
            }
            else
            {
                return MessageBox.Show(message, Title, buttons, icon);
            }
        }

        public static DialogResult Show(string message, MessageBoxIcon icon,
            MessageBoxButtons buttons, MessageBoxOptions options, IWin32Window owner)
        {
            if (owner != null)
            {
                // The default button is always the first one.
                return MessageBox.Show(owner, message, Title, buttons, icon, MessageBoxDefaultButton.Button1, options);
            }
            else
            {
                return MessageBox.Show(message, Title, buttons, icon, MessageBoxDefaultButton.Button1, options);
            }
        }

        public static void InvokeShow(this Form frm, string message)
        {
            InvokeShow(frm, message, MessageBoxIcon.Asterisk);
        }

        public static void InvokeShow(this Form frm, string message, MessageBoxIcon icon)
        {
            // Checked before marshalling and again when the marshalled call re-enters on the UI
            // thread. A second request for the same form, for example from a message handled while
            // the modal box runs, returns without showing anything.
            if (isMessageBoxShown.ContainsKey(frm))
            {
                return;
            }

            if (frm.InvokeRequired)
            {
                // Invoke blocks the calling thread until the user dismisses the box.
                frm.Invoke(new System.Action<Form, string, MessageBoxIcon>(InvokeShow), frm, message, icon);
                return;
            }

            isMessageBoxShown[frm] = new object();
            try
            {
                Show(message, icon);
            }
            finally
            {
                isMessageBoxShown.Remove(frm);
            }
        }
    }
}
