/*
 * Converter that picks one of five brushes, set from outside, to show a file activity's status. It
 * follows network availability through the default messenger: the constructor registers for
 * status-change messages, then sends a request carrying the same handler, and the handler stores
 * the result for later conversions. Brush choice tests offline, queued, processing and completed
 * in that order and falls back to the failed brush.
 */
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Preview;
using GalsaRio.Common.Messages;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using static DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityItem;


namespace DorviVio.Windows.Explorer.Converters;

public class FileActivityStatusConverter : IValueConverter
{
    public Brush ProcessingBrush { get; set; }
    public Brush QueuedBrush { get; set; }
    public Brush CompletedBrush { get; set; }
    public Brush FailedBrush { get; set; }
    public Brush OfflineBrush { get; set; }

    /// <summary>
    /// False until a network status message sets it, so before then queued items that cannot start
    /// offline show the offline brush.
    /// </summary>
    private bool IsOnline { get; set; }

    public FileActivityStatusConverter()
    { 
        Messenger.Default.Register<NetworkStatusChangedMessage>(this, NetworkStatusChangedMessageHandler);
        Messenger.Default.Send(new GetNetworkStatusMessage(NetworkStatusChangedMessageHandler));
    }

    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        var statusData = value as DorviVio.Windows.FileActivity.ViewModel.FileActivity.FileActivityStatusData;
        // Any value that isn't FileActivityStatusData, including null, gives null rather than a
        // brush.
        if (statusData == null)
        {
            return null;
        }

        return SelectBrush(statusData);
    }

    public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    private Brush SelectBrush(FileActivityStatusData statusData)
    {
        // Builds a throwaway item only to reuse its status flags and failed-attempt count; other
        // fields keep their defaults.
        var item = new FileActivityItem
        {
            Status = statusData.Status,
            IsCanStartOffline = statusData.IsCanStartOffline,
            FailedAttempts = statusData.FailedAttempts
        };

        // Offline is checked before queued: a queued item that cannot start offline while the
        // network is down gets the offline brush.
        if (item.IsQueue && !item.IsCanStartOffline && !IsOnline)
        {
            return OfflineBrush;
        }

        // Retrying items count as queued through five failed attempts; for example, FailedAttempts
        // 6 with only the retrying flag set passes every check below and ends at the failed brush.
        if (item.IsQueue || item.IsOperationQueue || (item.IsRetrying && item.FailedAttempts <= 5))
        {
            return QueuedBrush;
        }

        if (item.IsProgress)
        {
            return ProcessingBrush;
        }

        if (item.IsCompleted)
        {
            return CompletedBrush;
        }

        // Any status not matched above also gets the failed brush.
        return FailedBrush;
    }

    private void NetworkStatusChangedMessageHandler(NetworkStatusChangedMessage message)
    {
        IsOnline = message.IsAvailable;
    }
}
