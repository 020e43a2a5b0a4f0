using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Handler;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Messages;
using MvvmLight.Messaging;
using Microsoft.Win32;
using NLog;

using _ViewModel = DorviVio.Windows.Explorer.ViewModel.Main;
using _FileActivity = DorviVio.Windows.FileActivity.ViewModel.Main;
using _Handler = DorviVio.Windows.Explorer.Handler;
using _SoapResult = DorviVio.Windows.Common.SoapResults;
using _Dlg = DorviVio.Windows.Common.Dialog;
using _FileActivityHandler = DorviVio.Windows.FileActivity.Handler;
using _FileActivityDialog = DorviVio.Windows.FileActivity.Dialog;
using _Messenger = DorviVio.Windows.FileActivity.Messenger;

using _Comm = DorviVio.Windows.FileActivity.Communication;
using _Interface = DorviVio.Windows.Explorer.Interfaces;

using System.Windows.Threading;
using _Data = DorviVio.Windows.Common.Data;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Holds the dependencies for checking out a file; the base class receives the waitable view
    /// model so the command can show a busy state while it runs.
    /// </summary>
    public class CheckOutFileCommand : WaitableViewModelCommand
    {
        #region Fields

        private Dispatcher _dispatcher;
        private IDriveFilesApi _driveFilesApi;
        private IDbContextHelper _dbContextHelper;
        private IMessenger _messenger;
        private static Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructor
        /// <summary>
        /// The dispatcher, API client, database helper and messenger are stored as given; no null
        /// checks are made here.
        /// </summary>
        public CheckOutFileCommand(Dispatcher dispatcher, IDriveFilesApi driveFilesApi, IDbContextHelper dbContextHelper, IMessenger messenger, _Interface.IWaitableViewModel filesWaitable) : base(filesWaitable)
        {
            _dispatcher = dispatcher;
            _driveFilesApi = driveFilesApi;
            _dbContextHelper = dbContextHelper;
            _messenger = messenger;
        }
        #endregion
    }
}
