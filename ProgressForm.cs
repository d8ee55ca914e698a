/*
 * A child-window overlay that disables a chosen control, draws itself over it and shows up to two
 * text rows, an optional progress bar and a Cancel button. Show picks the container, then sizes
 * and centres the overlay; Hide and Close re-enable the covered control, and Hide also resets
 * every row through InitControls. The public update methods move themselves onto the UI thread
 * with BeginInvoke and then call AdjustLayout, which packs the visible rows to the top. A Cancel
 * click goes first to OnCancelCallback, or else to OnCancelEvent, and either one decides whether
 * the overlay hides.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// Progress form. This should be created by using AsyncTask
    /// </summary>
    public partial class ProgressForm : Form
    {
        #region Public Properties

        /// <summary>
        /// Inner background color of <see cref="ProgressForm"/> forms (Global)
        /// </summary>
        public static Color InsideBackColor { get; set; }

        /// <summary>
        /// Outer background color of <see cref="ProgressForm"/> forms (Global)
        /// </summary>
        public static Color OutsideBackColor { get; set; }

        /// <summary>
        /// Cancel button background color of <see cref="ProgressForm"/> forms (Global)
        /// </summary>
        public static Color CancelButtonBackColor { get; set; }

        /// <summary>
        /// Cancel button mouse over background color of <see cref="ProgressForm"/> forms (Global)
        /// </summary>
        public static Color CancelButtonBackColorMouseOver { get; set; }

        /// <summary>
        /// Cancel button mouse down background color of <see cref="ProgressForm"/> forms (Global)
        /// </summary>
        public static Color CancelButtonBackColorMouseDown { get; set; }

        /// <summary>
        /// Cancel button border color of <see cref="ProgressForm"/> forms (Global)
        /// </summary>
        public static Color CancelButtonBorderColor { get; set; }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised on a Cancel click only when OnCancelCallback is null; a handler sets Cancel to
        /// true to keep the overlay showing.
        /// </summary>
        public event EventHandler<CancelEventArgs> OnCancelEvent;

        /// <summary>
        /// Consulted on a Cancel click before OnCancelEvent; returning true hides the overlay.
        /// AsyncTask assigns it in its worker and sets it back to null from inside the callback.
        /// </summary>
        public Func<ProgressForm, bool> OnCancelCallback;

        #endregion

        #region Public Parameters

        /// <summary>
        /// Control that is covered (desabled and progress form is shown on top of it) 
        /// </summary>
        private Control _ControlToCover;
        /// <summary>
        /// The control disabled by Show and re-enabled by Hide or Close; only code inside this
        /// class can set it.
        /// </summary>
        public Control ControlToCover
        {
            get { return this._ControlToCover; }
            private set { this._ControlToCover = value; }
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Name of the covered control, kept by Show so Close and Hide can look the control up
        /// again with Controls.Find when ControlToCover is null; the first match found anywhere
        /// under the form wins.
        /// </summary>
        private string ControlToCoverName = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Create new <see cref="ProgressForm"/>
        /// </summary>
        public ProgressForm()
        {
            InitializeComponent();

            // Each static color is applied only when it has been set, since Color.Empty marks an
            // unset value and leaves the designer color in place. The button colors are read only
            // here, so changing them affects later instances only.
            if (ProgressForm.InsideBackColor != Color.Empty)
            {
                this.tableLayoutPanel1.BackColor = ProgressForm.InsideBackColor;
            }

            if (ProgressForm.OutsideBackColor != Color.Empty)
            {
                this.BackColor = ProgressForm.OutsideBackColor;
            }

            if (ProgressForm.CancelButtonBackColor != Color.Empty)
            {
                this.btnCancel.BackColor = ProgressForm.CancelButtonBackColor;
            }

            if (ProgressForm.CancelButtonBackColorMouseDown != Color.Empty)
            {
                this.btnCancel.FlatAppearance.MouseDownBackColor = ProgressForm.CancelButtonBackColorMouseDown;
            }

            if (ProgressForm.CancelButtonBackColorMouseOver != Color.Empty)
            {
                this.btnCancel.FlatAppearance.MouseOverBackColor = ProgressForm.CancelButtonBackColorMouseOver;
            }

            if (ProgressForm.CancelButtonBorderColor != Color.Empty)
            {
                this.btnCancel.FlatAppearance.BorderColor = ProgressForm.CancelButtonBorderColor;
            }

            // Not top-level, so Show can add the form to another control's Controls collection,
            // which WinForms refuses for a top-level form.
            this.TopLevel = false;

            // At design time the placeholder label texts stay visible; at run time they are
            // cleared and the hourglass image is taken from the shared resources.
            if (LicenseManager.UsageMode == LicenseUsageMode.Runtime)
            {
                this.ctrlMessageLabelRow1.Text = string.Empty;
                this.ctrlMessageLabelRow2.Text = string.Empty;
                this.ctrlPictureBox.Image = SharedResourcesAdmin.HourGlass32x32;
            }
        }

        #endregion

        /// <summary>
        /// Not supported. Use Show(Control parent)
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method is depricated. Use Show(Control parent) method instead!", true)]
        public new void Show()
        {
            // The new keyword hides Form.Show rather than overriding it, so a call through a
            // ProgressForm reference fails to compile, while a call through a Form or Control
            // reference still reaches the base method.
            throw new NotImplementedException("This method is depricated. Use Show(Control parent) method instead!");
        }

        /// <summary>
        /// Not supported. Use Show(Control parent)
        /// </summary>
        /// <param name="owner"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This method is depricated. Use Show(Control parent) method instead!", true)]
        public new void Show(IWin32Window owner)
        {
            // Throws like the parameterless overload; the control to cover must be passed to
            // Show(Control).
            throw new NotImplementedException("This method is depricated. Use Show(Control parent) method instead!");
        }

        /// <summary>
        /// Shows progress and disables <paramref name="controlToCover"/> control until <see cref="Form.Hide"/> is called or ControlBox Close event is called.
        /// On close <see cref="Dispose"/> is never called to be sure that cancel button will work. 
        /// Use progress and focus void only in async process.
        /// </summary>
        /// <param name="controlToCover"></param>
        public void Show(Control controlToCover)
        {
            Control parent;

            if (controlToCover == null)
                throw new ArgumentNullException("controlToCover");

            // The overlay goes into the covered control's parent, as a sibling drawn above it;
            // when the covered control is itself a Form, the overlay goes inside that form
            // instead.
            parent = controlToCover.Parent;

            if (controlToCover is System.Windows.Forms.Form)
                parent = controlToCover;

            // A control that is not a form and has not been placed in any container cannot be
            // covered.
            if (parent == null)
                throw new NoNullAllowedException("Parent of controlToCover cannot be null.");

            // Thread marshaling comes after the argument checks, so bad arguments throw on the
            // calling thread. The overlay's own thread is reached asynchronously, the covered
            // control's thread synchronously, and each re-entry repeats the checks.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate { this.Show(controlToCover); });
                return;
            }

            if (controlToCover.InvokeRequired)
            {
                controlToCover.Invoke((MethodInvoker)delegate { this.Show(controlToCover); });
                return;
            }

            // Showing an overlay that is already visible does nothing, so repeated calls keep the
            // first covered control.
            if (this.Visible)
                return;

            // Inner and outer colors are read again here, so changes to the static properties
            // after construction appear at the next Show.
            if (ProgressForm.InsideBackColor != Color.Empty)
            {
                this.tableLayoutPanel1.BackColor = ProgressForm.InsideBackColor;
            }

            if (ProgressForm.OutsideBackColor != Color.Empty)
            {
                this.BackColor = ProgressForm.OutsideBackColor;
            }

            this.ControlToCover = controlToCover;

            this.ControlToCoverName = controlToCover.Name;

            // Disabling the covered control blocks input to it and its children while the overlay
            // sits on top.
            this.ControlToCover.Enabled = false;
            parent.Controls.Add(this);

            // Starts from the maximum size of 550x95 and shrinks to leave 20 pixels of the covered
            // control; e.g. a 400x200 control gives 380x95, while a 600x300 control keeps 550x95.
            this.Size = this.MaximumSize;

            if (this.Width > this.ControlToCover.Width - 20)
                this.Width = this.ControlToCover.Width - 20;

            if (this.Height > this.ControlToCover.Height - 20)
                this.Height = this.ControlToCover.Height - 20;


            if (this.StartPosition == FormStartPosition.CenterParent)
            {
                this.CenterWindow(this.ControlToCover);
            }

            // Brought to the front of its container so it draws over the covered sibling.
            this.BringToFront();

            base.Show();

            // AdjustLayout runs after base.Show because it does nothing while the form is hidden;
            // rows set before Show, as AsyncTask does, are packed here.
            this.AdjustLayout();

            this.Refresh();
        }

        /// <summary>
        /// Unlike Hide, Close leaves the text rows and progress bar as they are and ends with
        /// Form.Close.
        /// </summary>
        public new void Close()
        {
            Control[] foundControls;

            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)Close);
                return;
            }

            // A form that Show never placed in a container has nothing to re-enable, so closing it
            // does nothing.
            if (this.Parent == null)
                return;

            if (this.ControlToCover == null)
            {
                foundControls = this.Parent.FindForm().Controls.Find(this.ControlToCoverName, true);
                if (foundControls != null && foundControls.Length > 0)
                {
                    this.ControlToCover = foundControls[0];
                }
            }

            // The covered control's thread is checked as well as the overlay's own, since the two
            // may differ.
            if (this.ControlToCover.InvokeRequired)
            {
                this.ControlToCover.BeginInvoke((MethodInvoker)Close);
                return;
            }

            //Alocate this object to parent
            //Later, when the application closes, will be disposed by form
            //This way can be closed from Cancel button
            //Closing from cancel button is only possible if closing is executed from MainForm or Parent control
            //Because in another context, this Form can be disposed prematurely
            if (this.Parent != null)
            {
                this.Parent.Controls.Add(this);
            }
            // Re-enabled before closing so the covered control takes input again.
            ControlToCover.Enabled = true;
            base.Close();
        }

        /// <summary>
        /// Re-enables the covered control, clears every row through InitControls, then hides the
        /// form without disposing it, so the same instance can be shown again.
        /// </summary>
        public new void Hide()
        {
            Form frm;
            Control[] foundControls;

            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)Hide);
                return;
            }

            // A form without a handle has never been shown, so there is nothing to hide.
            if (!this.IsHandleCreated)
                return;

            // Unlike Close, this lookup checks Parent and FindForm for null, and a covered control
            // that still cannot be found is simply not re-enabled.
            if (this.ControlToCover == null)
            {
                if (this.Parent != null)
                {
                    frm = this.Parent.FindForm();
                    if (frm != null)
                    {
                        foundControls = frm.Controls.Find(this.ControlToCoverName, true);
                        if (foundControls != null && foundControls.Length > 0)
                        {
                            this.ControlToCover = foundControls[0];
                        }
                    }
                }
            }

            if (this.ControlToCover != null)
            {
                if (this.ControlToCover.InvokeRequired)
                {
                    this.ControlToCover.BeginInvoke((MethodInvoker)Hide);
                    return;
                }

                ControlToCover.Enabled = true;
            }

            // Runs before base.Hide so the overlay is blank, with the Cancel button hidden, when
            // it is next shown.
            this.InitControls();

            base.Hide();
        }

        /// <summary>
        /// CenterWindow
        /// </summary>
        public void CenterWindow(Control parent)
        {
            if (parent == null)
                return;

            // Location is relative to the overlay's container; e.g. a 400x200 parent and a 380x95
            // form give (10, 52). A covered control that is not that container is a sibling of
            // the overlay, so its own Left and Top are added.
            int left = (parent.Width - this.Width) / 2;
            int top = (parent.Height - this.Height) / 2;
            if (parent != this.Parent)
            {
                left += parent.Left;
                top += parent.Top;
            }
            this.Location = new Point(left, top);

        }

        /// <summary>
        /// Removes the two message rows and the progress row and adds back only the visible ones
        /// from row 0, so hidden rows leave no gaps; e.g. with only row 2 and the bar visible, they
        /// land in rows 0 and 1. The Cancel button is never removed and stays in row 3.
        /// </summary>
        private void AdjustLayout()
        {
            if (!this.Visible)
                return;

            this.tableLayoutPanel2.Controls.Remove(this.ctrlMessageLabelRow1);
            this.tableLayoutPanel2.Controls.Remove(this.ctrlMessageLabelRow2);
            this.tableLayoutPanel2.Controls.Remove(this.ctrlProgressBar);

            int y = 0;
            if (this.ctrlMessageLabelRow1.Visible)
            {
                this.tableLayoutPanel2.Controls.Add(this.ctrlMessageLabelRow1, 0, y++);
            }
            if (this.ctrlMessageLabelRow2.Visible)
            {
                this.tableLayoutPanel2.Controls.Add(this.ctrlMessageLabelRow2, 0, y++);
            }
            if (this.ctrlProgressBar.Visible)
            {
                this.tableLayoutPanel2.Controls.Add(this.ctrlProgressBar, 0, y++);
            }
        }

        /// <summary>
        /// Returns the overlay to its empty state: both labels blank and hidden, the bar hidden at
        /// zero and the Cancel button hidden. Any exception is swallowed.
        /// </summary>
        public void InitControls()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)InitControls);
                    return;
                }

                this.ctrlMessageLabelRow1.Text = string.Empty;
                this.ctrlMessageLabelRow1.Visible = false;

                this.ctrlMessageLabelRow2.Text = string.Empty;
                this.ctrlMessageLabelRow2.Visible = false;

                // Minimum and Value both become 0, Minimum first so that Value may go below the
                // old Minimum; Maximum keeps its previous value.
                this.ctrlProgressBar.Value = this.ctrlProgressBar.Minimum = 0;
                this.ctrlProgressBar.Visible = false;

                this.btnCancel.Visible = false;
            }
            catch { }
        }

        /// <summary>
        /// Sets row 1 and hides it for null or empty text. By default it also clears and hides row
        /// 2, so a new heading drops stale detail text. From another thread the call is queued with
        /// BeginInvoke and returns at once.
        /// </summary>
        public void SetTextInRow1(string text, bool clearTextInRow2 = true)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((Action<string, bool>)SetTextInRow1, text, clearTextInRow2);
                    return;
                }
                this.ctrlMessageLabelRow1.Text = text;
                this.ctrlMessageLabelRow1.Visible = !string.IsNullOrEmpty(text);
                if (clearTextInRow2)
                {
                    this.ctrlMessageLabelRow2.Text = string.Empty;
                    this.ctrlMessageLabelRow2.Visible = false;
                }
                AdjustLayout();
                this.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// Sets row 2 alone; null or empty text hides the row.
        /// </summary>
        public void SetTextInRow2(string text)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((Action<string>)SetTextInRow2, text);
                    return;
                }
                this.ctrlMessageLabelRow2.Text = text;
                this.ctrlMessageLabelRow2.Visible = !string.IsNullOrEmpty(text);
                AdjustLayout();
                this.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// Sets the bar's range and puts the bar at its start, so (0, 100) gives an empty bar at 0,
        /// then makes it visible. Any exception raised by the bar is caught and dropped.
        /// </summary>
        public void ShowProgress(int minimum, int maximum)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((Action<int, int>)ShowProgress, minimum, maximum);
                    return;
                }
                this.ctrlProgressBar.Minimum = minimum;
                this.ctrlProgressBar.Maximum = maximum;
                this.ctrlProgressBar.Value = minimum;
                this.ctrlProgressBar.Visible = true;
                AdjustLayout();
                this.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// Same as ShowProgress, but the caller chooses visibility, so a range can be prepared
        /// while the bar stays hidden.
        /// </summary>
        public void SetProgress(int minimum, int maximum, bool visible = true)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((Action<int, int, bool>)SetProgress, minimum, maximum, visible);
                    return;
                }
                this.ctrlProgressBar.Minimum = minimum;
                this.ctrlProgressBar.Maximum = maximum;
                this.ctrlProgressBar.Value = minimum;
                this.ctrlProgressBar.Visible = visible;
                AdjustLayout();
                this.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// Hides the bar and zeroes Minimum, Maximum and Value; unlike InitControls, it also resets
        /// Maximum.
        /// </summary>
        public void HideProgress()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)HideProgress);
                    return;
                }
                this.ctrlProgressBar.Visible = false;
                this.ctrlProgressBar.Minimum = 0;
                this.ctrlProgressBar.Maximum = 0;
                this.ctrlProgressBar.Value = 0;
                AdjustLayout();
                this.Refresh();
            }
            catch { }
        }

        public void SetProgressValue(int value)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((Action<int>)SetProgressValue, value);
                    return;
                }
                // Values outside the current range are ignored rather than clamped; e.g. with a
                // range of 0 to 100, a value of 150 leaves the bar where it was. Only the bar is
                // repainted, not the whole form.
                if (value < this.ctrlProgressBar.Minimum || value > this.ctrlProgressBar.Maximum)
                    return;
                this.ctrlProgressBar.Value = value;
                this.ctrlProgressBar.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// Reads the bar directly on the calling thread, without the BeginInvoke marshaling the
        /// setters use.
        /// </summary>
        public int GetProgressValue()
        {
            return this.ctrlProgressBar.Value;
        }

        /// <summary>
        /// Shows the Cancel button, which stays in row 3 below the packed rows; AsyncTask calls
        /// this right after Show.
        /// </summary>
        public void ShowCancelButton()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)ShowCancelButton);
                    return;
                }
                this.btnCancel.Visible = true;
                AdjustLayout();
                this.Refresh();
            }
            catch { }
        }

        public void HideCancelButton()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((MethodInvoker)HideCancelButton);
                    return;
                }
                this.btnCancel.Visible = false;
                AdjustLayout();
                this.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// When a callback is set, the event is not raised at all; with neither set, the click does
        /// nothing and the overlay stays.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (this.OnCancelCallback != null)
            {
                var doClose = this.OnCancelCallback(this);
                if (doClose)
                {
                    this.Hide();
                }
            }
            else if (this.OnCancelEvent != null)
            {
                // Cancel starts as false, so the overlay hides unless a handler sets it to true.
                CancelEventArgs args = new CancelEventArgs();
                args.Cancel = false;
                this.OnCancelEvent(this, args);
                if (!args.Cancel) { this.Hide(); }
            }
        }

        #region Async Functionality

        /// <summary>
        /// Two-argument delegate used by SetTextInRow1; because it is nested, the name Action with
        /// two type arguments means this type inside the class, ahead of System.Action&lt;T1,
        /// T2&gt;.
        /// </summary>
        public delegate void Action<T1, T2>(T1 obj1, T2 obj2);

        #endregion
    }
}
