/*
 * Registers with Autofac the public types defined in this module's assembly whose namespace starts
 * with the namespace of FileActivityTask, so the task classes can be resolved from the container.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorviVio.Windows.FileActivity
{
    public class FileActivityModule : Autofac.Module
    {
        private static String TASKS_NAMESPACE = typeof(DorviVio.Windows.FileActivity.Tasks.FileActivityTask).Namespace;
        protected override void Load(ContainerBuilder builder)
        {
            List<Type> types = new List<Type>();

            types.AddRange(from t in ThisAssembly.DefinedTypes
                           where t.IsPublic && t.Namespace.StartsWith(TASKS_NAMESPACE)
                           select t);

            // Each type is registered as itself, under its own concrete type.
            builder.RegisterTypes(types.ToArray());
        }
    }
}
