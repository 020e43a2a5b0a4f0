using System;
using System.Linq;
using System.Windows.Input;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.Windows;

namespace DorviVio.Windows.Explorer.Commands.CreateShare
{
    /// <summary>
    /// Makes an external recipient group of the share window's external recipients (in the create
    /// group window); the new group is then added to the share as a recipient.
    /// </summary>
    public class ShowCreateExternalRecipientGroupCommand : ICommand
    {
        private readonly CreateShareWindowState _state;

        public ShowCreateExternalRecipientGroupCommand(CreateShareWindowState state)
        {
            _state = state;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var externalRecipients = _state.Recipients
                .Where(r => r.User.IsExternal && !r.User.IsGroup)
                .Select(r => new ExternalRecipient
                {
                    RecipientId = r.User.UserId,
                    RecipientType = r.User.RecipientType,
                    Fullname = r.User.FullName,
                    Email = r.User.Email,
                    Mobile = r.User.Mobile
                })
                .ToArray();
            if (externalRecipients.Length == 0)
            {
                return;
            }

            var window = new CreateExternalRecipientGroupWindow(externalRecipients) { Owner = _state.View?.Window };
            if (window.ShowDialog() == true && window.DataContext is CreateExternalRecipientGroupWindowState groupState)
            {
                _state.AddRecipientCommand.Execute(new UserItem
                {
                    UserId = groupState.ExternalGroupId,
                    FullName = groupState.ExternalGroupName,
                    RecipientType = RecipientType.External_Group
                });
            }
        }
    }
}
