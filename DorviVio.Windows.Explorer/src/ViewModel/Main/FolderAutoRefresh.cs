/*
 * Coalesces folder refreshes so that several missed changes lead to one AutoRefresh event. Callers
 * count changes with IncrementMissedCounter. CheckRunAutoRefresh raises the event only when
 * changes are pending and more than Delay has passed since Last. Otherwise the changes wait for
 * the one-shot timer, which raises the event for any pending changes regardless of Last. One lock
 * guards the counter and Last, and handlers run while it is held.
 */
using GalsaRio.Log;
using System;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public class FolderAutoRefresh
    {
        private object oLockAutoRefresh = new object();
        public string RelativePath
        {
            get => fRelativePath;
            // A different path discards changes counted for the previous one; the timer starts
            // either way.
            set
            {
                if (value != fRelativePath)
                    ResetMissedCounter();

                fRelativePath = value;
                Timer.Start();
            }
        }
        public DateTime Last { get; private set; }
        public TimeSpan Delay { get; private set; }
        public System.Timers.Timer Timer { get; private set; }

        private string fRelativePath;
        private int missedCounter;

        public event System.Action AutoRefresh;

        public FolderAutoRefresh()
        {
            Last = DateTime.MinValue;
            Delay = TimeSpan.FromSeconds(10);
            var timeout = Delay;
            // 10 s plus 1 s gives an 11000 ms interval; with AutoReset false, each Start arms one
            // elapse.
            timeout = timeout.Add(TimeSpan.FromSeconds(1));

            Timer = new System.Timers.Timer(timeout.TotalMilliseconds) { AutoReset = false };
            Timer.Elapsed += Timer_Elapsed;
            ResetMissedCounter();
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (oLockAutoRefresh)
            {
                if (missedCounter > 0)
                {
                    Logger.Info("MissedCounter: {0}", missedCounter);

                    Last = DateTime.Now;
                    ResetMissedCounter();

                    AutoRefresh?.Invoke();
                }
            }
        }

        public void CheckRunAutoRefresh()
        {
            // Stopping here and starting in finally restarts the countdown even if a handler
            // throws.
            Timer.Stop();
            try
            {
                lock (oLockAutoRefresh)
                {
                    // Last starts at DateTime.MinValue, so the first check with pending changes
                    // passes; with Last 4 s ago, 4 > 10 fails and the timer handles them.
                    var secSpan = DateTime.Now.Subtract(Last).TotalSeconds;

                    if (missedCounter > 0)
                    {
                        if (secSpan > Delay.TotalSeconds)
                        {
                            Logger.Info("MissedCounter: {0}, delaySec: {1}", missedCounter, secSpan);

                            Last = DateTime.Now;
                            ResetMissedCounter();

                            AutoRefresh?.Invoke();
                        }
                    }
                }
            }
            finally
            {
                Timer.Start();
            }
        }

        public void IncrementMissedCounter()
        {
            lock (oLockAutoRefresh)
                missedCounter++;
        }

        public void ResetMissedCounter()
        {
            lock (oLockAutoRefresh)
                missedCounter = 0;
        }
    }
}
