using System;
using System.Linq;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.ViewModel.CreateFileRequest;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.ThirdSight.Tests;
using Xunit;

namespace DorviVio.Windows.Explorer.Tests
{
    /// <summary>
    /// The rules the share and file request windows' view models hold, through the view models as
    /// their windows make them (from the program's services, 007's ProgramHost), with a view that
    /// records what it is told.
    /// </summary>
    [Collection("Program")]
    public class ViewModelTests
    {
        private readonly ProgramHost _host;
        private readonly TestView _view = new TestView();

        public ViewModelTests(ProgramHost host)
        {
            _host = host;
        }

        // As CreateShareWindow.Initialize makes it.
        private CreateShareWindowState NewShare() =>
            new CreateShareWindowState(_view, _host.Container.Resolve<IShareApi>(), _host.Container.Resolve<IDriveFilesApi>(),
                _host.Container.Resolve<ILoginStatusProvider>(), _host.Container.Resolve<IApiVersionProvider>());

        // As CreateFileRequestWindow makes it, and as EditFileRequestCommand then resets its files.
        private CreateFileRequestWindowState NewFileRequest()
        {
            var state = new CreateFileRequestWindowState(_view, null, _host.Container.Resolve<IFileRequestApi>(), _host.Container.Resolve<IDriveFilesApi>(),
                _host.Container.Resolve<ILoginStatusProvider>(), _host.Container.Resolve<IApiVersionProvider>());
            state.Files = null;
            return state;
        }

        [Fact]
        public void A_file_request_expires_after_the_default_duration_capped_by_the_maximum_if_one_is_set()
        {
            var settings = Configuration.Instance.UserSettings;
            settings.DefaultURDuration = 30;
            settings.MaxDuration = 14;

            var options = NewFileRequest().ShareOptions;

            Assert.Equal(DateTime.Now.AddDays(14).Date, options.ExpireAt.Date);
            Assert.Equal(DateTime.Now.AddDays(14).Date, options.MaxExpireAt.Date);

            // Without a maximum: the default duration, and up to five years.
            settings.MaxDuration = 0;
            options = NewFileRequest().ShareOptions;

            Assert.Equal(DateTime.Now.AddDays(30).Date, options.ExpireAt.Date);
            Assert.Equal(DateTime.Now.AddYears(5).Date, options.MaxExpireAt.Date);
        }

        [Fact]
        public void A_new_share_must_expire_at_least_an_hour_from_now_an_edited_one_keeps_its_date()
        {
            var state = NewShare();
            var options = state.ShareOptions;
            options.IsNoExpiry = false;
            options.ExpireAt = DateTime.Now.AddMinutes(30);

            Assert.False(options.Validate());

            state.Mode = CreateShareWindowMode.Edit;
            Assert.True(options.Validate());
        }

        [Fact]
        public void A_share_with_a_required_download_count_needs_downloads_left()
        {
            var state = NewShare();
            state.IsNumberOfDownloadRequired = true;
            var options = state.ShareOptions;
            options.IsNoExpiry = true;
            options.RemainingDownloads = 0;

            Assert.False(options.Validate());

            options.RemainingDownloads = 1;
            Assert.True(options.Validate());
        }

        [Fact]
        public void A_new_share_needs_a_recipient_an_edited_one_does_not()
        {
            var state = NewShare();

            Assert.Single(state.GetErrors(nameof(state.Recipients)).Cast<string>());

            state.Mode = CreateShareWindowMode.Edit;
            Assert.Empty(state.GetErrors(nameof(state.Recipients)).Cast<string>());
        }

        [Fact]
        public void A_recipient_without_a_name_is_refused_and_the_user_is_told()
        {
            var state = NewShare();

            state.AddRecipientCommand.Execute(new UserItem { Email = "jroe@example.org" });

            Assert.Empty(state.Recipients);
            Assert.Single(_view.Messages);
        }

        [Fact]
        public void A_recipient_imported_from_a_row_with_only_a_name_is_refused_and_the_user_is_told()
        {
            // The pattern of the app's LocaleStrings.xaml that an e-mail is checked against.
            System.Windows.Application.Current.Resources["StringEmailRegex"] = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            var state = NewShare();
            // As ImportRecipientsCommand adds a row of the chosen CSV file.
            var row = UserItem.FromCsvString("Jane Roe");
            row.RecipientType = RecipientType.ShareRecipient;

            state.AddRecipientCommand.Execute(row);

            Assert.Empty(state.Recipients);
            Assert.Single(_view.Messages);
        }
    }
}
