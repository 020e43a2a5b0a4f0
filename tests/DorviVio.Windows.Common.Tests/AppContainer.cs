using System;
using Autofac;
using Xunit;

namespace DorviVio.Windows.Common.Tests
{
    /// <summary>
    /// The program's container (ProgramContainer) with 001's credentials and application info
    /// providers stood in for, around settings files of this run.
    /// </summary>
    public sealed class AppContainer : IDisposable
    {
        public IContainer Container { get; }

        public AppContainer()
        {
            TestSettings.Reset();
            Container = ProgramContainer.Build(new ProgramContainer.ProgramProviders());
        }

        public void Dispose()
        {
            Container.Dispose();
            System.IO.Directory.Delete(TestSettings.Dir, true);
        }
    }

    /// <summary>
    /// The settings classes and the SOAP handlers keep process-wide instances, so the tests that
    /// use them run one after another, around one program container.
    /// </summary>
    [CollectionDefinition("Shared state")]
    public class SharedStateCollection : ICollectionFixture<AppContainer>
    {
    }
}
