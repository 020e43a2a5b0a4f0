// Stand-in for PostSharp (not served): the PostSharp.Patterns attributes the code applies.
// Nothing is woven: a class that must raise PropertyChanged implements INotifyPropertyChanged itself.
using System;
using PostSharp.Extensibility;

namespace PostSharp.Patterns.Model
{
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct, Inherited = true)]
    public sealed class NotifyPropertyChangedAttribute : MulticastAttribute { }

    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Method)]
    public sealed class IgnoreAutoChangeNotificationAttribute : Attribute { }
}

namespace PostSharp.Patterns.Diagnostics
{
    [AttributeUsage(System.AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class LogAttribute : MulticastAttribute
    {
        public LogLevel Level { get; set; }

        public int Source { get; set; }
    }

    public enum LogLevel
    {
        Debug,
        Information,
        Error,
    }
}
