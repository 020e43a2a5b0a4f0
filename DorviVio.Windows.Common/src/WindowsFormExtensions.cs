/*
 * Brings a form to the front, switching to its UI thread when needed.
 */
using System;
using System.Windows.Forms;

namespace DorviVio.Windows.Common
{
  public static class WindowsFormExtensions
  {
    public static void BringToUser(this Form frm)
    {
      if (frm.InvokeRequired)
      {
        frm.Invoke(new Action<Form>(BringToUser), frm);
        return;
      }
      frm.TopMost = true;
      // Lets the topmost change take effect before it is cleared.
      Application.DoEvents();
      frm.TopMost = false;
    }
  }
}
