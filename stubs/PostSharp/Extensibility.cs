// Stand-in for PostSharp (not served): attribute bases and enums with the members the code sets.
// Nothing is woven: the attributes only mark the code.
using System;

namespace PostSharp.Extensibility
{
    public enum MulticastAttributes { All = -1, Public = 8, Instance = 16, Static = 32 }

    public enum AttributeTargets { All = -1 }

    [Flags]
    public enum MulticastTargets { Method = 1, Property = 2, Class = 4, All = -1 }

    public enum AttributePolicy { TrackAll = 0 }

    /// <summary>Base of the stand-in aspect attributes: the multicast members the code sets.</summary>
    [AttributeUsage(System.AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public abstract class MulticastAttribute : Attribute
    {
        public bool AttributeExclude { get; set; }
        public int AttributePriority { get; set; }
        public string AttributeTargetMembers { get; set; }
        public string AttributeTargetTypes { get; set; }
        public MulticastAttributes AttributeTargetMemberAttributes { get; set; }
        public bool AttributeInheritance { get; set; }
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
