/*
 * Runs every queued action in order on one background STA thread, so forms the tests create live
 * on a single UI thread. Run blocks the caller until its action has run there and rethrows any
 * exception the action raised. WaitFor and Pump run Application.DoEvents, which pumps the calling
 * thread's messages, so they belong inside an action given to Run.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TeltaTia.Tests
{
    /// <summary>
    /// One STA thread that owns every form the tests create, as the program's own UI thread does.
    /// </summary>
    public static class UiThread
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static UiThread()
        {
            Thread thread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks while the queue is empty, so the thread waits for
                // work rather than ending.
                foreach (Action action in queue.GetConsumingEnumerable())
                    action();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            queue.Add(() =>
            {
                // Catching keeps the thread alive for later actions, and the finally releases the
                // caller even on failure.
                try { action(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            if (!done.WaitOne(TimeSpan.FromMinutes(3)))
                throw new TimeoutException("The UI action did not finish.");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Pumps messages on the UI thread until the condition holds or the time runs out.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > until)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static void Pump(int milliseconds)
        {
            // The condition never holds, so this pumps for the full time.
            WaitFor(() => false, milliseconds);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            Control[] found = parent.Controls.Find(name, true);
            // Only the first match is returned; a match of another type throws
            // InvalidCastException.
            return found.Length == 0 ? null : (T)found[0];
        }
    }
}
