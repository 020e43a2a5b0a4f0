using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Autofac;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.Tests;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Tasks.Service;
using DorviVio.Windows.Sync.Timers;
using Xunit;

namespace DorviVio.Windows.Sync.Tests
{
    /// <summary>
    /// The connection check SyncModule puts on a timer (006's CheckConnectionStatusTask, which
    /// signs in again through the SoapManager for either server generation): the timer fires, its
    /// timer task queues the check, and the check runs as 001's activity queue runs it.
    /// </summary>
    [Collection("Sync")]
    public class ConnectionCheckTimerTests : IDisposable
    {
        private const string Tempuri = " xmlns=\"http://tempuri.org/\"";

        private readonly SyncHost _host;
        private readonly LocalServer _server = new LocalServer();

        public ConnectionCheckTimerTests(SyncHost host)
        {
            _host = host;
            _host.Queue.Clear();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void The_timers_connection_check_signs_in_again_after_a_failed_sign_in()
        {
            // Configured as the program host signs in, but the first sign-in meets a network error.
            _server.On("share.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>-93</ResultCode><ErrorMessage>Network error</ErrorMessage></LoginResult></LoginResponse>")
                   .On("share.asmx", "Login", $"<LoginResponse{Tempuri}><LoginResult><ResultCode>0</ResultCode><Result>6f9619ff-8b86-d011-b42d-00cf4fc964ff</Result></LoginResult></LoginResponse>");
            var manager = _host.PointAt(_server);
            try { manager.Login(); } catch (Exception) { }
            Assert.False(manager.IsLoginSuccess);

            // The timers as the start resolves them; the connection check's is fired at once.
            var timers = _host.Container.Resolve<IEnumerable<ITimer>>().ToList();
            timers.ForEach(t => t.Stop());
            var timer = timers.Single(t => (t.TaskParameter as Type) == typeof(CheckConnectionStatusTask));
            timer.Start();
            var watch = Stopwatch.StartNew();
            while (_host.Queue.Queued.Count == 0 && watch.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(50);
            var item = Assert.Single(_host.Queue.Queued);
            Assert.Equal(typeof(CheckConnectionStatusTask), item.TaskType);

            // As 001's FileActivityHandler runs a queued item whose task takes the plain item.
            var task = (FileActivityTask)_host.Container.Resolve(item.TaskType, new TypedParameter(typeof(FileActivityItem), item));
            task.ProcessMain();

            Assert.Equal(2, _server.Requests.Count(r => r.Action == "Login"));
            Assert.True(manager.IsLoginSuccess);
        }

        [Fact]
        public void The_shared_in_count_reload_fails_its_item_when_the_server_answers_no_list()
        {
            // The reply carries no result, which the share handler cannot read.
            _server.On("share.asmx", "GetSharedList", $"<GetSharedListResponse{Tempuri}/>");
            _host.SignIn(_server);
            var item = new FileActivityTimerItem(typeof(ReloadSharedInCountTask));

            // As 001's FileActivityHandler runs the item that the start queues.
            var task = (FileActivityTask)_host.Container.Resolve(item.TaskType, new TypedParameter(typeof(FileActivityItem), item));
            task.ProcessMain();

            Assert.True(item.IsBroken);
            Assert.Contains(_server.Requests, r => r.Action == "GetSharedList");
        }
    }
}
