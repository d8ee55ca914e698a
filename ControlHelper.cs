/*
 * Both helpers call themselves again through the control's synchronous Invoke, so the worker
 * thread blocks until the UI thread has finished and then receives the result.
 */
using System;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// Lets worker threads touch controls: each call runs on the thread that owns the control.
    /// </summary>
    public static class ControlHelper
    {
        public static void SetProperty(Control control, string propertyName, object value)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new Action(() => SetProperty(control, propertyName, value)));
                return;
            }

            // Looks the property up by name on the control's runtime type; an unknown name makes
            // GetProperty return null, which ends in a NullReferenceException here.
            control.GetType().GetProperty(propertyName).SetValue(control, value, null);
        }

        public static DialogResult InvokeMessageBox(Control owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (owner.InvokeRequired)
            {
                return (DialogResult)owner.Invoke(new Func<DialogResult>(() => InvokeMessageBox(owner, text, caption, buttons, icon)));
            }

            // Centres the box over the owner's form; when FindForm returns null, the centring does
            // nothing.
            using (new CenterDialog(owner.FindForm()))
            {
                return MessageBox.Show(owner, text, caption, buttons, icon);
            }
        }
    }
}
