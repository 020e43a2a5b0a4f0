// Stand-in for the maker's aspect library on PostSharp (not served): marker attributes with the
// members the code sets. Nothing is woven, so none of them changes what runs.
using System;
using PostSharp.Extensibility;

namespace GalsaRio.PostSharp.Aspects
{
    /// <summary>Would cache a property's first value; here the getter runs on each access.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class LazyLoadAttribute : Attribute { }

    /// <summary>Would log a method's entry and exit.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class LogMethodAttribute : MulticastAttribute { }

    /// <summary>Would keep the caller's stack across an async method's awaits.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AsyncCallStackAttribute : Attribute
    {
        public bool UseThreadTask { get; set; }
    }

    /// <summary>Would log an exception a method throws.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class ExceptionLoggingAttribute : MulticastAttribute { }

    /// <summary>Would raise PropertyChanged of the class's properties; the classes that carry it also carry [NotifyPropertyChanged], whose notification PropertyChanged.Fody weaves.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RaiseProperyChangedAttribute : Attribute { }

    /// <summary>Log categories an aspect can file its records under.</summary>
    public enum LogCategories
    {
        Lifecycle,
    }

    /// <summary>Would log an exception a method throws, and rethrow it when asked.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class LogExceptionAttribute : MulticastAttribute
    {
        public bool PropagateException { get; set; }

        public LogCategories Category { get; set; }
    }

    /// <summary>Would count a method's calls as a metric.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MetricAttribute : Attribute { }

    /// <summary>Would record a method's call as a user action.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MethodActionAttribute : Attribute { }

    /// <summary>Would log how long a method takes.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class LogTimeAttribute : Attribute { }

    /// <summary>Would bind a property or field of a view model to its change notification.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class PBindingAttribute : Attribute { }

    /// <summary>Would log an async method's entry and exit.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class LogAsyncAttribute : MulticastAttribute { }

    /// <summary>Would keep a method out of automatic logging.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class NoAutoLoggingAttribute : Attribute { }

    /// <summary>Would run an async method as a call of its own.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AsyncCallAttribute : Attribute { }

    /// <summary>Would let only one run of a method at a time.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SingleInstanceAttribute : Attribute { }

    /// <summary>Would catch and log what an async void method throws.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AsyncVoidMethodAttribute : Attribute { }

    /// <summary>Would keep a field or property out of a clone made by the clone aspect.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ExcludeOnCloneAspectAttribute : Attribute { }

    /// <summary>Would keep a field or property out of what the serialize aspect writes.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ExcludeOnSerializeAspectAttribute : Attribute { }

    /// <summary>Thread an implicit transaction would run on.</summary>
    public enum UiThread
    {
        Dispatcher,
    }

    /// <summary>Whether an implicit transaction would be kept.</summary>
    public enum Transactional
    {
        No,
    }

    /// <summary>Would run a property's setter in an implicit transaction on the given thread.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class ImplicitTransactionAttribute : Attribute
    {
        public ImplicitTransactionAttribute(UiThread thread, Transactional transactional) { }
    }
}

namespace GalsaRio.PostSharp.Aspects.Nlog
{
    /// <summary>Would route the class's PostSharp log records to NLog at the given level.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NlogLoggerAttribute : Attribute
    {
        public global::PostSharp.Patterns.Diagnostics.LogLevel DefaultLogLevel { get; set; }
    }

    /// <summary>Would log security exceptions of the class as fatal through NLog.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SecurityFatalPostSharpToNlogAttribute : Attribute { }
}

namespace GalsaRio.PostSharp.Logging
{
    [Flags]
    public enum LogTraceOptions
    {
        None = 0,
        Parameters = 1,
    }

    /// <summary>Would trace a method's calls, with its parameters when asked.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class LogTraceAttribute : Attribute
    {
        public LogTraceAttribute() { }

        public LogTraceAttribute(LogTraceOptions options) { }
    }
}
