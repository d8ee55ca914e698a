using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// Settings object shown in the designer for ListViewEx. The owner is stored but no property
    /// reads it.
    /// </summary>
    [TypeConverter(typeof(ListViewAppearanceConverter))]
    public class ListViewAppearance
    {
        #region Fields
        private ListViewEx _owner = null;
        #endregion

        #region Constructors
        public ListViewAppearance(ListViewEx owner)
        {
            _owner = owner;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Used only while NoFocusColors is true, and only for items that are selected when focus
        /// is lost.
        /// </summary>
        public Color ItemForeColorSelectedNoFocus { get; set; }

        public Color ItemBackgroundColorSelectedNoFocus { get; set; }

        public bool NoFocusColors { get; set; }

        /// <summary>
        /// When true, selecting an item checks it and checking an item selects it.
        /// </summary>
        public bool SelectOnCheck { get; set; }
        #endregion
    }

    /// <summary>
    /// A more appropriate type converter for ListViewAppearance class that returns an empty string as this class default string representation, 
    /// instead of the full name of the class returned by default ExpandableObjectConverter.
    /// </summary>
    public class ListViewAppearanceConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// An empty string replaces the type name in the property grid.
        /// </summary>
        public override object? ConvertTo(System.ComponentModel.ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return "";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
