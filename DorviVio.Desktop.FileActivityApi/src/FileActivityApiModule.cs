using Autofac;

using DorviVio.Desktop.FileActivity.Api.Task;

using System;

namespace DorviVio.Desktop.FileActivity.Api
{
    /// <summary>
    /// File activity modules
    /// </summary>
    public class FileActivityApiModule : Module
    {
        /// <summary>
        /// Check connection status interval, default once per minute
        /// </summary>
        public TimeSpan CheckConnectionStatusInterval { get; set; } = TimeSpan.FromMinutes(1);

        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            // Registered without an explicit lifetime, so Autofac gives a new task per resolve;
            // each needs its own FileActivityItem supplied at resolve time.
            builder.RegisterType<CheckConnectionStatusTask>();
        }
    }
}
