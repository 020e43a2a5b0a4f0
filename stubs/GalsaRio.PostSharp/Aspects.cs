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

    /// <summary>Would raise PropertyChanged of the class's properties; the class implements it itself.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RaiseProperyChangedAttribute : Attribute { }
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
