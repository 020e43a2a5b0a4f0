/*
 * Provides debug-only commands for the main window that trigger sample UI. The constructor builds
 * every command once and exposes it through a get-only property. The message-box command calls the
 * view directly. The toast, update and notification commands post messages through the messenger
 * for whichever listeners show them. IsSyncTrackDifference is a standalone flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Contexts;
using System.Windows.Input;
using Autofac;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Desktop.ApiClient;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Explorer.Commands.Main.Debug;
using DorviVio.Windows.Explorer.Interfaces;
using GalsaRio.Common;
using GalsaRio.Common.Wpf.Commands;
using GalaSoft.MvvmLight.Messaging;
using GalsaRio.Common.Models;
using GalsaRio.Common.Wpf;
using DorviVio.Windows.LocalStore;
using PostSharp.Patterns.Model;
using PropertyChanged;
using NotificationMessage = DorviVio.Windows.Common.Messages.NotificationMessage;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    /// <summary>
    /// These attributes weave change notification into the class, so setting IsSyncTrackDifference
    /// from a binding raises PropertyChanged.
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
	public class MainWindowDebugState
	{
		#region Private Members

		private IView _view;
		private IWaitableViewModel _viewModel;

		private IMessenger _messenger;

		#endregion

		public MainWindowDebugState(IView view, IWaitableViewModel viewModel, IMessenger messenger, ILifetimeScope resolver)
		{
			_view = view;
			_viewModel = viewModel;
			_messenger = messenger;

			// Only GenerateFilesCommand receives the waitable view model; the others wrap private
			// methods of this class.
			GenerateFilesCommand = new GenerateFilesCommand(viewModel);
			ShowMessageBoxCommand = new DelegateCommand(ShowMessageBox);
			ShowSimpleToastCommand = new DelegateCommand(ShowSimpleToast);
			ShowUpdateToastCommand = new DelegateCommand(ShowUpdateToast);
			SendNotificationCommand = new DelegateCommand(SendNotification);
		}

		#region Public Properties

		public bool IsSyncTrackDifference { get; set; } = false;

		public ICommand GenerateFilesCommand { get; }

		public ICommand ShowMessageBoxCommand { get; }

		public ICommand ShowSimpleToastCommand { get; }

		public ICommand ShowUpdateToastCommand { get; }

		public ICommand SendNotificationCommand { get; }

		private void ShowUpdateToast()
		{
			var currentVersion = DorviVio.Windows.Common.Constants.APP_VERSION;
			var newVersion = new Version(currentVersion.Major + 1, currentVersion.Minor, currentVersion.Build, currentVersion.Revision); // increase major by 1

			_messenger.Send(new Sync.Messages.UpdateAvailableMessage(newVersion, "https://domain.tld/some/long/url/here", "Release notes:\n- Added feature 1\n- Fixed bug 2\n- Improved function 3\n- Added feature 1\n- Fixed bug 2\n- Improved function 3\n- Added feature 1\n- Fixed bug 2\n- Improved function 3"));
		}

		private void ShowSimpleToast()
		{
			var notificationModel = new NotificationModel()
			{
				Title = "Test toast title",
				Content = "Some longer message text for notification.\n\nHere is new line testing.\nThere also should be Dismiss button.",
				IsShowDismiss = true,
				Actions = new List<NotificationActionModel>() {
					new NotificationActionModel
					{
						Title = "Button",
						Action = "buttonAction",
						ImageUri = System.IO.Path.Combine(GalsaRio.Common.Constants.ProfileImagesPath, "download.png")
					}
				}
			};

			// Sent at Info level with the full model, so listeners get the title, body, dismiss
			// flag and one action.
			_messenger.Send(new NotificationMessage(NotificationLevel.Info, notificationModel));
		}

		private void ShowMessageBox()
		{
			_view.ShowMessageBox("Hello, there!");
		}

		private void SendNotification()
		{
			// Sent at Error level with plain text and no model, so no actions or dismiss flag are
			// attached.
			_messenger.Send(new NotificationMessage(NotificationLevel.Error, "There is error message text should be show here!"));
		}

		#endregion

	}
}
