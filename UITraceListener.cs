/*
 * A TraceListener that appends every trace it receives to a RichTextBox, moving the update onto
 * the control's UI thread when called from another thread. It registers itself in Trace.Listeners
 * at construction unless a listener with its name already exists, and removes itself on dispose.
 * Write and WriteLine share indentation state through NeedIndent, skip messages starting with
 * "ExceptionHandler:", and pass the text on to UpdateOutputControl.
 */
namespace TeltaTia
{
    using System;
    using System.Windows.Forms;
    using System.Diagnostics;

    /// <summary>
	/// Allows to write all generated traces to a RichTextBox
	/// </summary>
    public class UITraceListener : TraceListener
    {
        /// <summary>
        /// Passed to the base constructor, so the Trace.Listeners lookup by this name can find the
        /// registered instance.
        /// </summary>
        const string _listenerName = "UITraceListener";

        System.Windows.Forms.RichTextBox _outputControl;
        TraceEventType _eventType = TraceEventType.Information;

        /// <summary>
        /// Initializes a new instance of the UITraceListener class.
        /// </summary>
        /// <param name="outputControl">RichTextBox to which traces will be outputed.</param>
        public UITraceListener(System.Windows.Forms.RichTextBox outputControl) : base(_listenerName)
        {
            _outputControl = outputControl;
            // Only the first instance is registered; another one built while it is still
            // registered receives no traces.
            TraceListener listener = Trace.Listeners[_listenerName];
            if (listener == null)
            {
                Trace.Listeners.Add(this);
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">"true"/"false"</param>
        protected override void Dispose(bool disposing)
        {
            Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }

        /// <summary>
        /// TraceEvent
        /// </summary>
        /// <param name="eventCache"></param>
        /// <param name="source"></param>
        /// <param name="eventType"></param>
        /// <param name="id"></param>
        /// <param name="message"></param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            try
            {
                _eventType = eventType;
                // The base implementation formats the event header and message and hands them to
                // Write and WriteLine below.
                base.TraceEvent(eventCache, source, eventType, id, message);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="message"></param>
        public override void Write(string message)
        {
            // Case-insensitive, so "exceptionhandler: ..." is dropped as well.
            if (message != null && message.StartsWith("ExceptionHandler:", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Indented only at the start of a line.
            if (NeedIndent)
            {
                // Padding is IndentLevel × IndentSize spaces, e.g. level 2 with size 4 gives 8
                // spaces.
                message = string.Format("{0}{1}", new string(' ', IndentLevel * IndentSize), message);
                NeedIndent = false;
            }

            UpdateOutputControl(message);
        }

        /// <summary>
        /// WriteLine
        /// </summary>
        /// <param name="message"></param>
        public override void WriteLine(string message)
        {
            if (message != null && message.StartsWith("ExceptionHandler:", System.StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (NeedIndent)
            {
                message = string.Format("{0}{1}", new string(' ', IndentLevel * IndentSize), message);
            }

            UpdateOutputControl(string.Format("{0}{1}", message, Environment.NewLine));
            // Marks the next write as the start of a new line so it receives indentation.
            NeedIndent = true;
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="message"></param>
        public void UpdateOutputControl(string message)
        {
            try
            {
                if (_outputControl != null)
                {
                    if (_outputControl.InvokeRequired)
                    {
                        // Off the UI thread, BeginInvoke queues this same method on the control's
                        // thread and returns without waiting.
                        _outputControl.BeginInvoke(new System.Action<string>(UpdateOutputControl), new object[] { message });
                    }
                    else
                    {
                        _outputControl.AppendText(message);
                        // Scrolls so the most recently appended text stays visible.
                        _outputControl.ScrollToCaret();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void ClearOutputControl()
        {
            try
            {
                if (_outputControl.InvokeRequired)
                {
                    // Same marshalling as UpdateOutputControl: the clear is queued on the
                    // control's thread when called from elsewhere.
                    _outputControl.BeginInvoke(new MethodInvoker(ClearOutputControl), null);
                }
                else
                {
                    _outputControl.Clear();
                }
            }
            catch
            {
            }
        }
    }
}
