/*
 * Extends the Windows Forms property grid with a text filter, a clear button and a toggle that
 * shows only properties whose values differ from their defaults, all added to the grid's own
 * toolbar. The object the caller selects is kept inside a nested wrapper that acts as its type
 * descriptor. The base grid is given the wrapper, and the wrapper reports the properties that
 * Refresh has let through. Changing the filter text, toggling the button or selecting a new object
 * each leads to Refresh, which rebuilds the wrapper's property list and then has the base grid
 * redraw. Two events let callers decide each property themselves instead of using the built-in
 * name and default-value tests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia {
    public class FilteredPropertyGrid : PropertyGrid {
        private string _Filter;
        private bool _ShowFilter = true;
        private bool _ShowNonDefaultValuesButton = true;
        private bool _ShowPropertyPagesButton = true;

        private ToolStrip _ToolStrip;
        private ToolStripSeparator _PropertyPagesSeparator;
        private ToolStripButton _PropertyPagesButton;
        private ToolStripSeparator _FilterSeparator;

        /// <summary>
        /// Created on the first SelectedObject assignment and reused afterwards; until then Refresh
        /// returns without doing anything.
        /// </summary>
        private SelectedObjectEx _WrapperSelectedObject;

        [DefaultValue("")]
        [Browsable(true)]
        public string Filter {
            get { return _Filter; }
            set {
                // The static String.Equals accepts null on either side, so assigning text equal to
                // the current filter does not rebuild the property list.
                if (!String.Equals(_Filter, value)) {
                    _Filter = value;
                    this.Refresh();
                }
            }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ToolStripTextBox FilterTextBox { get; protected set; }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public ToolStripButton FilterClearButton { get; protected set; }

        [DefaultValue(true)]
        [Browsable(true)]
        [Description("Determines whether the filter text box and the clear filter toolbar button are visible or hidden.")]
        public bool ShowFilter {
            get { return _ShowFilter; }
            set {
                _ShowFilter = value;
                if (this._FilterSeparator != null) {
                    // One separator stands before the filter box, clear button and non-default
                    // button, so it stays visible while either group is shown; for example
                    // ShowFilter false with ShowNonDefaultValuesButton true keeps it visible.
                    this._FilterSeparator.Visible = value ? true : this.ShowNonDefaultValuesButton;
                }
                if (this.FilterTextBox != null) {
                    this.FilterTextBox.Visible = value;
                }
                if (this.FilterClearButton != null) {
                    this.FilterClearButton.Visible = value;
                }
            }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ToolStripButton FilterNonDefaultValuesButton { get; protected set; }

        [Browsable(true)]
        [DefaultValue(true)]
        [Description("Determines whether the 'Show Non-Default Values' toolbar button is visible or hidden.")]
        public bool ShowNonDefaultValuesButton {
            get { return _ShowNonDefaultValuesButton; }
            set {
                _ShowNonDefaultValuesButton = value;
                if (this._FilterSeparator != null) {
                    // Same shared-separator rule as in ShowFilter, seen from the other group's
                    // side.
                    this._FilterSeparator.Visible = value ? true : this.ShowFilter;
                }
                if (this.FilterNonDefaultValuesButton != null) {
                    this.FilterNonDefaultValuesButton.Visible = value;
                }
            }
        }

        [DefaultValue(true)]
        [Description("Determines whether the 'Property Pages' toolbar button is visible or hidden.")]
        [Browsable(true)]
        public bool ShowPropertyPagesButton {
            get { return _ShowPropertyPagesButton; }
            set {
                _ShowPropertyPagesButton = value;
                // Both fields are null when the constructor found no toolbar button with that
                // text, and then the setter only stores the flag.
                if (this._PropertyPagesSeparator != null) {
                    this._PropertyPagesSeparator.Visible = value;
                }
                if (this._PropertyPagesButton != null) {
                    this._PropertyPagesButton.Visible = value;
                }
            }
        }

        /// <summary>
        /// Hides the base property so callers get and set the real object while the base grid holds
        /// the wrapper; the getter unwraps, and falls back to whatever the base holds if it is not
        /// a wrapper.
        /// </summary>
        public new object SelectedObject {
            get {
                if (base.SelectedObject is SelectedObjectEx) {
                    return ((SelectedObjectEx)base.SelectedObject).OriginalSelectedObject;
                }
                else {
                    return base.SelectedObject;
                }
            }
            set {
                // A single wrapper serves every selection, and a new target only replaces its
                // OriginalSelectedObject. Refresh must run before SelectWrapper so the grid
                // receives a descriptor list built for the new object.
                if (_WrapperSelectedObject == null) {
                    _WrapperSelectedObject = new SelectedObjectEx(value);
                }
                if (_WrapperSelectedObject.OriginalSelectedObject != value) {
                    _WrapperSelectedObject.OriginalSelectedObject = value;
                }
                this.Refresh();
                this.SelectWrapper();
            }
        }

        /// <summary>
        /// Raised once per property during Refresh while the filter text is non-empty; a handler
        /// sets Handled to take over the decision and Add to keep or drop the property.
        /// </summary>
        public event EventHandler<FilterEventArg> ApplyFilter;
        /// <summary>
        /// Raised for each property still visible after the text filter while the non-default
        /// button is checked, with the same Handled and Add contract.
        /// </summary>
        public event EventHandler<FilterEventArg> ApplyNonDefaultValue;

        public FilteredPropertyGrid() : base() {
            _Filter = String.Empty;
            _ShowFilter = true;
            _ShowNonDefaultValuesButton = true;
            _ShowPropertyPagesButton = true;

            // Takes the first ToolStrip child. If none matches, the last cast leaves _ToolStrip
            // null, no filter items are created and the public item properties stay null.
            foreach (var control in this.Controls) {
                _ToolStrip = control as ToolStrip;

                if (_ToolStrip != null) {
                    break;
                }
            }

            if (_ToolStrip != null) {
                // Remembers the most recent separator seen before the button titled Property
                // Pages, so the separator that goes with that button can be hidden with it; items
                // after the button are not scanned.
                for (var itemIndex = 0; itemIndex < _ToolStrip.Items.Count; itemIndex++) {
                    var item = _ToolStrip.Items[itemIndex];
                    if (item is ToolStripSeparator) {
                        _PropertyPagesSeparator = (ToolStripSeparator)item;
                    }
                    else if (item is ToolStripButton && string.Equals(((ToolStripButton)item).Text, "Property Pages", StringComparison.OrdinalIgnoreCase)) {
                        _PropertyPagesButton = (ToolStripButton)item;
                        break;
                    }
                }
                // Without that button the remembered separator belongs to other items, so it is
                // dropped and ShowPropertyPagesButton cannot hide it.
                if (_PropertyPagesButton == null) {
                    _PropertyPagesSeparator = null;
                }

                // Items are appended in the order separator, text box, clear button, non-default
                // button; SelectWrapper re-adds them in this same order.
                _FilterSeparator = new ToolStripSeparator();
                _FilterSeparator.Visible = this.ShowFilter;
                _ToolStrip.Items.Add(_FilterSeparator);

                FilterTextBox = new ToolStripTextBox();
                FilterTextBox.ToolTipText = "Type here to filter properties in the grid";
                FilterTextBox.TextChanged += FilterTextBox_TextChanged;
                FilterTextBox.Visible = this.ShowFilter;
                // Mono sizes a toolbar text box to its text: an empty filter box would have no width.
                FilterTextBox.TextBox.MinimumSize = new Size(100, 0);
                _ToolStrip.Items.Add(FilterTextBox);

                // Images are looked up by name in this type's resources; a missing entry, or one
                // that is not a Bitmap, leaves the button without an image.
                var resManager = new System.Resources.ResourceManager(typeof(FilteredPropertyGrid));

                FilterClearButton = new ToolStripButton();
                FilterClearButton.Image = (resManager.GetObject("ClearFilterImage") as Bitmap);
                FilterClearButton.ImageScaling = ToolStripItemImageScaling.None;
                FilterClearButton.ImageAlign = ContentAlignment.MiddleCenter;
                FilterClearButton.ToolTipText = "Clear current filter";
                FilterClearButton.Click += FilterClearButton_Click;
                FilterClearButton.Visible = this.ShowFilter;
                _ToolStrip.Items.Add(FilterClearButton);

                FilterNonDefaultValuesButton = new ToolStripButton();
                FilterNonDefaultValuesButton.Image = (resManager.GetObject("NonDefaultValuesImage") as Bitmap);
                FilterNonDefaultValuesButton.ImageScaling = ToolStripItemImageScaling.None;
                FilterNonDefaultValuesButton.ImageAlign = ContentAlignment.MiddleCenter;
                FilterNonDefaultValuesButton.ToolTipText = "Show Only Non Default Values";
                // Each click flips Checked, which raises CheckedChanged and so refreshes the grid.
                FilterNonDefaultValuesButton.CheckOnClick = true;
                FilterNonDefaultValuesButton.CheckedChanged += FilterNonDefaultValuesButton_CheckedChanged;
                FilterNonDefaultValuesButton.Visible = this.ShowNonDefaultValuesButton;
                _ToolStrip.Items.Add(FilterNonDefaultValuesButton);
            }
        }

        private void FilterClearButton_Click(object sender, EventArgs e) {
            // Clearing the text raises TextChanged, which sets Filter to empty and refreshes;
            // focus then returns to the box for new typing.
            FilterTextBox.Text = String.Empty;
            FilterTextBox.Focus();
        }

        private void FilterTextBox_TextChanged(object sender, EventArgs e) {
            // Every keystroke goes through the Filter setter, which refreshes only when the text
            // actually differs.
            this.Filter = FilterTextBox.Text;
        }

        private void FilterNonDefaultValuesButton_CheckedChanged(object sender, EventArgs e) {
            this.Refresh();
        }

        public override void Refresh() {
            // Nothing can be filtered until SelectedObject has been set at least once.
            if (_WrapperSelectedObject == null) {
                return;
            }

            // The list is rebuilt from scratch from every property of the real object, so it
            // reflects the current filter and current values; the wrapper's attribute-taking
            // GetProperties returns this list.
            _WrapperSelectedObject.PropertyDescriptors.Clear();
            foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(_WrapperSelectedObject.OriginalSelectedObject)) {
                bool propertyVisible = true;

                #region Apply Filter
                //
                // Filter Event
                //
                var args = new FilterEventArg();

                // An empty or null filter keeps every property at this stage. When no handler
                // takes over, the test is a case-insensitive substring match on the display name:
                // the filter "col" keeps BackColor and ForeColor but drops Text.
                if (!String.IsNullOrEmpty(this.Filter)) {
                    args.PropertyDescriptor = propertyDescriptor;
                    args.Add = false;
                    args.Handled = false;
                    if (ApplyFilter != null) {
                        ApplyFilter(this, args);
                    }
                    if (args.Handled) {
                        propertyVisible = args.Add;
                    }
                    else {
                        propertyVisible = propertyDescriptor.DisplayName.IndexOf(this.Filter, StringComparison.OrdinalIgnoreCase) >= 0;
                    }
                }

                // Runs only for properties that passed the text filter, reusing the same args
                // object with Add and Handled reset.
                if (propertyVisible && this.FilterNonDefaultValuesButton.Checked) {
                    args.PropertyDescriptor = propertyDescriptor;
                    args.Add = false;
                    args.Handled = false;
                    if (ApplyNonDefaultValue != null) {
                        ApplyNonDefaultValue(this, args);
                    }
                    if (args.Handled) {
                        propertyVisible = args.Add;
                    }
                    else {
                        // Without a DefaultValueAttribute the default is taken as null, so such a
                        // property shows whenever its value is not null. Object.Equals compares
                        // boxed values by value: a current 0 against DefaultValue(0) hides the
                        // property, while 5 shows it.
                        object defaultValue = null;
                        DefaultValueAttribute defaultValueAttribute = propertyDescriptor.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
                        if (defaultValueAttribute != null) {
                            defaultValue = defaultValueAttribute.Value;
                        }
                        object currentValue = propertyDescriptor.GetValue(_WrapperSelectedObject.OriginalSelectedObject);
                        propertyVisible = !Object.Equals(currentValue, defaultValue);
                    }
                }
                #endregion

                if (propertyVisible) {
                    _WrapperSelectedObject.PropertyDescriptors.Add(propertyDescriptor);
                }
            }
            base.Refresh();
            // Mono's grid puts the wrapped object in the wrapper's place once it reads a row; the
            // wrapper is handed back so the rows shown are the filtered ones.
            if (base.SelectedObject != null && base.SelectedObject != _WrapperSelectedObject) {
                this.SelectWrapper();
            }
        }

        /// <summary>
        /// Mono's grid clears and rebuilds its toolbar each time an object is selected, dropping
        /// the filter items; they are put back (the filter box keeps its text and focus). A null
        /// target clears the grid rather than showing an empty wrapper.
        /// </summary>
        private void SelectWrapper() {
            base.SelectedObject = _WrapperSelectedObject.OriginalSelectedObject == null ? null : _WrapperSelectedObject;
            if (_ToolStrip != null && !_ToolStrip.Items.Contains(FilterTextBox)) {
                // The Contains check keeps the items from being added twice when the toolbar still
                // holds them.
                _ToolStrip.Items.AddRange(new ToolStripItem[] { _FilterSeparator, FilterTextBox, FilterClearButton, FilterNonDefaultValuesButton });
            }
        }

        /// <summary>
        /// Type descriptor standing in for the selected object. The true arguments ask
        /// TypeDescriptor to describe the wrapped object without consulting its own custom
        /// descriptor. Only the property lists are produced differently.
        /// </summary>
        public class SelectedObjectEx : ICustomTypeDescriptor {
            public object OriginalSelectedObject { get; set; }
            public List<PropertyDescriptor> PropertyDescriptors { get; set; }

            public SelectedObjectEx(object selectedObject) {
                this.OriginalSelectedObject = selectedObject;
                this.PropertyDescriptors = new List<PropertyDescriptor>();
            }

            public AttributeCollection GetAttributes() {
                return TypeDescriptor.GetAttributes(OriginalSelectedObject, true);
            }

            public string GetClassName() {
                return TypeDescriptor.GetClassName(OriginalSelectedObject, true);
            }

            public string GetComponentName() {
                return TypeDescriptor.GetComponentName(OriginalSelectedObject, true);
            }

            public TypeConverter GetConverter() {
                return TypeDescriptor.GetConverter(OriginalSelectedObject, true);
            }

            public EventDescriptor GetDefaultEvent() {
                return TypeDescriptor.GetDefaultEvent(OriginalSelectedObject, true);
            }

            public PropertyDescriptor GetDefaultProperty() {
                return TypeDescriptor.GetDefaultProperty(OriginalSelectedObject, true);
            }

            public object GetEditor(Type editorBaseType) {
                return TypeDescriptor.GetEditor(OriginalSelectedObject, editorBaseType, true);
            }

            public EventDescriptorCollection GetEvents(Attribute[] attributes) {
                return TypeDescriptor.GetEvents(OriginalSelectedObject, attributes, true);
            }

            public EventDescriptorCollection GetEvents() {
                return TypeDescriptor.GetEvents(OriginalSelectedObject, true);
            }

            public PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
                // Ignores the attributes passed in and returns the list Refresh built, as a
                // read-only collection; it is empty until Refresh has run for the current object.
                return new PropertyDescriptorCollection(this.PropertyDescriptors.ToArray(), true);
            }

            public PropertyDescriptorCollection GetProperties() {
                // This overload is not filtered and returns every property of the wrapped object.
                return TypeDescriptor.GetProperties(OriginalSelectedObject);
            }

            public object GetPropertyOwner(PropertyDescriptor pd) {
                // The descriptors come from the wrapped object's type, so values are read and
                // written on that object rather than on the wrapper.
                return this.OriginalSelectedObject;
            }
        }

        /// <summary>
        /// Refresh creates one instance per property and passes it to both events in turn.
        /// </summary>
        public class FilterEventArg : EventArgs {
            public PropertyDescriptor PropertyDescriptor { get; set; }
            public bool Add { get; set; }
            public bool Handled { get; set; }

            public FilterEventArg() : base() { }
        }
    }
}
