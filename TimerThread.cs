using System;
using System.Threading;

namespace TeltaTia
{
    [System.Diagnostics.DebuggerDisplay("Id={Id}, Name={ThreadName}, Action={CurrentAction}, Status={Status}, Type={Type}")]
    public class TimerThread : WorkerThread
    {
        /// <summary>
        /// Represents the type of the operation that will be performed by the worker
        /// thread: Worker or Timer.
        /// </summary>
        public override WorkerThreadType Type
        {
            get { return WorkerThreadType.Timer; }
        }

        /// <summary>
        /// Assigning null disposes the old timer and marks the schedule as disabled (-1/-1). A
        /// non-null assignment does not dispose the previous timer.
        /// </summary>
        protected Timer Timer
        {
            get { return _Timer; }
            set
            {
                if (value == null)
                {
                    if (_Timer != null)
                        _Timer.Dispose();

                    // -1 is Timeout.Infinite for System.Threading.Timer, meaning the timer does
                    // not fire.
                    this.DueTime = -1;
                    this.Period = -1;
                }

                _Timer = value;
            }
        }
        private Timer _Timer = null;

        internal TimerCallback TimerCallback { get; set; }
        public int DueTime { get; protected set; }
        public int Period { get; protected set; }
        protected bool SuspendTimerDuringExecution { get; set; }

        public TimerThread()
        {
            DueTime = -1;
            Period = -1;
            SuspendTimerDuringExecution = true;
        }

        public TimerThread(string threadName) : this()
        {
            ThreadName = threadName;
        }

        public static TimerThread Start(TimerCallback callback, object state, int dueTime, int period, string threadName = null, string currentAction = null, bool suspendTimerDuringExecution = true)
        {
            TimerThread timerThread = new TimerThread();

            timerThread.SetTimer(callback, state, dueTime, period, threadName, currentAction, suspendTimerDuringExecution);

            return timerThread;
        }

        public bool StartThread(TimerCallback callback, object state, int dueTime, int period, string threadName = null, string currentAction = null, bool suspendTimerDuringExecution = true)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            // Only this overload registers the timer in the registry up front. The static Start
            // registers it on its first tick instead.
            WorkerThreadHelper.AddThreadItem(this);

            // A new start clears an earlier stop request, so the ticks of a stopped timer run again.
            SetStoppingEvent(false);

            return SetTimer(callback, state, dueTime, period, threadName, currentAction, suspendTimerDuringExecution);
        }

        /// <summary>
        /// These hide the WaitCallback-based starts of the base class. On a TimerThread they always
        /// return null or false, so a timer can only be started through a TimerCallback.
        /// </summary>
        private static new WorkerThread Start(WaitCallback callback, object state = null, string name = null, string action = null, bool autoRemoveOnCompleted = false)
        {
            return null;
        }

        public new bool StartThread(WaitCallback callback, object state = null, string name = null, string action = null, bool autoRemoveOnCompleted = false)
        {
            return false;
        }

        public bool SetTimer(TimerCallback callback, object state, int dueTime, int period)
        {
            return SetTimer(callback, state, dueTime, period, this.ThreadName, this.CurrentAction, this.SuspendTimerDuringExecution);
        }

        public bool SetTimer(TimerCallback callback, object state, int dueTime, int period, string threadName = null, string currentAction = null, bool suspendTimerDuringExecution = true)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");

            bool succeeded = true;

            TimerCallback = callback;
            ObjectState = state;
            if (threadName != null) ThreadName = threadName;
            if (currentAction != null) CurrentAction = currentAction;

            DueTime = dueTime;
            Period = period;

            SuspendTimerDuringExecution = suspendTimerDuringExecution;

            // The first call creates the timer. Later calls reschedule the existing one, and the
            // result of Change is returned.
            if (Timer == null)
                Timer = new Timer(TimerCallbackFunction, this, dueTime, period);
            else
                succeeded = Timer.Change(dueTime, period);

            return succeeded;
        }

        public bool StopTimer()
        {
            bool succeeded = false;

            if (this.Timer == null)
                return false;

            try
            {
                succeeded = this.Timer.Change(-1, -1);

                // Recorded like ChangeTimer does, so a run in progress does not re-arm the timer.
                DueTime = -1;
            }
            catch
            {
                succeeded = false;
            }

            return succeeded;
        }

        public bool ChangeTimer(int dueTime, int period)
        {
            try
            {
                if (this.Timer == null)
                    return false;

                // While a run with suspension is in progress, only the stored values change. The
                // finally of TimerCallbackFunction applies them once the run ends.
                if (SuspendTimerDuringExecution && IsRunning())
                {
                    DueTime = dueTime;
                    Period = period;

                    return true;
                }

                if (this.Timer.Change(dueTime, period))
                {
                    DueTime = dueTime;
                    Period = period;

                    return true;
                }
            }
            catch
            {
                
            }

            return false;
        }

        public bool RestartTimer()
        {
            bool succeeded = false;

            if (this.Timer != null)
            {
                try
                {
                    // Due time 0 fires immediately, then the timer repeats at the current Period.
                    succeeded = this.Timer.Change(0, Period);

                    // Recorded, so a StopTimer during the run that follows is kept.
                    DueTime = 0;
                }
                catch
                {
                    succeeded = false;
                }
            }

            return succeeded;
        }

        public bool IsTimerSuspended
        {
            get { return _IsTimerSuspended; }
            protected set { _IsTimerSuspended = value; }
        }
        private bool _IsTimerSuspended = false;
        public bool SuspendTimer()
        {
            bool succeeded = false;

            try
            {
                succeeded = StopTimer();
            }
            finally
            {
                // The flag is only set when the change succeeded. A suspended timer is not
                // re-armed by the end-of-run logic in TimerCallbackFunction.
                this.IsTimerSuspended = succeeded;
            }

            return succeeded;
        }

        public bool ResumeTimer()
        {
            // With no arguments, the timer resumes one full Period from now, not immediately.
            return ResumeTimer(Period, Period);
        }

        public bool ResumeTimer(int dueTime)
        {
            return ResumeTimer(dueTime, Period);
        }

        public bool ResumeTimer(int dueTime, int period)
        {
            // The flag is cleared before rescheduling, so it is false even when the change fails.
            this.IsTimerSuspended = false;

            bool succeeded = false;

            try
            {
                succeeded = ChangeTimer(dueTime, period);
            }
            catch
            {
                succeeded = false;
            }

            return succeeded;
        }

        public bool ExecuteOnce(object state = null)
        {
            if (IsRunning() || IsStopping())
                return false;

            // Runs the callback synchronously on the caller's thread with a temporary state, then
            // restores the saved state, also when the callback throws. The null state tells
            // TimerCallbackFunction that this is no timer tick, so the period check does not drop it.
            object objectState = this.ObjectState;

            this.ObjectState = state;

            try
            {
                TimerCallbackFunction(null);
            }
            finally
            {
                this.ObjectState = objectState;
            }

            return true;
        }

        protected override void OnBeforeThreadStop()
        {
            base.OnBeforeThreadStop();

            if (Timer != null)
            {
                // Disarming before Dispose stops further ticks from being queued. Assigning null
                // then resets DueTime and Period to -1.
                Timer.Change(-1, -1); // Just in case...
                Timer.Dispose();
                Timer = null;
            }
        }

        protected override void OnAfterThreadStop()
        {
            base.OnAfterThreadStop();
        }

        public override void ClearThread()
        {
            StopTimer();

            if (Timer != null)
            {
                DueTime = -1;
                Period = -1;

                Timer.Dispose();
                Timer = null;
            }

            base.ClearThread();
        }

        private void TimerCallbackFunction(object state)
        {
            if (IsRunning() || IsStopping())
                return;

            // A tick of a timer that keeps firing during runs is dropped when it arrives less than
            // Period ms after the last run ended. Example: Period = 1000 and the last run ended 400
            // ms ago, so the tick is ignored. Before the first run, LastEndTime is MinValue and the
            // check is skipped. A timer suspended during runs is re-armed one Period after each
            // run ends, so an earlier tick on it was asked for (RestartTimer, ResumeTimer,
            // ChangeTimer) and runs, as does a call from ExecuteOnce.
            if (state != null && !this.SuspendTimerDuringExecution &&
                LastEndTime != DateTime.MinValue &&
                (DateTime.Now - this.LastEndTime).TotalMilliseconds < this.Period)
            {
                // This function is being called more often than the period specified...
                return; // Just ignore this call...
            }

            // The schedule is snapshotted so the finally can tell whether ChangeTimer updated it
            // during the run.
            int dueTime = this.DueTime;
            int period = this.Period;

            // This check is repeated right before the running flag is set, to narrow the window
            // where two timer ticks on pool threads both get past the first guard. It stands
            // outside the try, so a tick that leaves here does not run the finally, which belongs
            // to the run in progress.
            if (IsRunning() || IsStopping())
                return;

            try
            {
                SetRunningEvent(true);

                if (this.SuspendTimerDuringExecution)
                {
                    try
                    {
                        // The timer is disarmed for the duration of the run, so runs never overlap
                        // and the next interval counts from the end of this run.
                        this.Timer.Change(-1, -1);
                    }
                    catch
                    {
                    }
                }

                LastStartTime = DateTime.Now;
                LastEndTime = DateTime.MinValue;

                Thread = System.Threading.Thread.CurrentThread;
                ThreadId = AppDomain.GetCurrentThreadId();

                if (string.IsNullOrEmpty(Thread.CurrentThread.Name) &&
                    !string.IsNullOrEmpty(ThreadName))
                    Thread.CurrentThread.Name = ThreadName;

                // The instance is re-added on every tick, so a timer returns to the registry even
                // after it was removed.
                WorkerThreadHelper.AddThreadItem(this);

                RaiseStartedEvent();

                if (TimerCallback != null)
                    TimerCallback.Invoke(ObjectState);
            }
            finally
            {
                SetRunningEvent(false);

                Thread = null;

                if (Status != WorkerThreadStatus.Aborted)
                    RaiseCompletedEvent();

                // The timer is only re-armed if it still exists and was not suspended meanwhile.
                // The timer is not re-armed when suspension during execution is off, because it
                // kept firing on its own schedule.
                if (SuspendTimerDuringExecution && Timer != null &&
                    !this.IsTimerSuspended)
                {
                    // If DueTime changed during the run, the new due time applies (StopTimer's -1
                    // keeps the timer disarmed). Otherwise the next run comes one Period after this
                    // one ended.
                    if (DueTime != dueTime)
                        Timer.Change(DueTime, Period);
                    else
                        Timer.Change(Period, Period);
                }

                LastEndTime = DateTime.Now;
            }
        }
    }
}
