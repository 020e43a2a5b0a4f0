/*
 * Opens a window whose bound state is built from this window and the supplied external recipients.
 */
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class CreateExternalRecipientGroupWindow
    {

        #region Constructor

        public CreateExternalRecipientGroupWindow(ExternalRecipient[] externalRecipients)
        {
            InitializeComponent();

            // The state object gets this window and the recipient array directly, with no
            // container resolution.
            this.DataContext = new CreateExternalRecipientGroupWindowState(this, externalRecipients);
        }

        #endregion
    }
}
