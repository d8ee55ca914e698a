// Stand-in for System.Management (WMI) on machines without it: event watchers. A watcher receives
// the events of its query's class that the stand-in's cluster methods raise in this process, from
// its first WaitForNextEvent until Stop.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace System.Management
{
    /// <summary>
    /// Watchers join a shared list on their first wait. Raise copies that list and queues the event
    /// on each watcher whose namespace, class and query conditions match, waking its waiting
    /// thread.
    /// </summary>
    public class EventWatcherOptions
    {
        /// <summary>
        /// The context argument is dropped here, while the library keeps it in a Context property.
        /// </summary>
        public EventWatcherOptions(object context, TimeSpan timeout, int blockSize)
        {
            Timeout = timeout;
            BlockSize = blockSize;
        }

        public TimeSpan Timeout { get; set; }
        public int BlockSize { get; set; }
    }

    public class ManagementEventWatcher : IDisposable
    {
        private static readonly List<ManagementEventWatcher> Subscribed = new List<ManagementEventWatcher>();
        private readonly Queue<ManagementBaseObject> _events = new Queue<ManagementBaseObject>();
        private readonly ManagementScope _scope;
        private readonly string[] _query;

        public ManagementEventWatcher(ManagementScope scope, EventQuery query)
        {
            _scope = scope;
            _query = Repository.ParseQuery(query.QueryString);
            Options = new EventWatcherOptions(null, TimeSpan.MaxValue, 1);
        }

        public EventWatcherOptions Options { get; set; }

        /// <summary>The next event; ManagementException when none comes within Options.Timeout.</summary>
        public ManagementBaseObject WaitForNextEvent()
        {
            if (!_scope.IsConnected)
                _scope.Connect();
            lock (Subscribed)
                if (!Subscribed.Contains(this))
                    Subscribed.Add(this);
            Stopwatch watch = Stopwatch.StartNew();
            lock (_events)
            {
                while (_events.Count == 0)
                {
                    int left = Options.Timeout == TimeSpan.MaxValue ? Timeout.Infinite : (int)Math.Max(0, (Options.Timeout - watch.Elapsed).TotalMilliseconds);
                    if (left == 0 || !Monitor.Wait(_events, left))
                        throw new ManagementException("Timed out", ManagementStatus.Timedout);
                }
                return _events.Dequeue();
            }
        }

        public void Stop()
        {
            lock (Subscribed)
                Subscribed.Remove(this);
        }

        public void Dispose()
        {
            Stop();
        }

        internal static void Raise(ManagementPath scope, ManagementBaseObject e)
        {
            ManagementEventWatcher[] watchers;
            lock (Subscribed)
                watchers = Subscribed.ToArray();
            foreach (ManagementEventWatcher watcher in watchers)
            {
                if (!string.Equals(watcher._scope.Path.NamespacePath, scope.NamespacePath, StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(watcher._query[0], (string)e.Element.Attribute("class"), StringComparison.OrdinalIgnoreCase) ||
                    !Repository.Matches(e.Element, watcher._query))
                    continue;
                lock (watcher._events)
                {
                    watcher._events.Enqueue(e);
                    Monitor.PulseAll(watcher._events);
                }
            }
        }
    }
}
