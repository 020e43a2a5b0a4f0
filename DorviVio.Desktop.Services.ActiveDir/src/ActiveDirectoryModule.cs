/*
 * Registers a single shared provider that reports the machine's Active Directory state to the
 * desktop app. When the provider is built, it subscribes to auth API state messages. On a LoggedIn
 * message, and only on a domain-joined machine, it stores the current domain name, the directory
 * entry name and the Windows account name once. These stored values feed the username properties.
 * Join status is looked up through the Windows API once and then cached. SSO availability and the
 * live domain check are worked out on each call.
 */
using System;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Authentication;
using System.Security.Principal;
using Autofac;
using DorviVio.Desktop.ApiClient.Message;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Model;
using GalsaRio.Common;
using Microsoft.Extensions.Logging;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Desktop.Services.ActiveDirectory
{
	public class ActiveDirectoryModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			// One instance per container means the stored login fields and the cached join status
			// are shared by every consumer, and the messenger holds a single subscription.
			builder.RegisterType<AdConnectionStatusProvider>()
				.As<IAdConnectionStatusProvider>()
				.SingleInstance();
		}
	}

	public class AdConnectionStatusProvider : IAdConnectionStatusProvider
	{
		public AdConnectionStatusProvider(IMessenger messenger, ILogger<AdConnectionStatusProvider> logger)
		{
			_messenger = messenger;
			_logger = logger;

			// Only LoggedIn messages sent after this instance is first resolved are received.
			_messenger.Register<AuthApiStateChangedMessage>(this, Receive);
		}

		/// <summary>
		/// Empty until SaveCurrentLoginInfo succeeds after the auth API reports LoggedIn, so callers
		/// can see null before that.
		/// </summary>
		public string? CurrentDomainUsername => fCurrentDomainUsername;

		public string? FqdnUsername =>
			string.IsNullOrEmpty(fCurrentDomainUsername) || string.IsNullOrEmpty(fCurrentDomainName)
				? null
				: $"{(fCurrentDomainUsername.Split('\\') is string[] parts && parts.Length > 1 ? parts[1] : fCurrentDomainUsername)}@{fCurrentDomainName}";

		public bool IsSsoAvailable
		{
			get
			{
				var joined = IsJoined();
				// A local-account session reports the machine name as its domain, so a match means
				// the login is not a domain login. ToUpper makes the comparison ignore case.
				var domainSession = (!Environment.MachineName.ToUpper().Equals(Environment.UserDomainName.ToUpper()));
				return joined && domainSession;
			}
		}

		public AdConnectionStatus IsConnectionAlive()
		{
			AdConnectionStatus result = AdConnectionStatus.Error;
			try
			{
				Domain domain = Domain.GetCurrentDomain();
				_logger.LogDebug("AD connected - {0}", domain.Name);
				result = AdConnectionStatus.Success;
			}
			catch (Exception ex)
			{
				_logger.LogError("AD connection error - {0}: {1}", ex.GetType().Name, ex.Message);
				// Authentication failures map to InvalidUserOrPassword; every other failure, including no
				// reachable domain, counts as Error.
				result = ex is AuthenticationException
					? AdConnectionStatus.InvalidUserOrPassword
					: AdConnectionStatus.Error;
			}
			return result;
		}

		public bool IsJoined()
		{
			// The result is cached after the first call, including a false from a failure. A later
			// domain join is not seen by this instance.
			if (!_isJoined.HasValue)
			{
				try
				{
					WinApiProvider.NetJoinStatus status = WinApiProvider.NetJoinStatus.NetSetupUnknownStatus;
					IntPtr pInfo = IntPtr.Zero;
					int result = WinApiProvider.NetGetJoinInformation(null, ref pInfo, ref status);
					_logger.LogDebug("Join information: Result - {0}, Domain - {1}, Status = {2}", result, pInfo, status);
					// The buffer comes from the API and must be freed with NetApiBufferFree. Only
					// the status is used.
					if (pInfo != IntPtr.Zero)
						WinApiProvider.NetApiBufferFree(pInfo);
					// A nonzero result, a workgroup status or an unjoined status all give false.
					_isJoined = result == 0 && status == WinApiProvider.NetJoinStatus.NetSetupDomainName;
				}
				catch (Exception ex)
				{
					_logger.LogError("AD connection error - {0}: {1}", ex.GetType().Name, ex.Message);
					_isJoined = false;
				}
			}
			return _isJoined.Value;
		}

		private void SaveCurrentLoginInfo()
		{
			// Runs once: after a username is stored, later LoggedIn messages do not refresh it.
			if(IsJoined() && string.IsNullOrEmpty(CurrentDomainUsername))
			{
				try
				{
					Domain domain = Domain.GetCurrentDomain();
					fCurrentDomainName = domain.Name;
					fCurrentDomainEntry = domain.GetDirectoryEntry().Name;
					WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
					fCurrentDomainUsername = windowsIdentity.Name;

					_logger.LogInformation("{0}, {1}, {2}", fCurrentDomainName, fCurrentDomainEntry, fCurrentDomainUsername);
				}
				catch (Exception ex)
				{
					// The username is assigned last, so any failure leaves it empty and the next
					// LoggedIn message tries again.
					_logger.LogError("AD connection error - {0}: {1}", ex.GetType().Name, ex.Message);
				}
			}
		}

		public void Receive(AuthApiStateChangedMessage message)
		{
			if (message is not null && message.Status == ApiClient.Model.Api.ApiConnectionStatus.LoggedIn)
			{
				SaveCurrentLoginInfo();
			}
		}
		private readonly IMessenger _messenger;
		private readonly ILogger<AdConnectionStatusProvider> _logger;
		private bool? _isJoined;
		private string? fCurrentDomainName;
		private string? fCurrentDomainEntry;
		private string? fCurrentDomainUsername;
	}
}
