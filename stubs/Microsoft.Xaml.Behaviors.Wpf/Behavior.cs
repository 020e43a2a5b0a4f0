// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served): Behavior<T> with the members the code
// overrides and reads, and Interaction.Behaviors, the attached collection through which XAML
// attaches behaviors to an element (AssociatedObject is set and OnAttached called when a behavior
// is added). Behaviors are Freezables held by the element, so their bindings see its DataContext.
// Interaction.Triggers with EventTrigger and InvokeCommandAction (Triggers.cs) run a command when
// an event of the element is raised.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>What an attachable collection attaches to its element: a behavior or a trigger.</summary>
    public interface IAttachedObject
    {
        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    public abstract class Behavior : Animatable, IAttachedObject
    {
        public abstract void Attach(DependencyObject dependencyObject);

        public abstract void Detach();

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        public override void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public override void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }
    }

    /// <summary>The behaviors or triggers of an element: an item added is attached to it, one removed detached.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject, IAttachedObject
    {
        internal AttachableCollection(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal DependencyObject AssociatedObject { get; }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (T item in e.OldItems)
                    item.Detach();
            if (e.NewItems != null)
                foreach (T item in e.NewItems)
                    item.Attach(AssociatedObject);
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal BehaviorCollection(DependencyObject associatedObject)
            : base(associatedObject)
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection(AssociatedObject);
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }
}
