/*
 * Autofac module that registers the shared NLog-backed factory as the single ILoggerFactory and
 * resolves each ILogger<T> to Microsoft.Extensions.Logging's Logger<T>.
 */
using Autofac;
using Microsoft.Extensions.Logging;

namespace GalsaRio.Log
{
    public class LoggerModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterInstance(Logger.LoggerFactory).As<ILoggerFactory>().SingleInstance();

            builder.RegisterGeneric(typeof(Logger<>)).As(typeof(ILogger<>));
        }
    }
}
