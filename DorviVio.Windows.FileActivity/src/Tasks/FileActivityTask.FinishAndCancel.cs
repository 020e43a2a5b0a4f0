/*
 * Handles cancellation of a file activity task. When its item reports a cancel request, the task
 * marks the item Cancelled and then calls the finish hook. That hook is virtual and empty here, so
 * any finishing work must come from a subclass override.
 */
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.FileActivity.Enums;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Messages;
using DorviVio.Windows.FileActivity.Repository;
using DorviVio.Windows.FileActivity.Util;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileWatch;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Common.Json;
using GalsaRio.Common.Serialization;
using GalsaRio.PostSharp.Aspects;
using MvvmLight.Messaging;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System.IO;
using System.Net.Http;
using System.Windows;
using FileMode = System.IO.FileMode;
using FileShare = System.IO.FileShare;
using SystemIO = System.IO;

namespace DorviVio.Windows.FileActivity.Tasks
{
    public abstract partial class FileActivityTask
    {
        [MethodExceptionPolicy]
        protected virtual void InvokeFinished()
        {
        }

        [MethodExceptionPolicy]
        void Item_CancelRequested(FileActivityItem item)
        {
            // The status is set before InvokeFinished is called, so an override already sees the
            // item as Cancelled when it runs.
            Item.Status = FileActivityStatus.Cancelled;
            InvokeFinished();
        }

    }
}
