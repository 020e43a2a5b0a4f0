/*
 * Opens one trace window per drive and feeds trace results into the shared data provider. The
 * constructor subscribes to two messages: a start reuses or creates the drive's window controller,
 * registers a new empty drive tree, shows the window and sends StartDriveSyncTraceMessage. Result
 * messages go straight to ProcessFolder. Closing a window drops its controller, so the next start
 * creates a new one.
 */
using Autofac;
using DorviVio.Desktop.UI.Support.Entity;
using DorviVio.Desktop.UI.Support.Message;
using DorviVio.Desktop.UI.Support.Provider;
using DorviVio.Desktop.UI.Support.WindowController;
using Microsoft.Extensions.Logging;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;

namespace DorviVio.Desktop.UI.Support.Service
{
    #region SyncTraceService
    public class SyncTraceService
    {

        /// <summary>
        /// Controllers keyed by drive Id; an entry lasts from first start until its window closes.
        /// </summary>
        private Dictionary<string, SyncTraceWindowController> syncTraceWindows = 
            new Dictionary<string, SyncTraceWindowController>();
        private IMessenger _messenger;
        private ILifetimeScope _resolver;
        private SyncTraceDataProvider _dataProvider;

        public SyncTraceService(SyncTraceDataProvider dataProvider, IMessenger messenger, ILifetimeScope resolver)
        {
            _dataProvider = dataProvider;
            _messenger = messenger;
            _resolver = resolver;

            _messenger.Register<StartSyncTraceMessage>(this, StartSyncTraceMessageHandler);
            _messenger.Register<DriveSyncTraceResultMessage>(this, DriveSyncTraceResultMessageHandler);
        }

        private void DriveSyncTraceResultMessageHandler(DriveSyncTraceResultMessage message)
        {
            _dataProvider.ProcessFolder(message.DriveId, message.Folder);
        }

        private void StartSyncTraceMessageHandler(StartSyncTraceMessage message)
        {
            var driveId = message.Drive.Id;
            
            SyncTraceWindowController windowController;

            if (syncTraceWindows.ContainsKey(driveId))
            {
                windowController = syncTraceWindows[driveId];
            }
            else
            {
                // The typed parameter fills the controller's DriveEntity constructor argument with
                // this drive.
                windowController = _resolver.Resolve<SyncTraceWindowController>(
                    new TypedParameter(typeof(DriveEntity), message.Drive)
                    );

                var window = windowController.CreateWindow();

                // remove syncTraceWindowDict entry after closing window
                // needed to reopen synctracewindow in the case of an manual user close
                window.Tag = driveId;

                window.Closed += Window_Closed;

                syncTraceWindows.Add(driveId, windowController);
            }
            
            // build Drive entity
            var driveDataEntity = new DriveDataEntity
            {
                Drive = message.Drive,
                Name = message.Drive.Name
            };

            // register drive
            _dataProvider.AddDrive(driveDataEntity);

            // The drive's tree was just replaced by an empty root, so each start begins over; the
            // start message follows AddDrive because results for unregistered drives are ignored.
            windowController.ShowWindow();

            // Start Sync
            _messenger.Send(new StartDriveSyncTraceMessage(driveId));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            (sender as System.Windows.Window).Closed -= Window_Closed;
            
            // An empty or missing Tag leaves the dictionary unchanged.
            var driveId = (sender as System.Windows.Window).Tag?.ToString();
            if(!string.IsNullOrEmpty(driveId))
            {
                syncTraceWindows.Remove(driveId);
            }
        }
    } 
    #endregion
}
