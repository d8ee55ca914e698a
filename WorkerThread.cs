using System;
using System.Threading;

namespace TeltaTia
{
    [System.Diagnostics.DebuggerDisplay("Id={Id}, Name={ThreadName}, Action={CurrentAction}, Status={Status}, Type={Type}")]
    public class WorkerThread
    {
        /// <summary>
        /// Guards the static ID counter so that concurrent constructors never hand out the same Id.
        /// </summary>
        public static object IDSyncObject = new object();
        public static long ID = 0;

        /// <summary>
        /// Unique worker thread Id.
        /// </summary>
        public long Id { get; set; }

        public int ThreadId { get; set; }

        /// <summary>
        /// Remove a worker thread from the Worker Thread Items collection after 
        /// finishing the work and invoking the event handler.
        /// </summary>
        public bool AutoRemove { get; set; }

        /// <summary>
        /// Represents the current status of the worker thread.
        /// </summary>
        public WorkerThreadStatus Status { get; protected set; }

        /// <summary>
        /// Represents the type of the operation that will be performed by the worker
        /// thread: Worker or Timer.
        /// </summary>
        public virtual WorkerThreadType Type
        {
            get { return WorkerThreadType.Worker; }
        }

        /// <summary>
        /// The Thread object that is doing the work.
        /// </summary>
        public Thread Thread { get; set; }

        /// <summary>
        /// The name of the thread that is doing the work.
        /// </summary>
        public string ThreadName { get; set; }

        /// <summary>
        /// The current action or task being performed by the worker thread.
        /// </summary>
        public string CurrentAction { get; set; }

        /// <summary>
        /// Reference to the worker thread function that will do the work.
        /// </summary>
        public WaitCallback WorkerCallback { get; set; }

        /// <summary>
        /// State info (parameter) to be used by the worker thread.
        /// </summary>
        public object ObjectState { get; set; }

        /// <summary>
        /// Stores the state of the WorkerCallback function execution context.
        /// </summary>
        public ExecutionContext WorkerContext { get; set; }

        /// <summary>
        /// Date/Time when the thread started processing the work.
        /// </summary>
        public DateTime LastStartTime { get; set; }

        /// <summary>
        /// Date/Time when the thread finished processing the work. If the value is 
        /// MinValue, that means that the thread is still processing the work.
        /// </summary>
        public DateTime LastEndTime { get; set; }

        /// <summary>
        /// OnStarted event handler.
        /// </summary>
        public event WorkerThreadEventHandler OnStarted;

        /// <summary>
        /// OnCompleted event handler.
        /// </summary>
        public event WorkerThreadEventHandler OnCompleted;

        /// <summary>
        /// OnStopped event handler.
        /// </summary>
        public event WorkerThreadEventHandler OnStopped;

        private int _checkStoppingDivisor = 5;

        public WorkerThread()
        {
            lock (WorkerThread.IDSyncObject)
            {
                // Pre-increment makes the first Id 1, so an Id of 0 never belongs to a constructed
                // instance.
                Id = ++WorkerThread.ID;
            }

            ThreadName = string.Empty;
            CurrentAction = string.Empty;
            LastStartTime = DateTime.MinValue;
            LastEndTime = DateTime.MinValue;
            AutoRemove = false;
            Status = WorkerThreadStatus.None;

            // Both events start unsignalled: a new instance is neither running nor stopping until
            // its callback begins. The slim events hold no OS handle, so nothing needs disposing.
            this._isRunningEvent = new ManualResetEventSlim(false);
            this._isStoppingEvent = new ManualResetEventSlim(false);
        }

        public WorkerThread(string threadName)
            : this()
        {
            ThreadName = threadName;
        }

        /// <summary>
        /// Start a new worker thread.
        /// </summary>
        /// <param name="callback">
        /// The WaitCallback function that will be executed by the worker thread.
        /// </param>
        /// <param name="state">
        /// </param>
        /// <param name="name">
        /// Name for the worker thread.
        /// </param>
        /// <param name="action">
        /// Friendly action message for the worker thread function.
        /// </param>
        /// <param name="autoRemoveOnCompleted">
        /// True to remove the worker thread from the binding list after finish
        /// or False for keep it for future use until you call the ClearThread
        /// manually.
        /// </param>
        /// <returns></returns>
        public static WorkerThread Start(WaitCallback callback, object state = null, string name = null, string action = null, bool autoRemoveOnCompleted = false)
        {
            WorkerThread workerThread = new WorkerThread();

            workerThread.StartThread(callback, state, name, action, autoRemoveOnCompleted);

            return workerThread;
        }

        /// <summary>
        /// Start a new worker thread.
        /// </summary>
        /// <param name="callback">
        /// The WaitCallback function that will be executed by the worker thread.
        /// </param>
        /// <param name="state">
        /// </param>
        /// <param name="name">
        /// Name for the worker thread.
        /// </param>
        /// <param name="action">
        /// Friendly action message for the worker thread function.
        /// </param>
        /// <param name="autoRemoveOnCompleted">
        /// True to remove the worker thread from the binding list after finish
        /// or False for keep it for future use until you call the ClearThread
        /// manually.
        /// </param>
        /// <returns></returns>
        public bool StartThread(WaitCallback callback, object state = null, string name = null, string action = null, bool autoRemoveOnCompleted = false)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            WorkerCallback = callback;
            ObjectState = state;

            // An empty name keeps the existing ThreadName, so a name given to the constructor
            // survives a call that passes an empty string.
            if (name != null && !string.IsNullOrEmpty(name))
                ThreadName = name;

            if (action != null)
                CurrentAction = action;

            // The caller's execution context is captured here and later replayed on the pool
            // thread by ExecutionContext.Run.
            WorkerContext = ExecutionContext.Capture();

            AutoRemove = autoRemoveOnCompleted;

            // The item is registered before the status check, so even a call that returns false
            // leaves the instance in the registry.
            WorkerThreadHelper.AddThreadItem(this);

            // A worker that is already queued, running or stopping is not queued again; the call
            // returns false instead.
            bool canQueue = !(Status == WorkerThreadStatus.Queued ||
                              Status == WorkerThreadStatus.Running ||
                              Status == WorkerThreadStatus.Stopping);

            if (!canQueue)
                return false;

            Status = WorkerThreadStatus.Queued;

            // A new start clears an earlier stop request, so a stopped worker runs again.
            SetStoppingEvent(false);

            // Try to use the ThreadPool.
            if (!ThreadPool.QueueUserWorkItem(WaitCallbackFunction, this))
            {
                // Error: Create a new thread using default ThreadStack size.
                Status = WorkerThreadStatus.ManuallyStarted;

                Thread newThread = new Thread(WaitCallbackFunction);

                newThread.Start(this);
            }

            return true;
        }

        /// <summary>
        /// Stop the thread by using the "stopping" event suggestion. Do not wait.
        /// </summary>
        public void StopThread()
        {
            StopThread(false);
        }

        /// <summary>
        /// Stop the thread by using the "stopping" event suggestion.
        /// </summary>
        public void StopThread(bool waitToStop)
        {
            // -1: the thread is never aborted.
            StopThread(waitToStop, -1);
        }

        /// <summary>
        /// Stop the thread by using the "stopping" event suggestion, and wait for
        /// the thread to finish for the indicated seconds time, after that 
        /// meanwhile, abort the thread and wait for it to finish.
        /// </summary>
        /// <param name="abortAfterSeconds">
        /// Seconds to wait for the thread to stop before aborting it.
        /// </param>
        public void StopThread(int abortAfterSeconds)
        {
            StopThread(false, abortAfterSeconds);
        }

        protected virtual void StopThread(bool waitToStop, int abortAfter)
        {
            // The stopping flag is raised first, so a callback that polls IsStopping can exit on
            // its own before any abort is attempted.
            SetStoppingEvent(true);

            // This test only matches when the calling thread was given exactly the name "UI
            // Thread"; any other thread, including one with no name, runs the stop inline.
            if (Thread.CurrentThread.Name == "UI Thread")
            {
                // The Async Stop function must be executed in a thread.
                // Because we are on the UI thread we need to launch the 
                // Stop function synchronous in another new and temporary thread.
                WaitCallback stopThread = (state) =>
                {
                    this.StopThread(waitToStop, abortAfter);
                };

                // The helper worker is auto-removed, so it leaves the registry when it finishes.
                // Its name carries the target's Id so it can be told apart in the registry.
                Start(stopThread, null, string.Format("{0} (Stopping Id={1})", this.ThreadName, this.Id), string.Empty, true);

                return; // Do not further execute this thread.
            }

            try
            {
                OnBeforeThreadStop();

                // Wait until this thread stops...
                if (waitToStop)
                {
                    // Wait forever until the thread finishes...
                    IsStopped(-1);

                    Status = WorkerThreadStatus.Stopped;
                }
                // Or wait for some time until it stops...
                else if (abortAfter > 0 && !IsStopped(abortAfter * 1000) || abortAfter == 0 && IsRunning())
                {
                    try
                    {
                        try
                        {
                            Thread.Abort();
                        }
                        catch
                        {

                        }
                    }
                    finally
                    {
                        Status = WorkerThreadStatus.Aborted;

                        // Completed is raised here for aborted workers, because the worker's own
                        // finally skips that event once Status is Aborted.
                        RaiseCompletedEvent();
                    }
                }
            }
            catch
            {
           
            }
            finally
            {
                // The finally guarantees cleanup and the Stopped event even when the abort path
                // throws.
                OnAfterThreadStop();
            }
        }

        /// <summary>
        /// Called before StopThread()
        /// </summary>
        protected virtual void OnBeforeThreadStop()
        {
        }

        /// <summary>
        /// Called after StopThread()
        /// </summary>
        protected virtual void OnAfterThreadStop()
        {
            try
            {
                // Order matters: the item leaves the registry and drops its callback and state
                // before Stopped is raised. The handlers are then cleared, so Stopped reaches
                // current subscribers once and later raises find no handlers.
                WorkerThreadHelper.RemoveThreadItem(this);

                WorkerCallback = null;
                ObjectState = null;

                Status = WorkerThreadStatus.None;

                RaiseStoppedEvent();
            }
            finally
            {
                ClearAllEvents();

                // This static hook runs after every stop of every instance, not just this one.
                if (AfterThreadStoppedCallback != null)
                    AfterThreadStoppedCallback();
            }
        }

        /// <summary>
        /// Abort the thread immediately.
        /// </summary>
        public void AbortThread()
        {
            try
            {
                OnBeforeThreadStop();

                // If this thread is still running, then abort it...
                if (!IsStopped() && Thread != null)
                {
                    try
                    {
                        Thread.Abort();
                    }
                    catch (System.ObjectDisposedException)
                    {
                    }
                    catch (System.Threading.ThreadInterruptedException)
                    {
                    }
                    catch (System.Threading.ThreadAbortException)
                    {
                    }
                    catch (System.Security.SecurityException)
                    {
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch
            {
            
            }
            finally
            {
                OnAfterThreadStop();
            }
        }

        /// <summary>
        /// Checkup variable to know if the thread is running an action.
        /// </summary>
        private ManualResetEventSlim _isRunningEvent = null;
        public void SetRunningEvent(bool isRunning)
        {
            if (isRunning)
            {
                _isRunningEvent.Set();

                Status = WorkerThreadStatus.Running;
            }
            else
            {
                _isRunningEvent.Reset();

                // Ending a run keeps a Cancelled or Aborted status. Only a normal finish turns the
                // status into Completed.
                if (Status != WorkerThreadStatus.Cancelled &&
                    Status != WorkerThreadStatus.Aborted)
                    Status = WorkerThreadStatus.Completed;
            }
        }

        public bool IsRunning()
        {
            return _isRunningEvent.Wait(0);
        }

        public bool IsRunning(int millisecondsTimeout)
        {
            return _isRunningEvent.Wait(millisecondsTimeout);
        }

        /// <summary>
        /// Checkup variable to know when the thread is asking to stop.
        /// </summary>
        private ManualResetEventSlim _isStoppingEvent = null;
        public void SetStoppingEvent(bool isStopping)
        {
            if (isStopping)
            {
                this._isStoppingEvent.Set();
            }
            else
            {
                this._isStoppingEvent.Reset();
            }
        }

        public bool IsStopping()
        {
            return this._isStoppingEvent.Wait(0);
        }

        private int _checkStoppingCount = 0;

        public bool IsStoppingThrottled()
        {
            // This check only consults the stopping event on every Nth call, where N is
            // _checkStoppingDivisor (default 5). Calls 1 to 4 return false and call 5 checks. A
            // divisor of 0 makes the modulo throw DivideByZeroException.
            if ((++_checkStoppingCount % _checkStoppingDivisor) != 0)
                return false;

            _checkStoppingCount = 0;

            return IsStopping();
        }

        public bool IsStoppingThrottled(bool resetCheckStoppingCount, int newCheckStoppingDivisor)
        {
            if (resetCheckStoppingCount)
                _checkStoppingCount = 0;

            // The new divisor persists for all later IsStoppingThrottled calls, not just this one.
            _checkStoppingDivisor = newCheckStoppingDivisor;

            return IsStoppingThrottled();
        }

        public bool IsStopped()
        {
            return !IsRunning();
        }

        /// <summary>
        /// Waits up to the timeout for the run to end and tells whether it ended; a timeout of -1
        /// waits indefinitely.
        /// </summary>
        public bool IsStopped(int millisecondsTimeout)
        {
            return SpinWait.SpinUntil(IsStopped, millisecondsTimeout);
        }

        public bool IsInAction()
        {
            if (IsRunning())
                return true;

            return IsStopping();
        }

        public void ClearAllEvents()
        {
            OnStarted = null;
            OnCompleted = null;
            OnStopped = null;
        }

        public void ClearStartedEvent()
        {
            OnStarted = null;
        }

        public void ClearCompletedEvent()
        {
            OnCompleted = null;
        }

        public void ClearStoppedEvent()
        {
            OnStopped = null;
        }

        public void RaiseStartedEvent()
        {
            if (OnStarted != null)
                OnStarted(this);
        }

        public void RaiseCompletedEvent()
        {
            if (OnCompleted != null)
                OnCompleted(this);
        }

        public void RaiseStoppedEvent()
        {
            if (OnStopped != null)
                OnStopped(this);
        }

        public virtual void ClearThread()
        {
            // ClearThread gives the worker up to 5 seconds to stop before it is aborted. Setting
            // AutoRemove first means a worker still finishing removes itself from the registry
            // when its callback returns.
            AutoRemove = true;

            StopThread(5);

            if (IsStopped())
                WorkerThreadHelper.RemoveThreadItem(this);
            else
                AutoRemove = true;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void WaitCallbackFunction(object state)
        {
            // A duplicate dispatch is dropped while a run is in progress or a stop has been
            // requested. StartThread resets the stopping event, so only a stop requested after
            // the start drops the run.
            if (IsRunning() || IsStopping())
                return;

            try
            {
                SetRunningEvent(true);

                LastStartTime = DateTime.Now;
                LastEndTime = DateTime.MinValue;

                // Thread is only non-null while the callback executes, which is what AbortThread
                // and AbortAllThreads rely on.
                Thread = System.Threading.Thread.CurrentThread;
                ThreadId = AppDomain.GetCurrentThreadId();

                // Only a thread with no name yet is renamed, as in TimerThread: pool threads are
                // reused, and setting Name twice on the same thread throws.
                if (string.IsNullOrEmpty(Thread.CurrentThread.Name) && !string.IsNullOrEmpty(ThreadName))
                    Thread.CurrentThread.Name = ThreadName;

                RaiseStartedEvent();

                if (WorkerCallback != null)
                {
                    try
                    {
                        // Invoke the WorkerCallback function in the same 
                        // execution context where this function was started...
                        ExecutionContext.Run(this.WorkerContext,
                                             new ContextCallback(ContextCallbackFunction),
                                             this);
                    }
                    catch
                    {
                    }
                }
            }
            finally
            {
                // The running flag is reset first, so Completed handlers already see IsRunning()
                // as false and Status as Completed.
                SetRunningEvent(false);

                Thread = null;

                if (Status != WorkerThreadStatus.Aborted)
                    RaiseCompletedEvent();

                if (AutoRemove)
                    WorkerThreadHelper.RemoveThreadItem(this);

                // LastEndTime is stamped last; while it is MinValue, a run is in progress.
                LastEndTime = DateTime.Now;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private void ContextCallbackFunction(object state)
        {
            WorkerThread workerThread = state as WorkerThread;
            if (workerThread == null)
                return;

            workerThread.WorkerCallback(workerThread.ObjectState);
        }

        public delegate void AfterThreadStoppedDelegate();
        public static AfterThreadStoppedDelegate AfterThreadStoppedCallback;
    }
}
