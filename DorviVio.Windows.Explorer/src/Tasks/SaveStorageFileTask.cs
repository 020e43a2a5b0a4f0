/*
 * Uploads a storage file and, when the save parameters carry check-in parameters, queues a
 * check-in as a further action. DoUpload is the override point; its default runs the plain upload
 * of UploadStorageFileTask.
 */
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters;
using DorviVio.Windows.LocalStore;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class SaveStorageFileTask : UploadStorageFileTask
    {
        public SaveStorageFileTask(FileActivityItem item, IApplication application, IDbContextHelper dbContextHelper, CommonService commonService,
            StorageSoapHandler storageSoapHandler, SoapManager soapManager, IDriveFilesApi driveFilesApi, IMessenger messenger)
            : base(item, application, dbContextHelper, commonService, storageSoapHandler, soapManager, driveFilesApi, messenger)
        {
        }

        protected override void Process()
        {
            try
            {
                DoUpload();

                // The check-in is added only for SaveFileParameters that have CheckInParameters;
                // otherwise the task ends after the upload.
                if (Item.Parameters is SaveFileParameters saveFileParameters && saveFileParameters.CheckInParameters != null)
                {
                    Item.Parameters = saveFileParameters.CheckInParameters;
                    Item.AddAction(FileActivityAction.CheckIn);
                }
            }
            catch (SameFileContentException)
            {
                // An upload refused because the content is unchanged still counts as saved, so the
                // check-in is queued the same way. Any other exception propagates.
                if (Item.Parameters is SaveFileParameters saveFileParameters && saveFileParameters.CheckInParameters != null)
                {
                    // As after an upload, the check-in reads its own parameters.
                    Item.Parameters = saveFileParameters.CheckInParameters;
                    Item.AddAction(FileActivityAction.CheckIn);
                }
            }   
        }

        protected virtual void DoUpload()
        {
            // Calls UploadStorageFileTask.Process, not the override above, so there is no
            // recursion.
            base.Process();
        }
    }
}
