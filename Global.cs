/*
 * Defines attributes that attach editing metadata to properties: default values, value lists,
 * numeric ranges, minimum service and database versions, custom editor types and marker flags. It
 * also defines a TypeConverter that reads two of these attributes from the property being
 * converted. String input to DefaultTypeConverter.ConvertFrom is range-checked through
 * ValueRangeAttribute.ValidateRange and GetAllowedRangeMessage. Empty text is then replaced by the
 * property's DefaultValueAttribute value. Any other text is handed to the converter for the
 * property's type. ListEx adds a Contains overload that tests membership with an IComparer.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace TeltaTia
{
	/// <summary>
	/// A DefaultValueAttribute whose IsDefaultAttribute, Equals and Match return true for any
	/// argument, so each of these checks reports a match; the stored Value still comes from the
	/// base constructor.
	/// </summary>
	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class DefaultValueMatchAlwaysAttribute : DefaultValueAttribute
	{
		public DefaultValueMatchAlwaysAttribute(bool value) : base(value)
		{
		}
		
		public DefaultValueMatchAlwaysAttribute(byte value) : base(value)
		{
		}
		
		public DefaultValueMatchAlwaysAttribute(char value) : base(value)
		{
		}

		public DefaultValueMatchAlwaysAttribute(double value) : base(value)
		{
		}
		
		public DefaultValueMatchAlwaysAttribute(float value) : base(value)
		{
		}
		
		public DefaultValueMatchAlwaysAttribute(int value) : base(value)
		{
		}
		
		public DefaultValueMatchAlwaysAttribute(long value) : base(value)
		{
		}
		
		public DefaultValueMatchAlwaysAttribute(object value) : base(value)
		{
		}
		
		public DefaultValueMatchAlwaysAttribute(short value) : base(value)
		{
		}

		public DefaultValueMatchAlwaysAttribute(string value) : base(value)
		{
		}
		
		/// <summary>
		/// The type argument is ignored, and value is passed to the base as a string.
		/// </summary>
		public DefaultValueMatchAlwaysAttribute(Type type, string value) : base(value)
		{
		}
	
		public override bool IsDefaultAttribute()
		{
			return true;
		}

		public override bool Equals(object obj)
		{
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	
		public override bool Match(object obj)
		{
			return true;
		}   
	}
	
	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class ConfigFilePropertyAttribute : Attribute
	{
		private bool _isConfigFileProperty = false;
		
		public bool IsConfigFileProperty
		{
			get
			{
				return _isConfigFileProperty;
			}
		}

		public ConfigFilePropertyAttribute(bool isConfigFileProperty)
		{
			_isConfigFileProperty = isConfigFileProperty;
		}
	}

	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class ValueListAttribute : Attribute
	{
		private readonly object[] _dataValues;
		private readonly object[] _displayValues;

		public object[] DataValues
		{
			get { return _dataValues; }
		}

		public object[] DisplayValues
		{
			get { return _displayValues; }
		}


		/// <summary>
		/// Both arrays hold the enum's member names as strings, so the data and display entries are
		/// identical at each position.
		/// </summary>
		public ValueListAttribute(Type enumType)
		{
			_dataValues = Enum.GetNames(enumType);
			_displayValues = Enum.GetNames(enumType);
		}

		/// <summary>
		/// Data and display share one array instance, so a change made through either property
		/// shows up in both.
		/// </summary>
		public ValueListAttribute(object[] values)
		{
			_dataValues = values;
			_displayValues = values;
		}

		/// <summary>
		/// The arrays are stored as given, with no check that their lengths agree.
		/// </summary>
		public ValueListAttribute(object[] dataValues, object[] displayValues)
		{
			_dataValues = dataValues;
			_displayValues = displayValues;
		}
	}

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class MinServiceVersionRequiredAttribute : Attribute
    {
        public Version Version { get; set; }

        public MinServiceVersionRequiredAttribute(string version)
        {
            // new Version throws on text that is not two to four dot-separated integers; for
            // example, "2.1" gives major 2 and minor 1.
            this.Version = new Version(version);
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class MinDatabaseVersionRequiredAttribute : Attribute
    {
        public Version Version { get; set; }

        public MinDatabaseVersionRequiredAttribute(string version)
        {
            this.Version = new Version(version);
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CustomEditorAttribute : Attribute
    {
        public Type EditorType { get; set; }

        public CustomEditorAttribute(Type type)
        {
            this.EditorType = type;
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DefaultServerOnlyAttribute : Attribute
    {
        public DefaultServerOnlyAttribute()
        {
        }
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class BrowsableInAdminModuleOnly : System.Attribute
    {
        public BrowsableInAdminModuleOnly()
        {
        }
    }

	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	public class ValueRangeAttribute : Attribute
	{
		/// <summary>
		/// A null bound means that side is unbounded.
		/// </summary>
		private double? minValue = null;
		private double? maxValue = null;

		public double? MinValue
		{
			get
			{
				return minValue;
			}
		}

		public double? MaxValue
		{
			get
			{
				return maxValue;
			}
		}

		public ValueRangeAttribute(Object minValue, Object maxValue) : base()
		{
			if(minValue != null)
			{
				this.minValue = Convert.ToDouble(minValue);
			}
			if(maxValue != null)
			{
				this.maxValue = Convert.ToDouble(maxValue);
			}
		}

		/// <summary>
		/// Both bounds are inclusive: with a min of 0 and a max of 10, the values 0 and 10 pass,
		/// while -0.5 and 10.5 fail.
		/// </summary>
		public bool ValidateRange(double value)
		{
			if(this.minValue != null && value < (double) this.minValue)
			{
				return false;
			}
			if(this.maxValue != null && value > (double) this.maxValue)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The text depends on which bounds are set: both bounds give "Allowed range is 0 to 10.",
		/// and neither gives an empty string.
		/// </summary>
		public string GetAllowedRangeMessage()
		{
			if(this.minValue != null && this.maxValue != null)
			{
				return string.Format("Allowed range is {0} to {1}.", this.minValue, this.maxValue);
			}
			else if(this.minValue != null)
			{
				return string.Format("Allowed minimal value is {0}.", this.minValue);
			}
			else if(this.maxValue != null)
			{
				return string.Format("Allowed maximal value is {0}.", this.maxValue);
			}
			else
			{
				return string.Empty;
			}
		}
	}

	[Obfuscation(Exclude=true, ApplyToMembers=true)]
	internal class DefaultTypeConverter : TypeConverter
	{
		public DefaultTypeConverter(Type type)
		{
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return true;
		}

		/// <summary>
		/// Only string input gets range checks and default handling; other values go straight to
		/// the base converter.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if(value.GetType() == typeof(string))
			{
				ValueRangeAttribute limit = context.PropertyDescriptor.Attributes[typeof(ValueRangeAttribute)] as ValueRangeAttribute;

				double doubleValue = 0;
				// The range check runs only when the property carries a ValueRangeAttribute and
				// the text parses as a double with the current culture; non-numeric text skips the
				// check and falls through to conversion.
				if(context != null && limit != null && double.TryParse(value as string, out doubleValue))
				{
					if(!limit.ValidateRange(doubleValue))
					{
						// Placeholder {3} puts a newline between the out-of-range sentence and the
						// allowed-range message.
						throw new Exception(string.Format("Value {0} for \"{1}\" is out of range.{3}{2}", value, context.PropertyDescriptor.DisplayName, limit.GetAllowedRangeMessage(), Environment.NewLine));
					}
				}

				// Empty text returns the property's default value, and the type lookup also finds
				// subclasses such as DefaultValueMatchAlwaysAttribute.
				if(string.IsNullOrEmpty(value as string) && context != null)
				{
					Attribute defaultValueAttribute = context.PropertyDescriptor.Attributes[typeof(DefaultValueAttribute)];
					if(defaultValueAttribute != null)
					{
						return ((DefaultValueAttribute)defaultValueAttribute).Value;
					}
				}

				// Non-empty text is converted by the converter for the property's declared type;
				// for example, "42" becomes 42 for an int property.
				TypeConverter converter = TypeDescriptor.GetConverter(context.PropertyDescriptor.PropertyType);
				if(converter!=null && converter.CanConvertFrom(value.GetType()))
				{
                    return converter.ConvertFrom(value);
				}
			}

			// This is reached for non-string input or when the property type's converter cannot
			// take a string; for most such values the base TypeConverter throws
			// NotSupportedException.
			return base.ConvertFrom(context, culture, value);
		}
	}

    #region Class ListEx
    public class ListEx<T> : System.Collections.Generic.List<T>
    {
        /// <summary>
        /// With a comparer, an item is present when Compare returns 0 against some element; a null
        /// comparer falls back to List&lt;T&gt;.Contains and its default equality.
        /// </summary>
        public bool Contains(T item, System.Collections.IComparer comparer)
        {
            return (comparer == null) ? Contains(item) : FindIndex(delegate(T x) { return comparer.Compare(x, item) == 0; }) >= 0;
        }
    }
    #endregion
}
