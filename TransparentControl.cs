/*
 * Overlay that sits on top of another control in the same parent, taking that control's location,
 * size, anchor and dock, and then following its moves, resizes and dock changes. It is marked
 * transparent and does not paint its background, so the covered control stays visible beneath it.
 * PutOn attaches the overlay, TakeOff removes it from the parent, and Dispose unhooks the
 * handlers; each of them, like the three handlers, swallows any exception.
 */
using System;
using System.Windows.Forms;

namespace TeltaTia
{
    public class TransparentControl : ContainerControl
    {
        private const short WS_EX_TRANSPARENT = 0x0020;

        private Control _control = null;

        public TransparentControl()
        {
            // The Opaque style stops the background from being erased, so nothing is drawn over
            // what lies beneath.
            SetStyle(ControlStyles.Opaque, true);
            UpdateStyles();

            AutoScaleMode = AutoScaleMode.None;

            TabStop = false;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp;
                cp = base.CreateParams;
                cp.ExStyle = cp.ExStyle | WS_EX_TRANSPARENT;
                return cp;
            }
        }

        /// <summary>
        /// If any step throws, the exception is swallowed and the steps already done stay in
        /// effect. BringToFront puts the overlay above the covered control in the z-order.
        /// </summary>
        public void PutOn(Control control)
        {
            try
            {
            // A control covered before is no longer followed.
            if (_control != null)
            {
                _control.LocationChanged -= new EventHandler(control_LocationChanged);
                _control.Resize -= new EventHandler(control_Resize);
                _control.DockChanged -= new EventHandler(control_DockChanged);
            }
            _control = control;

            Location = _control.Location;
            Size = _control.Size;
            Anchor = _control.Anchor;
            Dock = _control.Dock;

            _control.Parent.Controls.Add(this);

            _control.LocationChanged += new EventHandler(control_LocationChanged);
            _control.Resize += new EventHandler(control_Resize);
            _control.DockChanged += new EventHandler(control_DockChanged);
            BringToFront();
            }
            catch
            { }
        }

        /// <summary>
        /// Only removes the overlay from the parent. The followed control and its handlers are
        /// kept, so later moves of that control still update this one's bounds.
        /// </summary>
        public void TakeOff()
        {
            try
            {
            if (_control != null)
                _control.Parent.Controls.Remove(this);
            }
            catch
            { }
        }

        private void control_LocationChanged(object? sender, EventArgs e)
        {
            try
            {
            Location = ((Control)sender!).Location;
            }
            catch
            { }
        }

        private void control_Resize(object? sender, EventArgs e)
        {
            try
            {
            Size = ((Control)sender!).Size;
            }
            catch
            { }
        }

        private void control_DockChanged(object? sender, EventArgs e)
        {
            try
            {
            Dock = ((Control)sender!).Dock;
            }
            catch
            { }
        }

        /// <summary>
        /// Handlers are unhooked after base disposal, so the followed control stops calling into
        /// this disposed overlay.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            try
            {
            if (_control != null)
            {
                _control.LocationChanged -= new EventHandler(control_LocationChanged);
                _control.Resize -= new EventHandler(control_Resize);
                _control.DockChanged -= new EventHandler(control_DockChanged);
            }
            }
            catch
            { }
        }
    }
}
