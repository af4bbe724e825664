// Stand-in for ParallelExtensionsExtras' LimitedConcurrencyLevelTaskScheduler (not served on NuGet):
// runs queued tasks on the thread pool, never more than the given number at the same time, in the
// order they were queued.
using System.Collections.Generic;
using System.Linq;

namespace System.Threading.Tasks.Schedulers
{
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        [ThreadStatic]
        private static bool _currentThreadIsWorking;

        private readonly LinkedList<Task> _tasks = new();
        private readonly int _maxDegreeOfParallelism;
        private int _runningWorkers;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            _maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public override int MaximumConcurrencyLevel => _maxDegreeOfParallelism;

        protected override void QueueTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);
                if (_runningWorkers < _maxDegreeOfParallelism)
                {
                    _runningWorkers++;
                    ThreadPool.UnsafeQueueUserWorkItem(_ => Work(), null);
                }
            }
        }

        private void Work()
        {
            _currentThreadIsWorking = true;
            try
            {
                while (true)
                {
                    Task next;
                    lock (_tasks)
                    {
                        if (_tasks.Count == 0)
                        {
                            _runningWorkers--;
                            return;
                        }

                        next = _tasks.First!.Value;
                        _tasks.RemoveFirst();
                    }

                    TryExecuteTask(next);
                }
            }
            finally
            {
                _currentThreadIsWorking = false;
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Only a thread already working for this scheduler runs a task inline, so the cap holds.
            if (!_currentThreadIsWorking) return false;
            if (taskWasPreviouslyQueued && !TryDequeue(task)) return false;
            return TryExecuteTask(task);
        }

        protected override bool TryDequeue(Task task)
        {
            lock (_tasks) return _tasks.Remove(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            lock (_tasks) return _tasks.ToArray();
        }
    }
}
