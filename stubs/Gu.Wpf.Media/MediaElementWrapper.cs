// Stand-in for Gu.Wpf.Media.MediaElementWrapper (Gu.Wpf.Media package, not served): an element with
// the properties, events and methods the player window uses, over WPF's MediaElement, which it
// hosts and drives by hand: Source opens the media, IsPlaying plays or pauses it, Position follows
// the playback each frame and seeks when set, Length, the video's size and whether it has video or
// audio are known once MediaOpened is raised, IsMuted mutes, and the buffering events are passed on.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Gu.Wpf.Media
{
    public class MediaElementWrapper : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(Uri), typeof(MediaElementWrapper),
            new PropertyMetadata(default(Uri), (d, e) => ((MediaElementWrapper)d).OnSourceChanged((Uri)e.NewValue)));

        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register(
            nameof(IsPlaying), typeof(bool), typeof(MediaElementWrapper),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((MediaElementWrapper)d).OnIsPlayingChanged()));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(TimeSpan?), typeof(MediaElementWrapper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((MediaElementWrapper)d).OnPositionChanged((TimeSpan?)e.NewValue)));

        public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register(
            nameof(IsMuted), typeof(bool), typeof(MediaElementWrapper),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((MediaElementWrapper)d).mediaElement.IsMuted = (bool)e.NewValue));

        private static readonly DependencyPropertyKey LengthPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Length), typeof(TimeSpan?), typeof(MediaElementWrapper), new PropertyMetadata(null));

        public static readonly DependencyProperty LengthProperty = LengthPropertyKey.DependencyProperty;

        private readonly MediaElement mediaElement = new MediaElement
        {
            LoadedBehavior = MediaState.Manual,
            UnloadedBehavior = MediaState.Manual,
            Stretch = Stretch.None,
        };

        private bool isOpened;
        private bool isClockRunning;

        /// <summary>Position is being set from the playback, not asked for.</summary>
        private bool isFollowingPlayback;

        public MediaElementWrapper()
        {
            AddVisualChild(mediaElement);
            mediaElement.MediaOpened += MediaElement_MediaOpened;
            mediaElement.MediaEnded += MediaElement_MediaEnded;
            mediaElement.BufferingStarted += (s, e) => BufferingStarted?.Invoke(this, new RoutedEventArgs());
            mediaElement.BufferingEnded += (s, e) => BufferingEnded?.Invoke(this, new RoutedEventArgs());
            Unloaded += (s, e) => StopClock();
            Loaded += (s, e) => UpdateClock();
        }

        public event RoutedEventHandler MediaOpened;

        public event RoutedEventHandler BufferingStarted;

        public event RoutedEventHandler BufferingEnded;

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
            get => mediaElement.Stretch;
            set => mediaElement.Stretch = value;
        }

        public bool? HasVideo => isOpened ? mediaElement.HasVideo : (bool?)null;

        public bool? HasAudio => isOpened ? mediaElement.HasAudio : (bool?)null;

        public int? NaturalVideoWidth => isOpened && mediaElement.HasVideo ? mediaElement.NaturalVideoWidth : (int?)null;

        public int? NaturalVideoHeight => isOpened && mediaElement.HasVideo ? mediaElement.NaturalVideoHeight : (int?)null;

        public void ToggleMute()
        {
            IsMuted = !IsMuted;
        }

        #region Hosting the MediaElement

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => mediaElement;

        protected override Size MeasureOverride(Size availableSize)
        {
            mediaElement.Measure(availableSize);
            return mediaElement.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            mediaElement.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>A transparent fill, so that clicks and moves over the whole area reach the element.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }

        #endregion

        private void OnSourceChanged(Uri source)
        {
            isOpened = false;
            SetValue(LengthPropertyKey, null);
            SetPositionFromPlayback(null);
            mediaElement.Source = source;
            OnIsPlayingChanged();
        }

        /// <summary>A manually driven MediaElement opens its source on the first Play or Pause.</summary>
        private void OnIsPlayingChanged()
        {
            if (Source != null)
            {
                if (IsPlaying)
                {
                    mediaElement.Play();
                }
                else
                {
                    mediaElement.Pause();
                }
            }

            UpdateClock();
        }

        private void OnPositionChanged(TimeSpan? position)
        {
            if (!isFollowingPlayback && isOpened && position.HasValue)
            {
                mediaElement.Position = position.Value;
            }
        }

        private void MediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            isOpened = true;
            SetValue(LengthPropertyKey, mediaElement.NaturalDuration.HasTimeSpan ? mediaElement.NaturalDuration.TimeSpan : (TimeSpan?)null);
            SetPositionFromPlayback(mediaElement.Position);
            UpdateClock();
            MediaOpened?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>At the end the media goes back to its start and waits for Play.</summary>
        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            mediaElement.Stop();
            SetCurrentValue(IsPlayingProperty, false);
            SetPositionFromPlayback(mediaElement.Position);
        }

        private void SetPositionFromPlayback(TimeSpan? position)
        {
            isFollowingPlayback = true;
            try
            {
                SetCurrentValue(PositionProperty, position);
            }
            finally
            {
                isFollowingPlayback = false;
            }
        }

        /// <summary>Position follows the playback once per rendered frame while media plays.</summary>
        private void UpdateClock()
        {
            if (isOpened && IsPlaying && IsLoaded)
            {
                if (!isClockRunning)
                {
                    CompositionTarget.Rendering += CompositionTarget_Rendering;
                    isClockRunning = true;
                }
            }
            else
            {
                StopClock();
            }
        }

        private void StopClock()
        {
            if (isClockRunning)
            {
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
                isClockRunning = false;
            }
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            SetPositionFromPlayback(mediaElement.Position);
        }
    }
}
