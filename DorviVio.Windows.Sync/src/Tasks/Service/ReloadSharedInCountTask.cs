/*
 * Fetches the items shared with the user and stores their count in the user settings. It then
 * tells listeners, through the messenger, whether shared-in content should be visible.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Attributes;
using GalsaRio.Common.Config;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;


namespace DorviVio.Windows.Sync.Tasks.Service
{
    [Priority(Priority = Priority.High)]
    public class ReloadSharedInCountTask : FileActivityTask
    {
        IShareApi _shareApi;
        private readonly IMessenger _messenger;

        public ReloadSharedInCountTask(FileActivityItem item, IShareApi shareApi, IMessenger messenger) : base(item)
        {
            _shareApi = shareApi;
            _messenger = messenger;
        }

        /// <summary>
        /// Waits for the call, so any error other than SoapHandlerException, which is only logged
        /// here, reaches ProcessMain and fails the item.
        /// </summary>
        protected override void Process()
        {
            try
            {
                // GetAwaiter().GetResult() rethrows the call's error unwrapped, so the catch below
                // still sees a SoapHandlerException.
                GetFileListSoapResult result = _shareApi.GetSharedIn().GetAwaiter().GetResult();
                // A failed call or a null result changes nothing and sends no message.
                if (result.IsSuccess && result.Result != null)
                {
                    int count = result.Result.Count;

                    Configuration userCfg = SettingsBase<Configuration>.Instance;
                    // Without a configuration the count is not saved, but the message below is
                    // still sent.
                    if (userCfg != null)
                    {
                        userCfg.UserSettings.SharedInItemsCount = count;
                        // Saved right away, so the stored count matches the result just read.
                        Configuration.Save();
                    }

                    // Visible only with at least one shared item; a count of 0 hides it.
                    _messenger.Send(new UpdateSharedInVisibilityMessage()
                    {
                        IsVisible = count > 0
                    });
                }
            }
            catch (SoapHandlerException shEx)
            {
                Logger.Error(shEx, "");
            }

        }
    }
}
