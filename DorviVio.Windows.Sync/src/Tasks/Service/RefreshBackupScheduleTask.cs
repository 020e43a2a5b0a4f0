/*
 * Keeps the timer named BackupTimer in step with the backup service's schedule. Each run refreshes
 * the backup state and shows in the item's title either the next run or the reason there is none.
 * The timer is reprogrammed only when the next run time differs from the one held before the
 * refresh. If backups are unsupported or no folders are configured, the timer is stopped. Any
 * exception is logged and shown as the item's warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Microsoft.Extensions.Logging;
using DorviVio.Windows.Common.Backups;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.Wpf.ViewModel;
using DorviVio.Windows.FileActivity;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Attributes;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks.Backup;

namespace DorviVio.Windows.Sync.Tasks.Service
{
	
	[Priority(Priority = Priority.High)]
	public class RefreshBackupScheduleTask : FileActivityTask
	{
		private ILogger<RefreshBackupScheduleTask> _logger;
		private BackupService _backupService;
		private ShareSoapHandler _shareSoapHandler;
		private ITimer _backupTimer;

		public RefreshBackupScheduleTask(FileActivityItem item, BackupService backupService, ShareSoapHandler shareSoapHandler, ILogger<RefreshBackupScheduleTask> logger, ILifetimeScope resolver) : base(item)
		{
			_backupService = backupService;
			_shareSoapHandler = shareSoapHandler;
			_logger = logger;

			_backupTimer = resolver.ResolveNamed<ITimer>("BackupTimer");
		}

		protected override void Process()
		{
			try
			{
				if(!_shareSoapHandler.IsSupportBackups)
				{
					_logger.LogDebug("Backup feature not supported!");
					Item.StorageItem.Title = "Backup feature not supported.";
					_backupTimer.Stop();
					return;
				}

				UserBackupSchedule backupServiceSchedule = _backupService.Schedule;
				// Taken before the refresh for comparison. With no schedule it is
				// DateTime.MinValue, so the first schedule found always counts as changed.
				DateTime oldSchedule = (backupServiceSchedule?.NextRun ?? _backupService.Schedule?.StartDate)?.ToLocalTime() ?? DateTime.MinValue;

				// If the refresh fails but a schedule and folders exist, the task goes on with the
				// current values. A missing schedule returns without stopping the timer.
				if(!_backupService.RefreshBackupState())
				{
					if(_backupService.Schedule == null)
					{
						_logger.LogDebug("Backup schedule not defined.");
						Item.StorageItem.Title = "No backup schedule configured.";
						return;
					}

					if(_backupService.AdminFolders.Count == 0 && _backupService.UserFolders.Count == 0)
					{
						_logger.LogDebug("No paths for backup configured!");
						Item.StorageItem.Title = "No folders to backup configured.";

						_backupTimer.Stop();

						return;
					}
				}

				List<string> paths = new List<string>();
				_backupService.AdminFolders.ToList().ForEach(f => paths.Add(f.FileName));
				_backupService.UserFolders.ToList().ForEach(f => paths.Add(f.FileName));

				DateTime nextSchedule = (_backupService.Schedule.NextRun ?? _backupService.Schedule.StartDate).ToLocalTime();
				DateTime on = DateTime.Now;

				// Negative when the next run is already past.
				TimeSpan timeSpan = nextSchedule - on;

				_logger.LogDebug($"Backup NextRun: {nextSchedule.ToString("g")}, Now: {on.ToString("g")}, Delay: {timeSpan}.");

				_logger.LogDebug("Backup Paths:");
				paths.ForEach(p => LogBackupPath(p));

				Item.StorageItem.Title = "Next schedule - " + nextSchedule.ToString("g");

				if(oldSchedule != nextSchedule)
				{
					_logger.LogDebug($"Backup schedule changed, updating: previous - {oldSchedule}, new - {nextSchedule}");

					// Restart is called while Interval holds the delay; for example, a next run of
					// 14:00 at 12:30 gives 1:30. Afterwards Interval is left at 365 days.
					_backupTimer.Interval = timeSpan;
					_backupTimer.Restart();
					_backupTimer.Interval = TimeSpan.FromDays(365);
				}
			}
			catch(Exception ex)
			{
				_logger.LogWarning(ex, "");
				Item.WarningMessage = ex.Message;
			}
		}

		private void LogBackupPath(string p)
		{
			_logger.LogDebug(" - " + p);
		}
	}
}
