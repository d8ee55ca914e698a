/*
 * Flat Button that acts as a two-state toggle and shows one of two ToggleButtonAppearance sets,
 * depending on Checked. Each set knows its owner and the check state it belongs to, and a change
 * to one of its properties reaches the button only while the button is in that state. When Checked
 * changes, ApplyAppearance copies the whole set for the new state. New buttons start from the
 * static DefaultAppearance and DefaultCheckedAppearance, copied property by property through
 * reflection, and mouse enter and leave swap the border between its normal and mouse-over values.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace TeltaTia
{
    public class ToggleButton : Button
    {
        #region Static Fields
        [Browsable(false)]
        public static ToggleButtonAppearance DefaultAppearance = new ToggleButtonAppearance(null, CheckState.Checked);

        [Browsable(false)]
        public static ToggleButtonAppearance DefaultCheckedAppearance = new ToggleButtonAppearance(null, CheckState.Checked);

        // Cached properties reflection information, for performance.
        private static readonly PropertyInfo[] ToggleButtonAppearanceProperties = typeof(ToggleButtonAppearance).GetProperties();

        /// <summary>
        /// Replaces the objects built by the field initializers. Unchecked buttons get a grey hover
        /// and press look, and checked buttons get a dark grey background with a 1-pixel grey
        /// border. Both defaults have no owner, so their setters only store values.
        /// </summary>
        static ToggleButton()
        {
            DefaultAppearance = new ToggleButtonAppearance(null, CheckState.Unchecked);
            DefaultAppearance.MouseDownBackColor = Color.DarkGray;
            DefaultAppearance.MouseOverBackColor = Color.Silver;
            DefaultAppearance.MouseOverBorderColor = Color.Gray;
            DefaultAppearance.MouseOverBorderSize = 1;

            DefaultCheckedAppearance = new ToggleButtonAppearance(null, CheckState.Unchecked);
            DefaultCheckedAppearance.BackColor = Color.DarkGray;
            DefaultCheckedAppearance.BorderColor = Color.Gray;
            DefaultCheckedAppearance.BorderSize = 1;
            DefaultCheckedAppearance.MouseDownBackColor = Color.DarkGray;
            DefaultCheckedAppearance.MouseOverBackColor = Color.DarkGray;
            DefaultCheckedAppearance.MouseOverBorderColor = Color.Gray;
            DefaultCheckedAppearance.MouseOverBorderSize = 1;
        }
        #endregion

        #region Fields
        private ToggleButtonAppearance _Appearance = null;
        private ToggleButtonAppearance _CheckedAppearance = null;
        /// <summary>
        /// Starts false, so in a new button the unchecked Appearance is the set whose setters reach
        /// the button.
        /// </summary>
        private bool _Checked = false;
        #endregion

        #region Events
        /// <summary>
        /// Public delegate field, raised by the Checked setter only when the value really changes
        /// and only after the new appearance has been applied.
        /// </summary>
        [Browsable(true)]
        public EventHandler CheckChanged;
        #endregion

        #region Constructors
        /// <summary>
        /// base.FlatStyle is set directly because this class's FlatStyle setter discards
        /// assignments. The loop copies every public property of both defaults. Since Checked is
        /// false at this point, values copied into Appearance reach the button at once, while those
        /// copied into CheckedAppearance are only stored until the first check.
        /// </summary>
        public ToggleButton()
        {
            // Copy the default ToggleButtonAppearance properties
            base.FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderColor = Color.Empty;
            FlatAppearance.BorderSize = 0;
            foreach (PropertyInfo tbaProperty in ToggleButtonAppearanceProperties)
            {
                tbaProperty.SetValue(Appearance, tbaProperty.GetValue(DefaultAppearance, null), null);
                tbaProperty.SetValue(CheckedAppearance, tbaProperty.GetValue(DefaultCheckedAppearance, null), null);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Created on first read with CheckState.Unchecked, so its setters update the button only
        /// while it is unchecked. DesignerSerializationVisibility.Content makes the designer save
        /// the inner properties instead of the object itself.
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ToggleButtonAppearance Appearance
        {
            get
            {
                if (_Appearance == null)
                {
                    _Appearance = new ToggleButtonAppearance(this, CheckState.Unchecked);
                }
                return _Appearance;
            }
        }

        /// <summary>
        /// Works like Appearance but is tied to CheckState.Checked, so its edits show only while
        /// the button is checked.
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ToggleButtonAppearance CheckedAppearance
        {
            get
            {
                if (_CheckedAppearance == null)
                {
                    _CheckedAppearance = new ToggleButtonAppearance(this, CheckState.Checked);
                }
                return _CheckedAppearance;
            }
        }

        /// <summary>
        /// ApplyAppearance runs before CheckChanged, so handlers already see the new look;
        /// assigning the value the button already has does nothing.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        public bool Checked
        {
            get { return _Checked; }
            set
            {
                if (_Checked != value)
                {
                    _Checked = value;
                    ApplyAppearance();
                    if (CheckChanged != null)
                    {
                        CheckChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// When false, clicks do not toggle, and Checked changes only when code sets it.
        /// </summary>
        private bool _CheckOnClick = true;
        [Browsable(true)]
        [DefaultValue(true)]
        public bool CheckOnClick
        {
            get { return _CheckOnClick; }
            set { _CheckOnClick = value; }
        }

        /// <summary>
        /// Derived from Checked. Each ToggleButtonAppearance compares it with its own state to
        /// decide whether its setters touch the button.
        /// </summary>
        [Browsable(true)]
        public CheckState CheckState
        {
            get { return (Checked ? CheckState.Checked : CheckState.Unchecked); }
        }

        [Browsable(false)]
        public ToggleButtonAppearance CurrentAppearance
        {
            get { return (Checked ? CheckedAppearance : Appearance); }
        }

        /// <summary>
        /// Always reports Flat and ignores assignments, so neither designer nor code can move the
        /// button off the flat style that FlatAppearance settings need.
        /// </summary>
        [Browsable(false)]
        public new FlatStyle FlatStyle
        {
            get { return FlatStyle.Flat; }
            set { }
        }

        /// <summary>
        /// These base members are hidden from the property grid because ApplyAppearance and the
        /// appearance setters overwrite them from the current set.
        /// </summary>
        [Browsable(false)]
        public new FlatButtonAppearance FlatAppearance
        {
            get { return base.FlatAppearance; }
        }

        [Browsable(false)]
        public new Image? Image
        {
            get { return base.Image; }
            set { base.Image = value; }
        }

        [Browsable(false)]
        public new Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [Browsable(false)]
        public new int ImageIndex
        {
            get { return base.ImageIndex; }
            set { base.ImageIndex = value; }
        }

        [Browsable(false)]
        public new string? ImageKey
        {
            get { return base.ImageKey; }
            set { base.ImageKey = value; }
        }

        /// <summary>
        /// Assigning the component also attaches the current set's tooltip text at once, but only
        /// at run time; under the designer LicenseManager reports design-time use and nothing is
        /// attached.
        /// </summary>
        private ToolTip? _ToolTip = null;
        [Browsable(false)]
        public ToolTip? ToolTip
        {
            get { return _ToolTip; }
            set
            {
                _ToolTip = value;
                if (LicenseManager.UsageMode == LicenseUsageMode.Runtime && _ToolTip != null)
                {
                    ToggleButtonAppearance? tba = CurrentAppearance;
                    if (tba != null)
                    {
                        _ToolTip.SetToolTip(this, tba.ToolTip);
                    }
                }
            }
        }
        #endregion

        #region Base class overrides (Control)
        /// <summary>
        /// Returning false keeps the focus rectangle from being drawn on the flat button.
        /// </summary>
        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Always passes false, so the button never takes the default-button look even when the
        /// form makes it its default.
        /// </summary>
        public override void NotifyDefault(bool value)
        {
            base.NotifyDefault(false);
        }
        /// <summary>
        /// Toggles before base.OnClick, so Click handlers already see the new Checked value.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (CheckOnClick)
            {
                Checked = !Checked;
            }
            base.OnClick(e);
        }
        /// <summary>
        /// The border size switches to the mouse-over size. The border colour changes only when a
        /// mouse-over colour is set; otherwise the normal colour stays. The hover background needs
        /// no code here, because FlatAppearance.MouseOverBackColor was already set from the current
        /// set.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            ToggleButtonAppearance tba = CurrentAppearance;
            FlatAppearance.BorderSize = tba.MouseOverBorderSize;
            if (tba.MouseOverBorderColor != Color.Empty)
            {
                FlatAppearance.BorderColor = tba.MouseOverBorderColor;
            }
            Invalidate();
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Puts back the normal border size and colour of the set for the current state.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            ToggleButtonAppearance tba = CurrentAppearance;
            FlatAppearance.BorderSize = tba.BorderSize;
            FlatAppearance.BorderColor = tba.BorderColor;
            Invalidate();
            base.OnMouseLeave(e);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies every value of the current set onto the button so that all of them switch
        /// together on a toggle; single edits made later go through the appearance setters instead.
        /// </summary>
        private void ApplyAppearance()
        {
            ToggleButtonAppearance tba = CurrentAppearance;
            Image = tba.Image;
            ImageIndex = tba.ImageIndex;
            // Setting a key resets the index, so the key is set only when no index is used.
            if (tba.ImageIndex < 0)
                ImageKey = tba.ImageKey;
            BackColor = tba.BackColor;
            FlatAppearance.BorderColor = tba.BorderColor;
            FlatAppearance.BorderSize = tba.BorderSize;
            FlatAppearance.MouseDownBackColor = tba.MouseDownBackColor;
            FlatAppearance.MouseOverBackColor = tba.MouseOverBackColor;
            if (LicenseManager.UsageMode == LicenseUsageMode.Runtime && ToolTip != null)
            {
                ToolTip.SetToolTip(this, tba.ToolTip);
            }
            Invalidate();
        }
        #endregion
    }

    /// <summary>
    /// Holds the look for one check state. With an owner, each setter that really changes a value
    /// also writes it to the button when the owner's CheckState equals _checkState, so edits to the
    /// other state's set show nothing until the next toggle.
    /// </summary>
    [TypeConverter(typeof(ToggleButtonAppearanceConverter))]
    public class ToggleButtonAppearance
    {
        #region Fields
        /// <summary>
        /// Null for the static defaults, whose setters then only store values.
        /// </summary>
        private ToggleButton _owner = null;
        private CheckState _checkState = CheckState.Unchecked;
        private int _BorderSize = 0;
        private Color _BorderColor = Color.Empty;
        private Color _BackColor = Color.Empty;
        /// <summary>
        /// The setters of these two mouse-over border fields never write to the button;
        /// OnMouseEnter reads them each time the pointer enters.
        /// </summary>
        private int _MouseOverBorderSize = 0;
        private Color _MouseOverBorderColor = Color.Empty;
        private Color _MouseOverBackColor = Color.Empty;
        private Color _MouseDownBackColor = Color.Empty;
        private Image? _Image = null;
        private int _ImageIndex = -1;
        private string? _ImageKey = null;
        private string _ToolTip = string.Empty;
        #endregion

        #region Constructors
        public ToggleButtonAppearance(ToggleButton? owner, CheckState checkState)
        {
            _owner = owner;
            _checkState = checkState;
        }
        #endregion

        #region Properties
        /// <summary>
        /// DefaultValue tells the designer which values it need not serialize. Negative sizes throw
        /// ArgumentOutOfRangeException before anything is stored.
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(0)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int BorderSize
        {
            get { return _BorderSize; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("BorderSize");

                if (_BorderSize != value)
                {
                    _BorderSize = value;
                    if (_owner != null && _owner.CheckState == _checkState)
                    {
                        _owner.FlatAppearance.BorderSize = _BorderSize;
                        _owner.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Color.Transparent is refused with NotSupportedException in both states, even when the
        /// value would only be stored.
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color BorderColor
        {
            get { return _BorderColor; }
            set
            {
                if (value.Equals(Color.Transparent))
                    throw new NotSupportedException();

                if (_BorderColor != value)
                {
                    _BorderColor = value;
                    if (_owner != null && _owner.CheckState == _checkState)
                    {
                        _owner.FlatAppearance.BorderColor = _BorderColor;
                        _owner.Invalidate();
                    }
                }
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color BackColor
        {
            get { return _BackColor; }
            set
            {
                if (_BackColor != value)
                {
                    _BackColor = value;
                    if (_owner != null && _owner.CheckState == _checkState)
                    {
                        _owner.BackColor = _BackColor;
                        _owner.Invalidate();
                    }
                }
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(0)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int MouseOverBorderSize
        {
            get { return _MouseOverBorderSize; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("MouseOverBorderSize");

                if (_MouseOverBorderSize != value)
                {
                    _MouseOverBorderSize = value;
                }
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color MouseOverBorderColor
        {
            get { return _MouseOverBorderColor; }
            set
            {
                if (value.Equals(Color.Transparent))
                    throw new NotSupportedException();

                if (_MouseOverBorderColor != value)
                {
                    _MouseOverBorderColor = value;
                }
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color MouseOverBackColor
        {
            get { return _MouseOverBackColor; }
            set
            {
                if (_MouseOverBackColor != value)
                {
                    _MouseOverBackColor = value;
                    if (_owner != null && _owner.CheckState == _checkState)
                    {
                        _owner.FlatAppearance.MouseOverBackColor = _MouseOverBackColor;
                        _owner.Invalidate();
                    }
                }
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(typeof(Color), "")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color MouseDownBackColor
        {
            get { return _MouseDownBackColor; }
            set
            {
                if (_MouseDownBackColor != value)
                {
                    _MouseDownBackColor = value;
                    if (_owner != null && _owner.CheckState == _checkState)
                    {
                        _owner.FlatAppearance.MouseDownBackColor = _MouseDownBackColor;
                        _owner.Invalidate();
                    }
                }
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(typeof(Image), "")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [NotifyParentProperty(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image? Image
        {
            get { return _Image; }
            set
            {
                if (_Image != value)
                {
                    _Image = value;
                    if (_owner != null && _owner.CheckState == _checkState)
                    {
                        _owner.Image = _Image;
                        _owner.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// -1 means no index, and anything lower throws. ApplyAppearance uses ImageKey only while
        /// this value is below 0.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(-1)]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(System.Windows.Forms.ImageIndexConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public int ImageIndex
        {
            get { return _ImageIndex; }
            set
            {
                if (value < -1)
                    throw new ArgumentOutOfRangeException("ImageIndex");

                if (_ImageIndex != value)
                {
                    _ImageIndex = value;
                    if (_owner != null && _owner.CheckState == _checkState)
                    {
                        _owner.ImageIndex = _ImageIndex;
                        _owner.Invalidate();
                    }
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [TypeConverter(typeof(System.Windows.Forms.ImageKeyConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string? ImageKey
        {
            get { return _ImageKey; }
            set
            {
                if (_ImageKey != value)
                {
                    _ImageKey = value;
                    if (_owner != null && _owner.CheckState == _checkState)
                    {
                        _owner.ImageKey = _ImageKey;
                        _owner.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the text without the change check the other setters use. It is written to the
        /// button only at run time, only for the active state, and only when the button has a
        /// ToolTip component.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(typeof(string), "")]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ToolTip
        {
            get { return _ToolTip; }
            set
            {
                _ToolTip = value;
                if (LicenseManager.UsageMode == LicenseUsageMode.Runtime)
                {
                    if (_owner != null && _owner.CheckState == _checkState && _owner.ToolTip != null)
                    {
                        _owner.ToolTip.SetToolTip(_owner, _ToolTip);
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// A more appropriate type converter for ToggleButtonAppearance class that returns an empty string as this class default string representation, 
    /// instead of the full name of the class returned by default ExpandableObjectConverter.
    /// </summary>
    public class ToggleButtonAppearanceConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return "";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
