/*
 * Holds the private state of a partial view-model that reports validation errors and supports
 * waiting and cancelling: thirteen command slots, three flags, a query string, an identifier, a
 * user list and a view reference.
 */
using DorviVio.Desktop.ApiClient.OpenApi.Model;
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    public partial class CreateShareWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel, ICancelableEditViewModel
    {

        #region Properties

        /// <summary>
        /// None of these command fields has an initializer, so each stays null until assigned.
        /// </summary>
        private ICommand Command1;
        private ICommand Command2;
        private ICommand Command3;
        private ICommand Command4;
        private ICommand Command5;
        private ICommand Command6;
        private ICommand Command7;
        private ICommand Command8;
        private ICommand Command9;
        private ICommand Command10;
        private ICommand Command11;
        private ICommand Command12;
        private ICommand Command13;

        private string _autoCompleteQuery;
        private bool Flag1;
        private bool Flag2;
        private bool Flag3;
        /// <summary>
        /// Holds Guid.Empty until assigned.
        /// </summary>
        private Guid Identifier;
        /// <summary>
        /// An ObservableCollection raises change notifications on add and remove.
        /// </summary>
        private ObservableCollection<UserItem> Items;
        /// <summary>
        /// Protected so derived classes can set it; it starts false.
        /// </summary>
        protected bool hasErrors = false;
        private Interfaces.IView View2;

        #endregion
    }
}
