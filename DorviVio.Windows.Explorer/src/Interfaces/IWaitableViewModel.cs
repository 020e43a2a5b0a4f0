/*
 * Defines three view-model contracts: a cancel command with a queue of messages and a current
 * message, a waitable command with property-change notification, and a command that commits an
 * edit.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using DorviVio.Windows.Common.EsShare2;
using GalsaRio.Common.Wpf.Interfaces;

namespace DorviVio.Windows.Explorer.Interfaces;

public interface ICancelableViewModel
{
    #region Public Methods

    ICommand CancelCommand { get; }


    public ObservableCollection<string> MessageQueue { get; set; }

    public string? Message { get; set; }
    #endregion
}

#region Public Interfaces

public interface IWaitableViewModel : INotifyPropertyChanged
{
    #region Public Methods

    /// <summary>
    /// Unlike the other commands, this one has a setter.
    /// </summary>
    ICommand WaitCommand { get; set; }

    #endregion
}

public interface ICancelableEditViewModel
{
    #region Public Methods

    ICommand EditCommitCommand { get; }

    #endregion
}

#endregion
