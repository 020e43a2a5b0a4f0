// Stand-in for the maker's logging aspect GalsaRio.Log.Aspects.MethodDecoration (an aspect on
// PostSharp, not served): a marker attribute. Nothing is woven, so it changes nothing that runs.
using System;

namespace GalsaRio.Log.Aspects
{
    /// <summary>Would decorate (log) calls of the method or property getter it marks.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class MethodDecorationAttribute : Attribute { }
}
