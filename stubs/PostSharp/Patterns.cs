// Stand-in for PostSharp (not served): the PostSharp.Patterns attributes the code applies and
// NotifyPropertyChangedServices. Nothing is woven: a class that must raise PropertyChanged
// implements INotifyPropertyChanged itself.
using System;
using PostSharp.Extensibility;

namespace PostSharp.Patterns.Model
{
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct, Inherited = true)]
    public sealed class NotifyPropertyChangedAttribute : MulticastAttribute { }

    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Method)]
    public sealed class IgnoreAutoChangeNotificationAttribute : Attribute { }

    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Method)]
    public sealed class SafeForDependencyAnalysisAttribute : Attribute { }

    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public sealed class ChildAttribute : Attribute { }

    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public sealed class ReferenceAttribute : Attribute { }

    public static class NotifyPropertyChangedServices
    {
        /// <summary>With no weaving there are no pending notifications to flush.</summary>
        public static void SignalPropertyChanged(object instance, string propertyName) { }
    }
}

namespace PostSharp.Patterns.Diagnostics
{
    public enum LogLevel { None, Trace, Debug, Information, Info = Information, Warning, Error, Critical }

    [AttributeUsage(System.AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class LogAttribute : MulticastAttribute
    {
        public LogAttribute() { }
        public LogAttribute(AttributePolicy policy) { }
        public LogLevel Level { get; set; }
        public int Source { get; set; }
        public int DisablePriority { get; set; }
        public bool AttributeUseFullTypeName { get; set; }
    }

    [AttributeUsage(System.AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class LogExceptionAttribute : MulticastAttribute
    {
        public bool PropagateException { get; set; }
    }
}
