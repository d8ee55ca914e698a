using System;
using System.Threading;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// A class for executing functions asynchronously in a separate thread and showing a progress form while executing.
    /// It also has the capabilities to invoke a callback method with the result or error.
    /// </summary>
    public class AsyncTask
    {
        #region Public Methods
        /// <summary>
        /// Set before Run. Success receives the stored result, which the MethodInvoker overload
        /// does not set; after a cancel neither Success nor Error fires.
        /// </summary>
        public Action<object> Success;
        public Action<Exception> Error;
        public MethodInvoker Cancel;

        private bool isCancelled;
        private object result;

        private Control ownerControl;
        private ProgressForm progressForm;
        private string progressFormMessage;
        private string taskName;

        public ProgressForm ProgressForm { get { return progressForm; } }
        #endregion

        #region Private Fields

        private MethodInvoker workFunction;

        /// <summary>
        /// When true, callbacks are posted to ownerControl with BeginInvoke; when false, Success
        /// and Error run on the worker thread and Cancel on the thread that handled the click.
        /// </summary>
        private bool runCallbacksOnUI = true;

        #endregion

        #region Constructors
        /// <summary>
        /// Creates the async task.
        /// </summary>
        /// <param name="ctrl">Control that will be used as parent for the progress dialog. This will be
        /// the form were the task is executed.</param>
        /// <param name="message">The progress form message.</param>
        public AsyncTask(Control ctrl, ProgressForm progressForm, string message, string taskName = null, bool runCallbacksOnUI = true)
        {
            this.ownerControl = ctrl;
            this.progressForm = progressForm;
            this.progressFormMessage = message;
            this.taskName = taskName;
            this.runCallbacksOnUI = runCallbacksOnUI;
        }
        #endregion

        #region Run methods
        /// <summary>
        /// Runs the delegate func in a worker thread.
        /// Modal dialog window will be shown and owner will be disabled during the execution of the func.
        /// </summary>
        public void Run(MethodInvoker func)
        {
            this.workFunction = func;
            Execute();
        }

        /// <summary>
        /// Runs the delegate func in a worker thread and the result object is returned to the Success callback method.
        /// Modal dialog window will be shown and owner will be disabled during the execution of the func.
        /// </summary>
        public void Run<T>(Func<T> func)
        {
            this.workFunction = () =>
            {
                this.result = func();
            };

            Execute();
        }

        /// <summary>
        /// Runs the delegate func in a worker thread and passes parameter to it. The result object from func is returned to the Success callback method.
        /// Modal dialog window will be shown and owner will be disabled during the execution of the func.
        /// </summary>
        public void Run<T, TResult>(Func<T, TResult> func, T parameter)
        {
            this.workFunction = () =>
            {
                this.result = func(parameter);
            };

            Execute();
        }

        #endregion

        /// <summary>
        /// Executes this instance.
        /// </summary>
        private void Execute(object state = null)
        {
            // The first call comes from Run on the caller's thread and hands Execute and a
            // WorkerThread to StartThread; only the call that receives a WorkerThread as state
            // does the work.
            if (!(state is WorkerThread))
            {
                // E.g. "AsyncTask - mainForm[Load]", with "Unknown" when no task name is given.
                string threadName = string.Format("{0} - {1}[{2}]", "AsyncTask", this.ownerControl.Name, (!string.IsNullOrEmpty(taskName) ? taskName : "Unknown"));
                
                WorkerThread wThread = new WorkerThread();
                wThread.StartThread(new WaitCallback(Execute), wThread, threadName, threadName, true);
                return;
            }

            // Reset per run, since the same instance may run again.
            this.isCancelled = false;
            try
            {
                // Set before Show, whose AdjustLayout then packs the row.
                this.progressForm.SetTextInRow1(this.progressFormMessage);
                this.progressForm.Show(this.ownerControl);
                this.progressForm.ShowCancelButton();
                // Replaced on every run. It clears itself so a second click no longer reaches this
                // task, and returning true makes the form hide.
                this.progressForm.OnCancelCallback = (f) => 
                { 
                    this.isCancelled = true;

                    if (state is WorkerThread)
                    {
                        (state as WorkerThread).StopThread(0);
                    }

                    f.OnCancelCallback = null;

                    if (this.Cancel != null)
                    {
                        if (this.runCallbacksOnUI)
                        {
                            this.ownerControl.BeginInvoke(this.Cancel);
                        }
                        else
                        {
                            this.Cancel();
                        }
                    }

                    return true; 
                };
                // Runs on the worker thread; the form is hidden only after it returns or throws.
                workFunction();
                this.progressForm.Hide();

                // A cancelled run still arrives here if the work returns; the flag keeps Success
                // from firing.
                if (!this.isCancelled && this.Success != null)
                {
                    if (this.runCallbacksOnUI)
                    {
                        this.ownerControl.BeginInvoke(this.Success, this.result);
                    }
                    else
                    {
                        this.Success(this.result);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (Exception ex)
            {
                // Other exceptions hide the form and reach Error unless cancelled. Abort and
                // interrupt exceptions are swallowed above with no hiding and no callback.
                this.progressForm.Hide();
                if (!this.isCancelled && this.Error != null)
                {
                    if (this.runCallbacksOnUI)
                    {
                        this.ownerControl.BeginInvoke(this.Error, ex);
                    }
                    else
                    {
                        this.Error(ex);
                    }
                }
            }
        }
    }
}
