/*
 * Hosts the media element that plays a stream and creates its view model from the streaming task
 * and media server it is given. On media open, a video window is resized to the video's aspect
 * ratio, and an audio-only window shrinks to a small fixed bar. The control panel is hidden by a
 * storyboard after 10 seconds without a click or mouse move. Clicks and moves restart that
 * countdown. Full screen is a borderless, maximized window, and two commands switch into and out
 * of it.
 */
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.Player.Modules.MediaPlayer.Services;
using GalsaRio.PostSharp.Aspects;
using PostSharp.Patterns.Model;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DorviVio.Windows.Player.Modules.MediaPlayer
{
	/// <summary>
	/// Interaction logic for MediaPlayerWindow.xaml
	/// </summary>
	public partial class MediaPlayerWindow : Window
	{
		/// <summary>
		/// Fires on a thread-pool thread after 10 seconds. The Elapsed handler stops it, so each
		/// Start acts as a single inactivity countdown rather than a repeating tick.
		/// </summary>
		private Timer _cpanelHideTimer;
		/// <summary>
		/// Both storyboards are looked up by key in the window resources; the as-cast yields null
		/// if the key is missing or holds something else.
		/// </summary>
		[LazyLoad]
		private Storyboard sbShowCPanel { get => this.Resources["sbShowCPanel"] as Storyboard; }
		[LazyLoad]
		private Storyboard sbHideCPanel { get => this.Resources["sbHideCPanel"] as Storyboard; }
		/// <summary>
		/// Null whenever DataContext is anything other than a MediaPlayerViewModel.
		/// </summary>
		private MediaPlayerViewModel _viewModel { get => this.DataContext as MediaPlayerViewModel; }

		public MediaPlayerWindow(IStreamingFileTask streamingTask, MediaServer mediaServer)
		{
			_cpanelHideTimer = new Timer(TimeSpan.FromSeconds(10).TotalMilliseconds);

			InitializeComponent();

			this.DataContext = new MediaPlayerViewModel(streamingTask, mediaServer);

			//register events that are not available in XAML
			_cpanelHideTimer.Elapsed += CPanelHideTimer_Elapsed;
		}

		void CPanelHideTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Elapsed runs off the UI thread, so the storyboard must be started through the
			// Dispatcher. Stopping afterwards keeps the panel from being re-hidden every 10
			// seconds.
			this.Dispatcher.Invoke(() => this.BeginStoryboard(sbHideCPanel));
			_cpanelHideTimer.Stop();
		}

		private void OnToggleFullScreenExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The window style alone decides the direction: a bordered window goes full screen,
			// and any other style returns to a normal bordered window.
			if(this.WindowStyle == WindowStyle.SingleBorderWindow)
			{
				this.WindowStyle = WindowStyle.None;
				this.WindowState = WindowState.Maximized;
			}
			else
			{
				this.WindowStyle = WindowStyle.SingleBorderWindow;
				this.WindowState = WindowState.Normal;
			}
			e.Handled = true;
		}

		private void OnEndFullScreenCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Requires both halves of the state set by the toggle, so a merely maximized bordered
			// window does not enable this command.
			e.CanExecute = this.WindowState == WindowState.Maximized && this.WindowStyle == WindowStyle.None;
		}

		private void OnEndFullScreenExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			this.WindowStyle = WindowStyle.SingleBorderWindow;
			this.WindowState = WindowState.Normal;
			e.Handled = true;
		}

		private void mpElement_MediaOpened(object sender, RoutedEventArgs e)
		{
			_viewModel.MediaOpened();
			if (this.mpElement.HasVideo == true)
			{
				mpElement.Stretch = Stretch.Uniform;

				//calculate the dimensions of the window based on the dimensions of the Video
				var videoWidth = this.mpElement.NaturalVideoWidth;
				var videoHeight = this.mpElement.NaturalVideoHeight;
				if (videoWidth.HasValue && videoHeight.HasValue)
				{
					// Example: a 1920x1080 video in an 800x600 element gives widthRatio 2.4 and
					// heightRatio 1.8. The else branch removes 600 - 1080/2.4 = 150 from the
					// height, leaving the element at 800x450 (16:9). Equal ratios change nothing.
					double widthRatio = videoWidth.Value / this.mpElement.ActualWidth;
					double heightRatio = videoHeight.Value / this.mpElement.ActualHeight;

					if (widthRatio < heightRatio)
					{
						var widthDiff = this.mpElement.ActualWidth - videoWidth.Value / heightRatio;
						this.Width -= widthDiff;
					}
					else if (heightRatio < widthRatio)
					{
						var heightDiff = this.mpElement.ActualHeight - videoHeight.Value / widthRatio;
						this.Height -= heightDiff;
					}
				}

				// Only video starts the auto-hide countdown; audio keeps the panel as is.
				_cpanelHideTimer.Start();
			}
			else if(this.mpElement.HasAudio == true)
			{
				// The chained assignment sets the minimum first, then the size to that same value.
				this.Width = this.MinWidth = 400d;
				this.Height = this.MinHeight = 100d;
				this.Background = new SolidColorBrush(Colors.DarkGray);
			}
		}

		private void OnToggleMute(object sender, ExecutedRoutedEventArgs e)
		{
			this.mpElement.ToggleMute();
		}

		private void mpElement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if(this.mpElement.HasVideo == true)
			{
				// Stop followed by Start resets the countdown to a full 10 seconds instead of
				// letting it continue from where it was.
				if(this.gridCPanel.Visibility != Visibility.Visible)
				{
					this.BeginStoryboard(sbShowCPanel);
				}
				_cpanelHideTimer.Stop();
				_cpanelHideTimer.Start();
			}
		}

		private void mpElement_MouseMove(object sender, MouseEventArgs e)
		{
			// Movement only extends a visible panel's lifetime; it never reveals a hidden panel,
			// which takes a click.
			if(this.mpElement.HasVideo == true && this.gridCPanel.Visibility == Visibility.Visible)
			{
				_cpanelHideTimer.Stop();
				_cpanelHideTimer.Start();
			}
		}
	}
}
