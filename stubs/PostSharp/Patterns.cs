// Stand-in for PostSharp (not served): the PostSharp.Patterns attributes the code applies.
// This stand-in weaves nothing. PropertyChanged.Fody weaves the change notification of the classes
// that carry [NotifyPropertyChanged] (each also carries [AddINotifyPropertyChangedInterface], and its
// [IgnoreAutoChangeNotification] members carry [DoNotNotify]); the other attributes only mark the code.
using System;
using PostSharp.Extensibility;

namespace PostSharp.Patterns.Model
{
    // AllowMultiple: the pieces of a partial class (X.cs, X.2.cs) each carry the attribute.
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct, AllowMultiple = true, Inherited = true)]
    public sealed class NotifyPropertyChangedAttribute : MulticastAttribute { }

    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Method)]
    public sealed class IgnoreAutoChangeNotificationAttribute : Attribute { }

    /// <summary>Marks a property computed from others (a change notice for it follows theirs); nothing is woven here.</summary>
    [AttributeUsage(System.AttributeTargets.Property)]
    public sealed class ComputedAttribute : Attribute { }

    /// <summary>Marks a member the change-notification aspect does not follow into; nothing is woven here.</summary>
    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public sealed class NotNavigableAttribute : Attribute { }

    /// <summary>Marks a member as safe for the aspect's dependency analysis; nothing is woven here.</summary>
    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Method | System.AttributeTargets.Field)]
    public sealed class SafeForDependencyAnalysisAttribute : Attribute { }

    /// <summary>Marks a field or property as a reference (not a child) for the aspect; nothing is woven here.</summary>
    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public sealed class ReferenceAttribute : Attribute { }

    /// <summary>
    /// Marks a class whose child objects report their property changes to it; nothing is woven here.
    /// </summary>
    public interface INotifyChildPropertyChanged { }

    /// <summary>
    /// Raises PropertyChanged of an object for a named property, as the woven aspect would: the
    /// object's PropertyChanged event (woven by PropertyChanged.Fody, or declared by the class) is
    /// invoked when it has handlers.
    /// </summary>
    public static class NotifyPropertyChangedServices
    {
        public static void SignalPropertyChanged(object instance, string propertyName)
        {
            if (!(instance is System.ComponentModel.INotifyPropertyChanged))
                return;
            for (var type = instance.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(nameof(System.ComponentModel.INotifyPropertyChanged.PropertyChanged),
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
                if (field != null && typeof(System.ComponentModel.PropertyChangedEventHandler).IsAssignableFrom(field.FieldType))
                {
                    (field.GetValue(instance) as System.ComponentModel.PropertyChangedEventHandler)?.Invoke(instance, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                    return;
                }
            }
        }
    }
}

namespace PostSharp.Patterns.Diagnostics
{
    [AttributeUsage(System.AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class LogAttribute : MulticastAttribute
    {
        public LogAttribute() { }

        public LogAttribute(AttributePolicy policy) { }

        public LogLevel Level { get; set; }

        public int Source { get; set; }

        public int DisablePriority { get; set; }
    }

    public enum AttributePolicy
    {
        TrackAll,
    }

    public enum LogLevel
    {
        Debug,
        Information,
        Error,
        Trace,
    }
}

namespace PostSharp.Patterns.Contracts
{
    /// <summary>Marks a parameter that may be null.</summary>
    [AttributeUsage(System.AttributeTargets.Parameter | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.ReturnValue)]
    public sealed class AllowNullAttribute : Attribute { }
}
