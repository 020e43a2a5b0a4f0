/*
 * Backs a window that lists track-changes activity rows in a filterable grid. The constructor
 * seeds a shared filter from an optional selected watch item and starts a first load. Each grid
 * filtering event updates that filter from the added and removed descriptors, turning typed names
 * into ids through the SOAP handlers, and then reloads. Loads go through the monitor API; a
 * success replaces MonitorActivities, while a SoapHandlerException shows a message box and sets
 * CloseTrigger. Columns are matched against localized resource strings, so grid column unique
 * names and filter members must equal those resource values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.EsTrackChanges;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Interfaces;
using GalsaRio.Common.Config;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using GalsaRio.PostSharp.Aspects;
using GalsaRio.Common;

namespace DorviVio.Windows.Explorer.ViewModel.QuickAccess;

[NotifyPropertyChanged]
[AddINotifyPropertyChangedInterface]
public partial class MonitorActivityWindowState 
 : IWaitableViewModel, ICancelableViewModel
{
    private readonly StorageSoapHandler _storageSoapHandler;
    private readonly TrackChangesSoapHandler _trackChangesSoapHandler;
    private readonly IMonitorApi _monitorApi;
    private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Counts overlapping loads rather than holding a flag, so the view stays busy until the last
    /// load ends.
    /// </summary>
    private int loadingCounter;
    private string fileName;
    /// <summary>
    /// These strings are looked up on every access, so they follow the resources that are current
    /// at that moment.
    /// </summary>
    private static string sStringMonitor => Application.Current.Resources["StringWatch"] as string;
    private static string sStringActivity => Application.Current.Resources["StringMonitorActivity"] as string;
    private static string sStringColumnName => Application.Current.Resources["StringName"] as string;
    private static string sStringColumnDrive => Application.Current.Resources["StringDrive"] as string;
    private static string sStringColumnAction => Application.Current.Resources["StringAction"] as string;
    private static string sStringColumnDriveName => Application.Current.Resources["StringDriveName"] as string;
    private static string sStringColumnCreatedAt => Application.Current.Resources["StringCreatedAt"] as string;
    private static string sStringColumnUsername => Application.Current.Resources["StringUsername"] as string;
    
    public string FileName
    {
        get => fileName;
        set => fileName = value;
    }

    [DoNotNotify]
    [IgnoreAutoChangeNotification]
    public string WindowTitle => $"{sStringMonitor} {sStringActivity}";
    public bool IsLoading
    {
        get => loadingCounter > 0;
        // Each true must be paired with a false. For example, two sets to true and one to false
        // leave the counter at 1, so IsLoading stays true. Interlocked updates keep the count
        // right when loads finish on different threads.
        set
        {
            if (value)
            {
                Interlocked.Increment(ref loadingCounter);
            }
            else
            {
                Interlocked.Decrement(ref loadingCounter);
            }
            
            // IsLoading is computed from the counter, so its change has to be signalled by hand.
            NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsLoading));
        }
    }
    public bool IsNotLoading => !IsLoading;
    /// <summary>
    /// Another name for IsLoading that shares the same counter.
    /// </summary>
    public bool IsLoadingFiles
    {
        get => IsLoading;
        set => IsLoading = value;
    }
    
    public ObservableCollection<TrackChangesActivityInfo> MonitorActivities { get; set; } = new();

    public ICommand FieldFilterEditorCreatedCommand { get; private set; }
    
    public ICommand FilteringCommand { get; private set; }

    public ICommand FilterOperatorsLoadingCommand { get; private set; }
    
    /// <summary>
    /// Holds the filter state built up across filtering events. Each event changes only the fields
    /// whose descriptors were added or removed, and the other fields keep their earlier values.
    /// </summary>
    private TrackChangesActivityFilterData filterData = new();
    /// <summary>
    /// Nothing in this class changes it, so every load sends the default sorting.
    /// </summary>
    private TrackChangesActivitySortingData sortingData = new();
    
    public IView View { get; set; }

    public bool CloseTrigger { get; set; }
    
    public MonitorActivityWindowState(
        TrackChangesSoapHandler trackChangesSoapHandler, 
        StorageSoapHandler storageSoapHandler,
        IMonitorApi monitorApi,
        IView view,
        WatchesItemEx selectedItem) 
    {
        _storageSoapHandler = storageSoapHandler;
        _trackChangesSoapHandler = trackChangesSoapHandler;
        _monitorApi = monitorApi;
        View = view;
        
        FieldFilterEditorCreatedCommand = new RelayCommand<EditorCreatedEventArgs>(FieldFilterEditorCreatedCommandExecute);
        FilteringCommand = new RelayCommand<GridViewFilteringEventArgs>(FilteringCommandExecute);
        FilterOperatorsLoadingCommand = new RelayCommand<FilterOperatorsLoadingEventArgs>(FilterOperatorsLoadingCommandExecute);
        
        // Uses the window title until a selected item supplies its own title.
        FileName = WindowTitle;

        if (selectedItem != null)
        {
            // Limits the first load to the activity of the selected watch's track item.
            filterData.DriveItemTrackId = selectedItem.TrackItem.TrackChangesItemId;
            FileName = selectedItem.Title;
        }
        
        // Initialize is async void, so the constructor returns before the first load finishes.
        Initialize();
        _monitorApi = monitorApi;
    }

    public void FieldFilterEditorCreatedCommandExecute(EditorCreatedEventArgs e)
    {
        
    }
    
    public void FilterOperatorsLoadingCommandExecute(FilterOperatorsLoadingEventArgs e)
    {
        var column = e.Column;
        var operators = e.AvailableOperators;
        // The Name column defaults to StartsWith, and the CreatedAt column defaults to a
        // greater-than/less-than pair that forms a date range.
        if (sStringColumnName.Equals(column.UniqueName))
        {
            e.DefaultOperator1 = FilterOperator.StartsWith;
        }

        if (sStringColumnDrive.Equals(column.UniqueName))
        {
            // Copies the operators to a list before removing them, because removing from the
            // collection while enumerating it would break the enumeration. Only IsEqualTo is left
            // for the Drive column.
            operators.Where(o => o != FilterOperator.IsEqualTo).ToList()
                .ForEach(o => operators.Remove(o));
        }

        if (sStringColumnCreatedAt.Equals(column.UniqueName))
        {
            e.DefaultOperator1 = FilterOperator.IsGreaterThan;
            e.DefaultOperator2 = FilterOperator.IsLessThan;
        }
    }
    
    [NoAutoLogging]
    public async void FilteringCommandExecute(GridViewFilteringEventArgs e)
    {
        // The event source is expected to be the RadGridView whose filters changed.
        var radGridView = e.Source as Telerik.Windows.Controls.RadGridView;
        var filterDescriptorCollection = radGridView!.FilterDescriptors;
        var created = e.Added;
        var removed = e.Removed;
        
        filterDescriptorCollection.SuspendNotifications();
    
        // Removed descriptors are handled before added ones. When one event replaces a filter, the
        // field ends up holding the new value.
        foreach (var filterToRemove in removed)
        {
            if (filterToRemove is FilterDescriptor filter)
            {
                // clear the filter values
                if (sStringColumnName.Equals(filter.Member))
                {
                    filterData.DriveItemId = null;
                }
                if (sStringColumnAction.Equals(filter.Member))
                {
                    filterData.Action = null;
                }
                if (sStringColumnDriveName.Equals(filter.Member))
                {
                    filterData.DriveId = null;
                }
                if (sStringColumnCreatedAt.Equals(filter.Member))
                {
                    // A greater-than operator maps to the lower bound and a less-than operator to
                    // the upper bound. Other operators on this column are ignored.
                    if (filter.Operator == FilterOperator.IsGreaterThan)
                    {
                        filterData.DateFrom = null;
                    }
                    else if (filter.Operator == FilterOperator.IsLessThan)
                    {
                        filterData.DateTo = null;
                    }
                }
                if (sStringColumnUsername.Equals(filter.Member))
                {
                    filterData.UserId = null;
                }
            }
        }
        
        foreach (var filter in created)
        {
            if (filter is FilterDescriptor filterCreated)
            {
                // fill in the blanks
                if (sStringColumnName.Equals(filterCreated.Member))
                {
                    var name = filterCreated.Value as string;
                    // The name becomes an id only when a loaded row has exactly that name. The id
                    // then comes from the first drive item the lookup returns; otherwise
                    // DriveItemId keeps its previous value.
                    var existingName = MonitorActivities.FirstOrDefault(a => a.Name.Equals(name));
                    if (existingName != null)
                    {
                        var driveItem =
                            _trackChangesSoapHandler.GetTrackChangesActivityDriveItems(name, null)?[0];
                        filterData.DriveItemId = driveItem.Id;
                    }
                }
                if (sStringColumnAction.Equals(filterCreated.Member))
                {
                    // If the value is not a TrackChangesItemAction, the cast gives null and the
                    // action filter is cleared.
                    filterData.Action = filterCreated.Value as TrackChangesItemAction?;
                }
                if (sStringColumnDriveName.Equals(filterCreated.Member))
                {
                    // get id from name
                    var storageSettingsDto = _storageSoapHandler.GetStorageSettings((string)filterCreated.Value);
                    var driveId = storageSettingsDto.Id;
                    filterData.DriveId = driveId;
                }
                if (sStringColumnCreatedAt.Equals(filterCreated.Member))
                {
                    if (filterCreated.Operator == FilterOperator.IsGreaterThan)
                    {
                        filterData.DateFrom = filterCreated.Value as DateTime?;
                    }
                    else if (filterCreated.Operator == FilterOperator.IsLessThan)
                    {
                        filterData.DateTo = filterCreated.Value as DateTime?;
                    }
                }
                if (sStringColumnUsername.Equals(filterCreated.Member))
                {
                    // Takes the first user that matches. When none is found, UserId keeps its
                    // previous value.
                    var foundUsers = _trackChangesSoapHandler.GetTrackChangesActivityUsers(filterCreated.Value as string);
                    if (foundUsers != null && foundUsers.Count > 0)
                    {
                        var user = foundUsers[0];
                        filterData.UserId = user.Id;
                    }
                }
            }
        }
        
        // Reloads with the whole accumulated filter, not only the change from this event.
        await LoadMonitorActivities(filterData, sortingData);
    }
    
    [AsyncCall, SingleInstance, LogException]
    public async Task LoadMonitorActivities(TrackChangesActivityFilterData filterData, TrackChangesActivitySortingData sortingData)
    {
        _ = SettingsBase<Configuration>.Instance;
        var exceptionMessage = string.Empty;
        
        IEnumerable<TrackChangesActivityInfo> trackChangesActivityInfos = null;
        // Only page 0 is ever requested here.
        var page = 0;

        // Only SoapHandlerException is caught here; other exceptions leave the method.
        try
        {
            var soapResult = await _monitorApi.GetMonitorActivity(filterData, sortingData, page);
            trackChangesActivityInfos = soapResult.Result;
        }
        catch (SoapHandlerException e)
        {
            exceptionMessage = e.Message;
        }

        // The error path is chosen by a non-empty message, not by a separate failure flag.
        if (!string.IsNullOrEmpty(exceptionMessage))
        {
            Logger.Warn($"Error loading {sStringActivity}:\n {{0}}", exceptionMessage);
            View.ShowMessageBox(exceptionMessage, MessageBoxButton.OK,
                MessageBoxImage.Hand);
            // Tells the view through CloseTrigger that the window should close after the failed
            // load.
            CloseTrigger = true;
        }
        else
        {
            // Each load replaces the rows from earlier loads.
            MonitorActivities.Clear();
            // Rows are added one at a time so the observable collection raises a change for each
            // one.
            trackChangesActivityInfos.ForEach(a =>
            {
                MonitorActivities.Add(a);
            });
        }
    }
 
    /// <summary>
    /// First load when the window opens, with the filter the constructor seeded.
    /// </summary>
    private async void Initialize() => await LoadMonitorActivities(filterData, sortingData);

    /// <summary>
    /// Cancelling is always allowed.
    /// </summary>
    public bool IsCanCancel() => true;
}
