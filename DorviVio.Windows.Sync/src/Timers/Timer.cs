/*
 * Runs a timer task type on a schedule: each tick stops the timer, resolves the task from the
 * Autofac scope with this timer injected as ITimer, and calls Process with the stored parameter.
 * Afterwards the timer restarts itself if IsAutoRestart is set; otherwise something else must call
 * Restart. Pause and Resume nest by count and keep the time left of the interrupted wait. A second
 * timer can call Restart a set time after a Stop. State changes lock on the instance, since the
 * callbacks run on thread pool threads.
 */
using Autofac;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Log;
using System;
using System.Linq;
using System.Threading;

namespace DorviVio.Windows.Sync.Timers
{
    public class Timer : ITimer
    {
        private ILifetimeScope _resolver;
        private Type _taskType;
        private object _taskParameter;
        private System.Threading.Timer _timer;
        private System.Threading.Timer _selfResumeTimer;

        /// <summary>
        /// Wait before the first Start only, in milliseconds; later Starts wait 100 ms.
        /// </summary>
        private int _delay = 100;
        /// <summary>
        /// -1 is Timeout.Infinite: with no interval set the timer never repeats on its own, and
        /// Restart schedules nothing.
        /// </summary>
        private int _interval = -1;
        /// <summary>
        /// -1 keeps the self-resume timer off after Stop.
        /// </summary>
        private int _selfResumeInterval = -1;
        /// <summary>
        /// When the main timer is next due; Resume uses it to restore the remaining wait.
        /// </summary>
        private DateTime _nextTimerRun = DateTime.MinValue;
        private bool _isFirstStart = true;
        private bool _isTimerRunning = false;
        /// <summary>
        /// A count, not a flag: each Pause adds one and each Resume removes one.
        /// </summary>
        private int _isPaused = 0;

        public bool IsAutoRestart { get; set; } = true;

        public TimeSpan Delay
        {
            get
            {
                return TimeSpan.FromMilliseconds(_delay);
            }
            set
            {
                // The span is cut to whole milliseconds and cast to int, so spans longer than
                // int.MaxValue milliseconds do not fit.
                _delay = (int)value.TotalMilliseconds;
            }
        }

        public TimeSpan Interval
        {
            get
            {
                return TimeSpan.FromMilliseconds(_interval);
            }
            set
            {
                _interval = (int)value.TotalMilliseconds;
            }
        }

        public TimeSpan SelfResumeInterval
        {
            get
            {
                return TimeSpan.FromMilliseconds(_selfResumeInterval);
            }
            set
            {
                _selfResumeInterval = (int)value.TotalMilliseconds;
            }
        }

        public bool IsOneTime { get; set; }

        /// <summary>
        /// Write-only: setting true starts the timer at once, so in an object initializer Delay and
        /// Interval must come before it to apply to that start.
        /// </summary>
        public bool IsAutoStart
        {
            set
            {
                if (value)
                {
                    Start();
                }
            }
        }

        public bool IsPaused
        {
            get
            {
                lock (this)
                {
                    return _isPaused > 0;
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                lock (this)
                {
                    return _isTimerRunning;
                }
            }
        }

        public event Action<object> CallbackFinished;

        public Type TaskType => _taskType;

        public object TaskParameter => _taskParameter;

        public Timer(int interval, Type taskType, ILifetimeScope resolver) : this(interval, taskType, null, resolver) { }

        /// <summary>
        /// Both System.Threading.Timer instances are created with no due time, so nothing fires
        /// until Start, Restart, Resume or Stop arms them.
        /// </summary>
        public Timer(int interval, Type taskType, object taskParameter, ILifetimeScope resolver)
        {
            if (taskType == default)
            {
                throw new ArgumentNullException(nameof(taskType));
            }

            // GetInterfaces includes inherited interfaces, so a subclass of an ITimerTask class
            // also passes.
            if (!taskType.GetInterfaces().Any(i => i == typeof(ITimerTask)))
            {
                throw new ArgumentOutOfRangeException(taskType.Name + " must implement ITimerTask interface!");
            }

            _interval = interval;
            _taskType = taskType;
            _taskParameter = taskParameter;
            _resolver = resolver;
            _timer = new System.Threading.Timer(new TimerCallback(Timer_Callback));
            _selfResumeTimer = new System.Threading.Timer(new TimerCallback(SelfResumeTimer_Callback));
        }

        public Timer(TimeSpan interval, Type taskType, ILifetimeScope resolver) : this((int)interval.TotalMilliseconds, taskType, null, resolver) { }

        public Timer(TimeSpan interval, Type taskType, object taskParameter, ILifetimeScope resolver) : this((int)interval.TotalMilliseconds, taskType, taskParameter, resolver) { }

        public void Start()
        {
            lock (this)
            {
                // A running timer is left as it is, so a second Start does not reset the wait.
                if (!_isTimerRunning)
                {
                    if (_timer != default)
                    {
                        // E.g. Delay 5 s and Interval 60 s: the first Start fires after 5 s, and a
                        // Start after a Stop fires after 100 ms.
                        var start = _isFirstStart ? _delay : 100;
                        _isFirstStart = false;
                        _nextTimerRun = DateTime.Now.AddMilliseconds(start);
                        _timer.Change(start, _interval);
                        _isTimerRunning = true;
                    }

                    if (_selfResumeTimer != null)
                    {
                        // Cancels a pending self-resume now that the main timer runs again.
                        _selfResumeTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }
            }
        }

        public void Restart()
        {
            lock (this)
            {
                if (_isPaused > 0)
                {
                    return;
                }
                if (_timer != default)
                {
                    // Restart always waits a full interval and does nothing while paused.
                    _nextTimerRun = DateTime.Now.AddMilliseconds(_interval);
                    _timer.Change(_interval, _interval);
                    _isTimerRunning = true;
                }
                if (_selfResumeTimer != null)
                {
                    _selfResumeTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        public void Resume()
        {
            lock (this)
            {
                if (_timer != default)
                {
                    // When not paused, Resume acts as a restart that waits a full interval.
                    var start = _interval;
                    // Each Resume undoes one Pause; only the last one restores the time left of
                    // the interrupted wait, e.g. paused 3 s before a run due in 10 s resumes with
                    // 7 s. An overdue run starts after 100 ms. Earlier Resumes leave it paused.
                    if (_isPaused > 0)
                    {
                        _isPaused--;
                        if (_isPaused == 0)
                        {
                            var dt = DateTime.Now;
                            start = _nextTimerRun > dt ? (int)_nextTimerRun.Subtract(dt).TotalMilliseconds : 100;
                        }
                        else
                        {
                            return;
                        }
                    }
                    _nextTimerRun = DateTime.Now.AddMilliseconds(start);
                    _timer.Change(start, _interval);
                    _isTimerRunning = true;
                }

                if (_selfResumeTimer != null)
                {
                    _selfResumeTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }

        public void Pause()
        {
            lock (this)
            {
                _isPaused++;
                // Stop takes the same lock again, which Monitor allows, so counting the pause and
                // stopping happen as one step.
                Stop();
            }
        }

        public void Stop()
        {
            lock (this)
            {
                // Stop on a stopped timer does nothing, so it neither rearms the self-resume timer
                // nor drops a one-time timer twice.
                if (_isTimerRunning)
                {
                    if (_timer != default)
                    {
                        _timer.Change(Timeout.Infinite, Timeout.Infinite);
                        _isTimerRunning = false;
                    }

                    // A one-time timer drops both timers, so every later Start, Restart and Resume
                    // skips them and it never fires again.
                    if (IsOneTime)
                    {
                        _timer = null;
                        if (_selfResumeTimer != default)
                        {
                            _selfResumeTimer.Change(Timeout.Infinite, Timeout.Infinite);
                            _selfResumeTimer = null;
                        }
                    }
                    else if (_selfResumeInterval != -1)
                    {
                        // Fires every self-resume interval until a Start, Restart or Resume
                        // cancels it.
                        _selfResumeTimer.Change(_selfResumeInterval, _selfResumeInterval);
                    }
                }
            }
        }

        private void Timer_Callback(object state)
        {
            Logger.Debug(string.Format("Timer executed: Type - {0}, Parameters - {1}", _taskType, _taskParameter));

            // Stopping first keeps the periodic timer from firing again while the task runs; with
            // a self-resume interval set, it also arms the self-resume timer.
            Stop();
            // The task is resolved anew on each tick with this timer as its ITimer argument; a
            // failed resolve, or a result that is not an ITimerTask, ends in an exception that is
            // only logged.
            try
            {
                //Resolve ITimerTask interface-registered type, with resolved parameter type Timer
                (_resolver.Resolve(_taskType, new TypedParameter(typeof(ITimer), this)) as ITimerTask).Process(_taskParameter);

                // Raised only when Process returns without throwing.
                CallbackFinished?.Invoke(state);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // Runs even after a failure; with IsAutoRestart off the timer stays stopped until
                // the task or the self-resume timer calls Restart.
                if (IsAutoRestart)
                {
                    Restart();
                }
            }
        }

        private void SelfResumeTimer_Callback(object state)
        {
            // Restart returns early while paused; otherwise it also cancels this timer, so a
            // self-resume restarts the main timer once.
            Restart();
        }
    }
}
