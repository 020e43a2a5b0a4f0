/*
 * Exposes application-wide services to the rest of the program: looking up a resource by key, and
 * dispatching an action that receives an IView, optionally with a window-creation flag and a
 * StorageItem.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using System;
using System.Windows;

namespace DorviVio.Windows.FileActivity.Interfaces
{
    public interface IApplication
    {
        object FindResource(Object resourceKey);

        void DispatchToView(Action<IView> action);
        void DispatchToView(bool isCreateWindow, Action<IView> action);
        void DispatchToView(bool isCreateWindow, StorageItem storageItem, Action<IView> action);
    }
}
