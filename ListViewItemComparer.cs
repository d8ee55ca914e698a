namespace TeltaTia
{
    //This class handles the actual comparison of items
    public class ListViewItemComparer : System.Collections.IComparer
    {

        #region Private attributes
        private int sortByColumn;
        private System.Windows.Forms.SortOrder sortOrder;
        #endregion

        #region Constructors
        public ListViewItemComparer()
        {
            sortByColumn = 0;
            sortOrder = System.Windows.Forms.SortOrder.Ascending;
        }

        public ListViewItemComparer(int column, System.Windows.Forms.SortOrder order)
        {
            sortByColumn = column;
            sortOrder = order;
        }
        #endregion
        #region Methods & Functions
        // The compare function must take two parameters (x and y) 
        // and return an integer that compares them.
        public int Compare(object? x, object? y)
        {
            int returnVal = -1;
            // Items that are not ListViewItems compare as less, which is not consistent in both
            // directions.
            if (x is not System.Windows.Forms.ListViewItem || y is not System.Windows.Forms.ListViewItem)
                return returnVal;
            // Current-culture string compare of the column text, so numbers sort as text: "10"
            // comes before "9".
            returnVal = string.Compare(((System.Windows.Forms.ListViewItem)x).SubItems[sortByColumn].Text,
                                        ((System.Windows.Forms.ListViewItem)y).SubItems[sortByColumn].Text);
            // If there are ties, check also against the first column
            if (returnVal == 0 && sortByColumn != 0 && ((System.Windows.Forms.ListViewItem)x).SubItems.Count > 1)
                returnVal = string.Compare(((System.Windows.Forms.ListViewItem)x).SubItems[0].Text,
                    ((System.Windows.Forms.ListViewItem)y).SubItems[0].Text);
            else
                //Reverse the sort order if it's descending (Add the minus)
                if (sortOrder == System.Windows.Forms.SortOrder.Descending)
                returnVal *= -1;
            return returnVal;
        }
        #endregion
    }
}
