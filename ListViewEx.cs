/*
 * ListView subclass whose Appearance settings switch on three behaviours: recolouring selected
 * items while the list lacks focus, keeping each item's checked and selected states equal, and
 * sorting by a clicked column with an arrow image in its header. While focus colours are shown,
 * each item's Tag holds that item's own colours. The sort state lives in currentSortByColumn and
 * the base Sorting property, and each click hands it to a new ListViewItemComparer.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace TeltaTia
{
    public class ListViewEx : ListView
    {

        #region Fields
        private ListViewAppearance _Appearance = null;
        /// <summary>
        /// Index of the column last sorted by. It starts at 0, so the first click on any other
        /// column clears column 0's header image.
        /// </summary>
        private int currentSortByColumn = 0;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Properties
        [Category("Appearance")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListViewAppearance Appearance
        {
            // Created on first read, so Appearance is never null and the overrides below read it
            // without a check.
            get
            {
                if (_Appearance == null)
                {
                    _Appearance = new ListViewAppearance(this);
                }
                return _Appearance;
            }
        }

        /// <summary>
        /// Hidden from the property grid; the constructor sets the base value to true.
        /// </summary>
        [Browsable(false)]
        public new bool HideSelection
        {
            get
            {
                return base.HideSelection;
            }
            set
            {
                base.HideSelection = value;
            }
        }
        #endregion

        public ListViewEx() : base()
        {
            InitializeComponent();
            base.HideSelection = true;
        }


        #region Base Class Overrides
        /// <summary>
        /// Each selected item's current colours go into a two-element Color array in Tag, fore
        /// colour at 0 and back colour at 1, before the no-focus colours are applied. An existing
        /// Color array is reused, and a Tag of any other type is replaced.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (Appearance.NoFocusColors)
            {
                foreach (ListViewItem item in this.Items)
                {
                    if (item.Selected)
                    {
                        if (!(item.Tag is Color[]))
                            item.Tag = new System.Drawing.Color[2];
                        ((Color[])(item.Tag))[0] = item.ForeColor;
                        ((Color[])(item.Tag))[1] = item.BackColor;
                        item.ForeColor = Appearance.ItemForeColorSelectedNoFocus;
                        item.BackColor = Appearance.ItemBackgroundColorSelectedNoFocus;
                    }
                }
            }
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Puts back the saved colours, only for items that are selected now and still carry a
        /// Color array in Tag.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            if (Appearance.NoFocusColors)
            {
                foreach (ListViewItem item in this.Items)
                {
                    if (item.Selected && item.Tag is Color[])
                    {
                        item.ForeColor = ((Color[])(item.Tag))[0];
                        item.BackColor = ((Color[])(item.Tag))[1];
                    }
                }
            }
            base.OnGotFocus(e);
        }

        /// <summary>
        /// The inequality test stops the two handlers from calling each other endlessly: setting
        /// Selected here raises OnItemSelectionChanged, which finds both flags equal and does
        /// nothing.
        /// </summary>
        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            if (Appearance.SelectOnCheck)
                if (e.Item.Selected != e.Item.Checked)
                    e.Item.Selected = e.Item.Checked;
            base.OnItemChecked(e);
        }

        protected override void OnItemSelectionChanged(ListViewItemSelectionChangedEventArgs e)
        {
            if (Appearance.SelectOnCheck)
                if (e.Item.Selected != e.Item.Checked)
                    e.Item.Checked = e.Item.Selected;
            base.OnItemSelectionChanged(e);
        }

        /// <summary>
        /// A click on a new column sorts ascending, and a repeat click flips the order. The arrows
        /// are the last two images of SmallImageList: ascending uses count minus 2 and descending
        /// uses count minus 1, so with 5 images ascending shows index 3 and descending shows index
        /// 4.
        /// </summary>
        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            this.Columns[currentSortByColumn].ImageIndex = -1;
            if (e.Column != currentSortByColumn)
            {
                currentSortByColumn = e.Column;
                this.Sorting = SortOrder.Ascending;
            }
            else
            {
                if (this.Sorting == SortOrder.Ascending)
                    this.Sorting = SortOrder.Descending;
                else
                    this.Sorting = SortOrder.Ascending;
            }

            if (this.SmallImageList != null)
            {
                ColumnHeader col = this.Columns[e.Column];
                int imageCount = this.SmallImageList.Images.Count;
                int arrowOffsetFromEnd = (this.Sorting != SortOrder.Ascending) ? 1 : 2;
                col.ImageIndex = imageCount - arrowOffsetFromEnd;
            }

            // Assigning a new comparer makes the ListView re-sort by the clicked column and order.
            this.ListViewItemSorter = new ListViewItemComparer(e.Column, Sorting);
            base.OnColumnClick(e);
        }
        #endregion


        /// <summary>
        /// Releases the container created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
