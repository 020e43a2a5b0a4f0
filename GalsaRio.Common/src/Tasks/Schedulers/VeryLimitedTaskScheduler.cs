using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GalsaRio.Common.Tasks.Schedulers
{
    /// <summary>
    /// Runs queued tasks on dedicated background threads, one fewer than the processor count. On a
    /// single-core machine no threads exist, so queued tasks run only when they are inlined.
    /// </summary>
    public class VeryLimitedTaskScheduler : TaskScheduler, System.IDisposable
    {
        private Thread[] pool;
        private BlockingCollection<Task> queue;
        private CountdownEvent threadsExited;

        //For cancellation support, consider a frequency of what granularity
        //cancellation will take place, between 100ms - 1s
        private readonly System.TimeSpan TakeFrequency = System.TimeSpan.FromSeconds(30);

        /// <summary>Initializes the scheduler.</summary>
        public VeryLimitedTaskScheduler()
        {
            queue = new BlockingCollection<Task>();
            // Example: 8 processors gives 7 worker threads; MaximumConcurrencyLevel then reports
            // 8, counting the inlining caller.
            int threadCount = System.Environment.ProcessorCount-1;
            if (0 < threadCount)
            {
                threadsExited = new CountdownEvent(threadCount);
                pool = new Thread[threadCount];
                ThreadStart threadStart = new ThreadStart(runPool);
                for (int i = 0; i < pool.Length; i++)
                {
                    pool[i] = new Thread(threadStart);
                    pool[i].Start();
                }
            }
        }

        /// <summary>Run by each thread in the pool to process tasks.</summary>
        private void runPool()
        {
            // Background threads do not keep the process alive if Dispose is never called.
            Thread.CurrentThread.IsBackground = true;
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

            try
            {
                while (!queue.IsCompleted)
                {
                    Task task;

                    //Reduces Batch frequency if we are cancelled. Consider moving if you need
                    //a lot of granularity
                    if (queue.TryTake(out task, TakeFrequency))
                    {
                        TryExecuteTask(task);
                    }
                }
            }
            finally { threadsExited.Signal(); }
        }

        /// <summary>Gets the maximum concurrency level this TaskScheduler is able to support.</summary>
        public override int MaximumConcurrencyLevel => (pool?.Length ?? 0) + 1;

        /// <summary>Gets an enumerable of the tasks currently scheduled on this scheduler.</summary>
        /// <returns>An enumerable of the tasks currently scheduled.</returns>
        protected override IEnumerable<Task> GetScheduledTasks() => queue.ToList();

        /// <summary>Queues a task to the scheduler.</summary>
        /// <param name="task">The task to be queued.</param> 
        protected override void QueueTask(Task task) => queue.Add(task);

        /// <summary>Determines whether a Task may be inlined.</summary>
        /// <param name="task">The task to be executed.</param>
        /// <param name="taskWasPreviouslyQueued"> 
        /// Whether the task was previously queued to the scheduler.
        /// </param> 
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => (pool == null || !taskWasPreviouslyQueued) && TryExecuteTask(task);

        /// <summary>Cleans up the scheduler by indicating that no more tasks will be queued.</summary>
        public void Dispose()
        {
            if (queue != null)
            {
                queue.CompleteAdding();
                if (threadsExited != null)
                {
                    // Waits at most 30 seconds for workers to exit; a worker still running after
                    // that may touch a disposed queue or event.
                    threadsExited.Wait(TakeFrequency);
                    threadsExited.Dispose();
                }
                queue.Dispose();
                queue = null;
            }
        }
    }
}
