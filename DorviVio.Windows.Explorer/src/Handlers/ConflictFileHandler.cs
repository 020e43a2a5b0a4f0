/*
 * Relays changes to conflict rows in the downloads store as a fresh count for the UI, and answers
 * count queries. Both handlers re-count from the store on each message, fetching the store through
 * the helper on every access.
 */
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.LocalStore.Messaging;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Handlers
{
    public class ConflictFileHandler
    {
        private IMessenger _messenger;
        private IDbContextHelper _dbContextHelper;
        private DownloadsDbContext DownloadsDb
        {
            get
            {
                return _dbContextHelper.DownloadsDb();
            }
        }

        public ConflictFileHandler(IMessenger messenger, IDbContextHelper dbContextHelper)
        {
            _messenger = messenger;
            _dbContextHelper = dbContextHelper;

            // Only DbItemMessage<FilesConflict> messages sent with the downloads store's tag reach
            // this handler.
            _messenger.Register<DbItemMessage<FilesConflict>>(this,  DownloadsDbContext.TAG, ConflictFileChangedMessageHandler);
            _messenger.Register<GetConflictFilesMessage>(this, GetConflictFilesMessageHandler);
        }

        private void GetConflictFilesMessageHandler(GetConflictFilesMessage message)
        {
            // The answer is written back into the request message, so the sender reads Count once
            // the synchronous Send returns.
            message.Count = DownloadsDb.ConflictFilesCount();
        }

        private void ConflictFileChangedMessageHandler(DbItemMessage<FilesConflict> message)
        {
            int conflictItemsCount = DownloadsDb.ConflictFilesCount();
            // The flag is true only for Added or Modified changes; any other change sends the new
            // count with false.
            _messenger.Send(new ConflictFilesChangedMessage(conflictItemsCount, message.Change == DbItemChange.Added || message.Change == DbItemChange.Modified));
        }
    }
}
