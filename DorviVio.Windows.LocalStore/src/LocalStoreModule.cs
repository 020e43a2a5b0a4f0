/*
 * Autofac module that registers DbContextHelper as a single instance, so every resolve in the
 * container gets the same object.
 */
using Autofac;
using System.Data.Common;
using System.Data.Entity;
using System.Runtime.CompilerServices;
using GalsaRio.Log;

namespace DorviVio.Windows.LocalStore
{
    public class LocalStoreModule : Autofac.Module
    {
        protected override void Load(Autofac.ContainerBuilder builder)
        {
            builder.RegisterType<DorviVio.Windows.LocalStore.Helpers.DbContextHelper>().SingleInstance();
        }
    }
}
