/*
 * Forms already open when an instance is made are recorded as known, so only forms that appear
 * later are moved. Every 10 ms tick compares Application.OpenForms with that list and moves each
 * new visible top-level form once, then remembers it so the user can drag it afterwards. Dispose
 * stops the timer, and forms moved before that stay where they were put.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// While an instance lives, every dialog or message box that opens is centred over the owner
    /// form. A UI timer watches Application.OpenForms, so no window hook is needed.
    /// </summary>
    public class CenterDialog : IDisposable
    {
        private Form _owner;
        private Timer _timer;
        private List<Form> _knownForms = new List<Form>();

        public CenterDialog(Form owner)
        {
            _owner = owner;
            foreach (Form form in Application.OpenForms)
                _knownForms.Add(form);

            _timer = new Timer();
            _timer.Interval = 10;
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Start();
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // With a null or disposed owner, ticks do nothing until Dispose stops the timer.
            if (_owner == null || _owner.IsDisposed)
                return;

            List<Form> openForms = new List<Form>();
            foreach (Form form in Application.OpenForms)
                openForms.Add(form);

            foreach (Form form in openForms)
            {
                if (_knownForms.Contains(form) || !form.Visible || !form.TopLevel)
                    continue;

                _knownForms.Add(form);
                Rectangle bounds = _owner.Bounds;
                form.StartPosition = FormStartPosition.Manual;
                // Example: an owner at (100, 100) sized 800×600 and a 300×200 dialog give the
                // location (350, 300).
                form.Location = new Point(bounds.Left + (bounds.Width - form.Width) / 2, bounds.Top + (bounds.Height - form.Height) / 2);
            }
        }

        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}
