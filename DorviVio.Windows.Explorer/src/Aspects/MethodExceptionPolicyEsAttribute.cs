/*
 * Extends a base exception-policy aspect so that a SOAP handler exception shows its own
 * ErrorMessage, and so that the error dialog is queued on the WPF dispatcher. The dialog is owned
 * by the given window, or shown on the default desktop when there is none.
 */
using GalsaRio.Log;
using System;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;

namespace DorviVio.Windows.Explorer.Aspects
{
    [Serializable]
    public class MethodExceptionPolicyEsAttribute : GalsaRio.PostSharp.Aspects.MethodExceptionPolicyAttribute
    {
        #region protected methods

        protected override string GetExceptionMessage(Exception ex)
        {
            // Non-SOAP exceptions, and SOAP ones whose ErrorMessage is null, fall back to the base
            // class message.
            return (ex as SoapHandlerException)?.ErrorMessage ?? base.GetExceptionMessage(ex);
        }

        protected override void ShowExceptionMessageBox(Exception ex, System.Windows.Window window)
        {
            string msg;

            try
            {
                msg = GetExceptionMessage(ex);

                // InvokeAsync queues the dialog on the UI thread without waiting for it. If there
                // is no current application or dispatcher, nothing is shown.
                System.Windows.Application.Current?.Dispatcher?.InvokeAsync(() =>
                {
                    if (window != null)
                    {
                        System.Windows.MessageBox.Show(window, msg, MessageBoxEs.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(msg, MessageBoxEs.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
                    }
                });
            }
            catch (Exception e)
            {
                Logger.Error(e, "");
            }
        }

        #endregion
    }
}
