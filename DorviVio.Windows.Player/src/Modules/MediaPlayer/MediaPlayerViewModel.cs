/*
 * Drives a media player window that plays a streaming file task through a local media server. The
 * constructor subscribes to the server's error event, builds the window title from the task's file
 * name and wraps the handlers as commands. Loaded registers the task with the server and points
 * Source at the server endpoint plus the task's relative path. Unloaded reverses both steps. The
 * view sets the loading and buffering flags through the commands and MediaOpened.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Common.Utils;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.Player.Modules.MediaPlayer.Services;
using GalsaRio.Common.Wpf.Commands;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Player.Modules.MediaPlayer
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class MediaPlayerViewModel
    {
        private bool _isBuffering;

        private static string sMediaPlayerString => Application.Current.Resources["StringMediaPlayer"] as string;

        public bool IsLoading { get; private set; } = true;
        /// <summary>
        /// _isBuffering is set in Loaded, but IsLoading stays true until MediaOpened, so this reads
        /// false until the media has opened.
        /// </summary>
        public bool IsBuffering => _isBuffering && !IsLoading;
        public string WindowTitle { get; }
        public Uri Source { get; private set; }
        public ICommand LoadedCommand { get; private set; }
        public ICommand UnloadedCommand { get; private set; }
        public ICommand BufferingStartedCommand { get; private set; }
        public ICommand BufferingEndedCommand { get; private set; }

        private readonly MediaServer _mediaServer;
        private readonly IStreamingFileTask _streamingTask;

        public MediaPlayerViewModel(IStreamingFileTask streamingTask, MediaServer mediaServer)
        {
            _streamingTask = streamingTask;
            _mediaServer = mediaServer;
            _mediaServer.OnError += MediaServer_OnError;

            WindowTitle = $"{sMediaPlayerString} - {Path.GetFileNameWithoutExtension(_streamingTask.RelativePath)}";
            LoadedCommand = new DelegateCommand(Loaded);
            UnloadedCommand = new DelegateCommand(Unloaded);
            BufferingStartedCommand = new DelegateCommand(BufferingStarted);
            BufferingEndedCommand = new DelegateCommand(BufferingEnded);
        }

        private void MediaServer_OnError(string message)
        {
            DorviVio.Windows.Common.MessageBoxEs.Show(message);
        }

        private void Loaded()
        {
            try
            {
                _mediaServer.AddStreamingTask(_streamingTask);
                // EndpointUri and RelativePath are joined as plain strings with no separator added
                // between them.
                Source = new Uri(_mediaServer.EndpointUri + _streamingTask.RelativePath);
                _isBuffering = true;
            }
            catch (Exception ex)
            {
                // If registration or Uri construction throws, Source stays null and _isBuffering
                // stays false; only the message is shown.
                DorviVio.Windows.Common.MessageBoxEs.Show(ExceptionUtil.GetExceptionMessage(ex));
            }
        }

        private void Unloaded()
        {
            // Clearing Source first detaches the player from the stream before the server removes
            // the task.
            Source = null;
            _mediaServer?.RemoveStreamingTask(_streamingTask);
        }

        public void MediaOpened()
        {
            // Once this is false, IsBuffering follows _isBuffering directly.
            IsLoading = false;
        }

        private void BufferingStarted()
        {
            _isBuffering = true;
        }

        private void BufferingEnded()
        {
            _isBuffering = false;
        }
    }
}
