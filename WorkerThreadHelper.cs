/*
 * Keeps a process-wide registry of WorkerThread instances keyed by Id, and locks the dictionary
 * itself around its uses. Workers add themselves when started and are removed on stop or
 * auto-remove. StopAllThreads and AbortAllThreads walk a snapshot copy, because stopping a worker
 * removes it from the registry, and the dictionary being enumerated must not change.
 */
using System.Collections.Generic;
using System.Threading;

namespace TeltaTia
{
    public static class WorkerThreadHelper
    {
        public static void AddThreadItem(WorkerThread workerThread)
        {
            // This quick existence check takes its own lock, and the check inside the lock repeats
            // it. If a different instance is stored under the same Id, the indexer replaces it.
            if (workerThread.Id > 0 && ThreadItemExists(workerThread.Id))
                return;

            lock (_workerThreadItems)
            {
                try
                {
                    // ********************************************
                    // Just in case check that it is not in memory
                    // ********************************************
                    if (_workerThreadItems.ContainsKey(workerThread.Id))
                        if (_workerThreadItems[workerThread.Id] == workerThread)
                            return;
                    // ********************************************

                    _workerThreadItems[workerThread.Id] = workerThread;
                }
                catch
                {
                }
            }
        }

        public static void RemoveThreadItem(WorkerThread workerThread)
        {
            lock (_workerThreadItems)
            {
                if (_workerThreadItems.ContainsKey(workerThread.Id))
                    _workerThreadItems.Remove(workerThread.Id);
            }
        }

        public static bool ThreadItemExists(long workerThreadId)
        {
            bool exists = false;

            lock (_workerThreadItems)
            {
                exists = _workerThreadItems.ContainsKey(workerThreadId);
            }

            return exists;
        }

        /// <summary>
        /// The copy is taken under the lock, so later registry changes do not affect it. The
        /// WorkerThread objects themselves are shared with the registry, not copied.
        /// </summary>
        public static Dictionary<long, WorkerThread> GetCopyOfWorkerThreadItems()
        {
            Dictionary<long, WorkerThread> copyOf;

            lock (_workerThreadItems)
            {
                copyOf = new Dictionary<long, WorkerThread>(_workerThreadItems);
            }

            return copyOf;
        }

        public static int WorkerThreadItemsCount
        {
            get { return _workerThreadItems.Count; }
        }

        public static void StopAllThreads()
        {
            Dictionary<long, WorkerThread> workerThreads;

            lock (_workerThreadItems)
            {
                // GetCopyOfWorkerThreadItems locks the same object again. Monitor locks are
                // reentrant on one thread, so this does not deadlock.
                workerThreads = GetCopyOfWorkerThreadItems();
            }

            if (workerThreads != null)
                foreach (WorkerThread workerThread in workerThreads.Values)
                {
                    try
                    {
                        // This is a non-waiting stop. Exceptions are swallowed so that one failing
                        // worker does not keep the rest from being stopped.
                        workerThread.StopThread();
                    }
                    catch
                    {
                    }
                }
        }

        public static void AbortAllThreads()
        {
            Dictionary<long, WorkerThread> workerThreads;

            lock (_workerThreadItems)
            {
                workerThreads = GetCopyOfWorkerThreadItems();
            }

            if (workerThreads != null)
                foreach (WorkerThread workerThread in workerThreads.Values)
                {
                    try
                    {
                        // The timer is disarmed before the abort, so no new tick starts the
                        // callback again. This includes timers between ticks.
                        if (workerThread is TimerThread)
                            (workerThread as TimerThread).StopTimer();

                        // Workers that are not currently executing have no recorded Thread and are
                        // skipped.
                        if (workerThread.Thread == null)
                            continue;

                        // Abort is called only while the running event is set, that is, while a
                        // callback is actually executing.
                        if (workerThread.IsRunning())
                            workerThread.Thread.Abort();
                    }
                    catch
                    {
                    }
                }
        }

        /// <summary>
        /// The dictionary is shared by all threads and also serves as the lock object for the
        /// methods above.
        /// </summary>
        private static Dictionary<long, WorkerThread> _workerThreadItems = new Dictionary<long, WorkerThread>();
    }
}
