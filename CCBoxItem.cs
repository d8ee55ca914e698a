using System;

namespace TeltaTia
{
	/// <summary>
	/// Summary description for CCBoxItem.
	/// </summary>
	public class CCBoxItem
	{
        #region Private Attributes
        /// <summary>
        /// Attribute decares the val attribute of the box item.
        /// </summary>
		private int val;

        /// <summary>
        /// Attribute decares the name attribute of the box item.
        /// </summary>
		private string name;
        #endregion
        #region Properties
        /// <summary>
        /// Property to set/get the value attribute
        /// </summary>
		public int Value
		{
			// Value defaults to 0 and Name to null; no validation is done.
			get{return val;}
			set{val = value;}
		}

        /// <summary>
        /// Property to set/get the Name attribute
        /// </summary>
		public string Name
		{
			get{return name;}
			set{name = value;}
		}
        #endregion
        #region Constructor
        /// <summary>
        /// The default constructor for the box item
        /// </summary>
		public CCBoxItem():base()
		{
		}

        /// <summary>
        /// The parameterized constructor for the box item
        /// </summary>
        /// <param name="val">bears the value of the item</param>
        /// <param name="name">bears the name of the item</param>
		public CCBoxItem(int val,string name)
		{
			this.name = name;
			this.val = val;
		}
        #endregion
        #region OverridingMethods
        /// <summary>
        /// The method to return the string representation of the box item.
        /// </summary>
        /// <returns>the string representation of the box item.</returns>
		public override string ToString()
		{
			// new CCBoxItem(3, "Red") gives "name: 'Red', value: 3"; a null name appears as ''.
			return string.Format("name: '{0}', value: {1}",this.name,this.val);
		}

        #endregion
    }
}
