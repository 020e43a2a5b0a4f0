using System;
using System.Collections.Generic;
using System.Reflection;
using DorviVio.Desktop.Core.Interface;
using DorviVio.Desktop.Core.Message;
using DorviVio.Desktop.Core.Model;
using DorviVio.Desktop.Services.Helper;
using DorviVio.Desktop.Services.Provider;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DorviVio.Desktop.Services.Tests
{
    public class NetworkStatusProviderTests
    {
        private class Power : IDevicePowerStatusProvider
        {
            public DevicePowerStatus Status { get; set; }
        }

        [Fact]
        public void NetworkChangeWhileResuming_IsCheckedWhenTheResumeEnds()
        {
            var power = new Power { Status = DevicePowerStatus.Resuming };
            var messenger = new Messenger();
            var sent = new List<NetworkStatusChangedMessage>();
            messenger.Register<NetworkStatusChangedMessage>(this, sent.Add);
            var provider = new NetworkStatusProvider(power, messenger, NullLogger<NetworkStatusProvider>.Instance,
                new NetworkStatusHelper(NullLogger<NetworkStatusHelper>.Instance));
            var now = provider.IsAvailable;

            // The network was the other way before; the system reports the change during the resume.
            typeof(NetworkStatusProvider).GetProperty(nameof(provider.IsAvailable)).SetValue(provider, !now);
            typeof(NetworkStatusProvider).GetMethod("NetworkAddressChanged", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(provider, new object[] { null, EventArgs.Empty });
            power.Status = DevicePowerStatus.Operating;
            messenger.Send(new DevicePowerStatusMessage(power.Status));

            Assert.Equal(now, provider.IsAvailable);
            Assert.Equal(now, Assert.Single(sent).IsAvailable);
        }
    }
}
