// Stand-in for PostSharp (not served): the attribute base with the member the code sets, and a
// type in each namespace the code imports. Nothing is woven: the attributes only mark the code.
using System;

namespace PostSharp.Extensibility
{
    /// <summary>Base of the stand-in aspect attributes: the multicast members the code sets.</summary>
    [AttributeUsage(System.AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public abstract class MulticastAttribute : Attribute
    {
        public bool AttributeExclude { get; set; }

        public string AttributeTargetMembers { get; set; }

        public int AttributePriority { get; set; }
    }
}

namespace PostSharp.Aspects.Dependencies
{
    public static class AspectPriorities
    {
        public const int ErrorHandling = 1;
    }
}

namespace PostSharp.Serialization
{
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct)]
    public sealed class PSerializableAttribute : Attribute { }
}
