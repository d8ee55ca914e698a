/*
 * Tests the library's threading helpers: AsyncTask on a real form, then WorkerThread, TimerThread
 * and the WorkerThreadHelper registry. Each test starts work, then waits on events or polls until
 * a flag, a status or LastEndTime changes. Whether a thread still has an entry in the registry is
 * checked through ThreadItemExists with the thread's Id. Waits are bounded, so a helper that hangs
 * makes an assertion fail instead of blocking the run.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TeltaTia.Tests
{
    /// <summary>
    /// AsyncTask, WorkerThread, TimerThread and WorkerThreadHelper of the program's library. They run alone,
    /// after the other classes: StopAllThreads and AbortAllThreads reach every registered thread.
    /// </summary>
    [CollectionDefinition("Thread registry", DisableParallelization = true)]
    public class ThreadRegistryCollection
    {
    }

    [Collection("Thread registry")]
    public class LibraryThreadTests
    {
        /// <summary>
        /// Returns false instead of throwing when the condition stays false for the whole time, so
        /// callers wrap it in Assert.True. Without a second argument it waits 10000 ms.
        /// </summary>
        private static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            return SpinWait.SpinUntil(condition, milliseconds);
        }

        [Fact]
        public void AsyncTaskRunsOffTheUiThreadAndCallsSuccessErrorOrCancel()
        {
            // The body runs inside UiThread.Run, so uiThread below is the id of the thread that
            // owns the form and its controls.
            UiThread.Run(() =>
            {
                using (Form form = new Form { ClientSize = new Size(400, 200) })
                {
                    Panel panel = new Panel { Name = "panel", Dock = DockStyle.Fill };
                    form.Controls.Add(panel);
                    form.Show();
                    ProgressForm progress = new ProgressForm();
                    // workThread starts equal to uiThread, so the NotEqual check further down
                    // passes only if the work delegate ran and recorded another thread.
                    int uiThread = Thread.CurrentThread.ManagedThreadId, workThread = uiThread;
                    object result = null;
                    AsyncTask task = new AsyncTask(panel, progress, "Counting", "Count");
                    task.Success = r => result = r;
                    // The work returns 42, and Success later receives it as its object result. The
                    // calls on progress come from the work thread.
                    task.Run(() =>
                    {
                        workThread = Thread.CurrentThread.ManagedThreadId;
                        progress.ShowProgress(0, 10);
                        progress.SetProgressValue(5);
                        return 42;
                    });
                    // Success is called some time after Run returns, so the test polls for result
                    // instead of reading it at once.
                    Assert.True(UiThread.WaitFor(() => result != null));
                    Assert.Equal(42, result);
                    Assert.NotEqual(uiThread, workThread);
                    // After success the progress form is hidden again and the panel is enabled
                    // again. The cancel case below shows the panel is disabled while work runs.
                    Assert.True(UiThread.WaitFor(() => !progress.Visible && panel.Enabled));

                    Exception error = null;
                    task = new AsyncTask(panel, progress, "Failing");
                    task.Error = e => error = e;
                    // Wrapping the lambda in MethodInvoker selects the Run overload for work with
                    // no result. The exception thrown there reaches Error with its message
                    // unchanged.
                    task.Run(new MethodInvoker(() => { throw new InvalidOperationException("failed"); }));
                    Assert.True(UiThread.WaitFor(() => error != null));
                    Assert.Equal("failed", error.Message);

                    bool cancelled = false, succeeded = false, workEnded = false;
                    // release keeps the work blocked in WaitOne, so the task is still running when
                    // Cancel is clicked.
                    ManualResetEvent release = new ManualResetEvent(false);
                    task = new AsyncTask(panel, progress, "Waiting");
                    task.Success = r => succeeded = true;
                    task.Cancel = () => cancelled = true;
                    task.Run(() => { release.WaitOne(); workEnded = true; return 1; });
                    // Looks up the progress form's cancel button by its control name.
                    Button cancel = UiThread.Find<Button>(progress, "btnCancel");
                    Assert.True(UiThread.WaitFor(() => progress.Visible && cancel.Visible && !panel.Enabled));
                    cancel.PerformClick();
                    Assert.True(UiThread.WaitFor(() => cancelled));
                    // Releasing only after Cancel has been reported shows what happens to
                    // cancelled work. If the work went on, workEnded would be set and Success
                    // would be called within the pump below.
                    release.Set();
                    UiThread.Pump(300);
                    Assert.False(succeeded);
                    // workEnded staying false shows the work did not get past WaitOne after
                    // release. So cancelling ends the work itself within that time, not only its
                    // result.
                    Assert.False(workEnded);
                    Assert.True(UiThread.WaitFor(() => !progress.Visible && panel.Enabled));
                }
            });
        }

        [Fact]
        public void WorkerThreadRunsCompletesStopsAndAborts()
        {
            // Named workers one after another reuse pool threads, whose name can be set only once.
            for (int i = 0; i < 20; i++)
            {
                ManualResetEvent completed = new ManualResetEvent(false);
                object ran = null;
                WorkerThread worker = new WorkerThread("Library test worker " + i);
                // OnCompleted is raised after the callback returns, so once completed is set, ran
                // and Status can be read.
                worker.OnCompleted += w => completed.Set();
                // StartThread returns true when the worker starts. Its second argument reaches the
                // callback as state.
                Assert.True(worker.StartThread(state => ran = state, i));
                Assert.True(completed.WaitOne(5000));
                Assert.Equal(i, ran);
                Assert.Equal(WorkerThreadStatus.Completed, worker.Status);
            }

            ManualResetEvent started = new ManualResetEvent(false);
            bool left = false, stopped = false;
            WorkerThread polite = new WorkerThread("Library test polite");
            polite.OnStopped += w => stopped = true;
            // The callback polls IsStopping every 10 ms and sets left as it leaves, so a stop
            // request can be seen to end the loop.
            polite.StartThread(state => { started.Set(); while (!polite.IsStopping()) Thread.Sleep(10); left = true; });
            Assert.True(started.WaitOne(5000));
            Assert.True(WorkerThreadHelper.ThreadItemExists(polite.Id));
            // When StopThread(5) returns, the loop has already left and OnStopped has been raised,
            // so this overload waits for the worker. Afterwards the status is back to None and the
            // Id has left the registry.
            polite.StopThread(5);
            Assert.True(left && stopped);
            Assert.Equal(WorkerThreadStatus.None, polite.Status);
            Assert.False(WorkerThreadHelper.ThreadItemExists(polite.Id));

            // StopThread() only asks; a stopped worker starts again; StopThread(true) waits for a
            // running worker and returns for a finished one.
            started.Reset();
            left = false;
            WorkerThread asked = new WorkerThread("Library test asked");
            // The 100 ms sleep after the request means a StopThread call that does not wait
            // returns while left is still false.
            WaitCallback leaveWhenAsked = state => { started.Set(); while (!asked.IsStopping()) Thread.Sleep(10); Thread.Sleep(100); left = true; };
            asked.StartThread(leaveWhenAsked);
            Assert.True(started.WaitOne(5000));
            asked.StopThread();
            // StopThread() returns before the worker ends, so the test polls for left and
            // IsStopped.
            Assert.True(Until(() => left && asked.IsStopped()));
            started.Reset();
            left = false;
            // The same WorkerThread object starts again after it has stopped.
            Assert.True(asked.StartThread(leaveWhenAsked));
            Assert.True(started.WaitOne(5000));
            asked.StopThread(true);
            Assert.True(left);
            // StopThread(true) on a worker that has already ended runs on a Task, so if it hung
            // the five second Wait would fail instead of blocking the test.
            Assert.True(System.Threading.Tasks.Task.Run(() => asked.StopThread(true)).Wait(5000));

            started.Reset();
            bool finished = false;
            WorkerThread stubborn = new WorkerThread("Library test stubborn");
            // The callback sleeps without end, so only the abort can end it, and finished stays
            // false.
            stubborn.StartThread(state => { started.Set(); Thread.Sleep(Timeout.Infinite); finished = true; });
            Assert.True(started.WaitOne(5000));
            stubborn.AbortThread();
            // LastEndTime leaves DateTime.MinValue once the thread has ended, so these tests use
            // it to tell that a run has ended.
            Assert.True(Until(() => stubborn.LastEndTime != DateTime.MinValue));
            Assert.False(finished);
            Assert.False(stubborn.IsRunning());
            Assert.False(WorkerThreadHelper.ThreadItemExists(stubborn.Id));
        }

        [Fact]
        public void TimerThreadTicksSuspendsResumesExecutesOnceAndStops()
        {
            int ticks = 0;
            object onceState = null;
            // Timed ticks reach the callback with the null state given here, while ExecuteOnce
            // passes its own non-null state. That lets the callback count the two kinds of call
            // apart.
            TimerThread timer = TimerThread.Start(state =>
            {
                if (state != null)
                    onceState = state;
                else
                    Interlocked.Increment(ref ticks);
            }, null, 0, 50, "Library test timer");
            // At least two ticks show the timer repeats, not just runs once.
            Assert.True(Until(() => ticks >= 2));
            Assert.True(WorkerThreadHelper.ThreadItemExists(timer.Id));

            Assert.True(timer.SuspendTimer());
            Assert.True(timer.IsTimerSuspended);
            // The first sleep lets a tick that was already running end. The count is then sampled
            // and must not change over the next 300 ms.
            Thread.Sleep(200);
            int suspendedAt = ticks;
            Thread.Sleep(300);
            Assert.Equal(suspendedAt, ticks);

            // ExecuteOnce runs the callback before it returns, even while the timer is suspended,
            // and it adds no tick.
            Assert.True(timer.ExecuteOnce("once"));
            Assert.Equal("once", onceState);
            Assert.Equal(suspendedAt, ticks);

            Assert.True(timer.ResumeTimer(0));
            Assert.False(timer.IsTimerSuspended);
            // Two more ticks after ResumeTimer(0) show that timed runs go on again.
            Assert.True(Until(() => ticks >= suspendedAt + 2));

            bool stopped = false;
            timer.OnStopped += w => stopped = true;
            timer.StopThread();
            // OnStopped has been raised by the time StopThread returns, and Period reads -1
            // afterwards.
            Assert.True(stopped);
            Assert.Equal(-1, timer.Period);
            Thread.Sleep(200);
            int stoppedAt = ticks;
            Thread.Sleep(300);
            Assert.Equal(stoppedAt, ticks);
            Assert.False(WorkerThreadHelper.ThreadItemExists(timer.Id));
        }

        [Fact]
        public void TimerThreadRunsWhenAskedSoonAfterARunAndStaysStoppedWhenStoppedDuringOne()
        {
            int ticks = 0;
            object onceState = null;
            TimerThread timer = TimerThread.Start(state =>
            {
                if ("fail".Equals(state))
                    throw new InvalidOperationException("failed");
                if (state != null)
                    onceState = state;
                else
                    Interlocked.Increment(ref ticks);
            }, null, 0, 3000, "Library test slow timer");
            // Waits for the first tick and for its end, so the later calls find the timer between
            // runs.
            Assert.True(Until(() => ticks == 1 && timer.LastEndTime != DateTime.MinValue));
            Assert.True(timer.ExecuteOnce("once"));
            Assert.Equal("once", onceState);
            // An exception thrown by the callback during ExecuteOnce reaches the caller.
            Assert.Throws<InvalidOperationException>(() => timer.ExecuteOnce("fail"));
            // ObjectState is null after both once calls, the one that worked and the one that
            // threw.
            Assert.Null(timer.ObjectState);
            Assert.True(timer.RestartTimer());
            // A second tick within 1500 ms can come only from RestartTimer, which starts a run
            // soon.
            Assert.True(Until(() => ticks == 2, 1500));
            timer.StopThread();

            ticks = 0;
            ManualResetEvent release = new ManualResetEvent(false);
            // Each run counts itself and then blocks on release, so the test can stop the timer
            // while a run is still inside the callback.
            timer = TimerThread.Start(state => { Interlocked.Increment(ref ticks); release.WaitOne(); }, null, 0, 50, "Library test blocked timer");
            Assert.True(Until(() => ticks == 1));
            // StopTimer is called while the first run is blocked. After release lets that run end,
            // the count must stay at one.
            Assert.True(timer.StopTimer());
            release.Set();
            Assert.True(Until(() => timer.LastEndTime != DateTime.MinValue));
            Thread.Sleep(300);
            Assert.Equal(1, ticks);
            // StopThread ends the thread and removes its registry entry after StopTimer.
            timer.StopThread();
        }

        [Fact]
        public void WorkerThreadHelperTracksAndStopsItsThreads()
        {
            // Both workers signal once when they start, so the wait below ends only when both are
            // running.
            CountdownEvent started = new CountdownEvent(2);
            WorkerThread first = new WorkerThread("Library test first"), second = new WorkerThread("Library test second");
            foreach (WorkerThread worker in new[] { first, second })
                worker.StartThread(state => { started.Signal(); while (!worker.IsStopping()) Thread.Sleep(10); });
            Assert.True(started.Wait(5000));
            // GetCopyOfWorkerThreadItems returns a map keyed by the thread Id.
            Assert.True(WorkerThreadHelper.GetCopyOfWorkerThreadItems().ContainsKey(first.Id));
            Assert.True(WorkerThreadHelper.ThreadItemExists(second.Id));

            // StopAllThreads asks every registered thread to stop. Both loops then leave and both
            // entries leave the registry.
            WorkerThreadHelper.StopAllThreads();
            Assert.True(Until(() => !first.IsRunning() && !second.IsRunning()));
            Assert.False(WorkerThreadHelper.ThreadItemExists(first.Id));
            Assert.False(WorkerThreadHelper.ThreadItemExists(second.Id));

            // A timer between ticks is stopped too.
            int ticks = 0;
            TimerThread timer = TimerThread.Start(state => Interlocked.Increment(ref ticks), null, 0, 50, "Library test idle timer");
            // Waiting for a finished tick leaves the timer between ticks when AbortAllThreads is
            // called.
            Assert.True(Until(() => ticks >= 1 && timer.LastEndTime != DateTime.MinValue));
            WorkerThreadHelper.AbortAllThreads();
            // The 100 ms pause lets a run that was just starting end before the count is sampled.
            Thread.Sleep(100);
            int abortedAt = ticks;
            Thread.Sleep(300);
            Assert.Equal(abortedAt, ticks);
            // Stops the timer thread as well after the abort.
            timer.StopThread();
        }
    }
}
