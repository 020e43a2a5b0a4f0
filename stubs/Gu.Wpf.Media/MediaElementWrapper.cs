// Stand-in for Gu.Wpf.Media.MediaElementWrapper (Gu.Wpf.Media package, not served): an element with
// the properties, events and methods the player window uses. Nothing is played or drawn, so no
// media is ever opened and the media properties keep their defaults.
using System;
using System.Windows;
using System.Windows.Media;

namespace Gu.Wpf.Media
{
    public class MediaElementWrapper : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(Uri), typeof(MediaElementWrapper), new PropertyMetadata(default(Uri)));

        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register(
            nameof(IsPlaying), typeof(bool), typeof(MediaElementWrapper),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(TimeSpan?), typeof(MediaElementWrapper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register(
            nameof(IsMuted), typeof(bool), typeof(MediaElementWrapper),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            nameof(Stretch), typeof(Stretch), typeof(MediaElementWrapper), new PropertyMetadata(Stretch.None));

        private static readonly DependencyPropertyKey LengthPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Length), typeof(TimeSpan?), typeof(MediaElementWrapper), new PropertyMetadata(null));

        public static readonly DependencyProperty LengthProperty = LengthPropertyKey.DependencyProperty;

        public static readonly RoutedEvent MediaOpenedEvent = EventManager.RegisterRoutedEvent(
            nameof(MediaOpened), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MediaElementWrapper));

        public static readonly RoutedEvent BufferingStartedEvent = EventManager.RegisterRoutedEvent(
            nameof(BufferingStarted), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MediaElementWrapper));

        public static readonly RoutedEvent BufferingEndedEvent = EventManager.RegisterRoutedEvent(
            nameof(BufferingEnded), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MediaElementWrapper));

        public event RoutedEventHandler MediaOpened
        {
            add => AddHandler(MediaOpenedEvent, value);
            remove => RemoveHandler(MediaOpenedEvent, value);
        }

        public event RoutedEventHandler BufferingStarted
        {
            add => AddHandler(BufferingStartedEvent, value);
            remove => RemoveHandler(BufferingStartedEvent, value);
        }

        public event RoutedEventHandler BufferingEnded
        {
            add => AddHandler(BufferingEndedEvent, value);
            remove => RemoveHandler(BufferingEndedEvent, value);
        }

        public Uri Source
        {
            get => (Uri)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool IsPlaying
        {
            get => (bool)GetValue(IsPlayingProperty);
            set => SetValue(IsPlayingProperty, value);
        }

        public TimeSpan? Position
        {
            get => (TimeSpan?)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public TimeSpan? Length => (TimeSpan?)GetValue(LengthProperty);

        public bool IsMuted
        {
            get => (bool)GetValue(IsMutedProperty);
            set => SetValue(IsMutedProperty, value);
        }

        public Stretch Stretch
        {
            get => (Stretch)GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }

        public bool? HasVideo => null;

        public bool? HasAudio => null;

        public int? NaturalVideoWidth => null;

        public int? NaturalVideoHeight => null;

        public void ToggleMute()
        {
            IsMuted = !IsMuted;
        }
    }
}
