/*
 * A DataGridView that shows an array of DataGridMenuItem as an image column and a text column, and
 * treats disabled items as unselectable. Assigning Items sets DataSource, which rebuilds the
 * columns and greys the disabled rows. When a disabled row becomes selected, OnSelectionChanged
 * moves the selection back to PrevSelectedRow, or to the first enabled row if no previous row was
 * recorded. EnableRow and DisableRow change both the row colour and the bound item's Enabled flag,
 * and raise RowEnabled or RowDisabled.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace TeltaTia
{
    public class MenuDataGridView : DataGridView
    {
        public MenuDataGridView()
        {
            // The columns are built by hand in OnDataSourceChanged, so with automatic generation
            // off the grid has only those two columns.
            base.AutoGenerateColumns = false;
        }

        public DataGridMenuItem[] Items
        {
            // Returns null when no source is set or when the source is anything other than a
            // DataGridMenuItem array, such as a List.
            get { return DataSource as DataGridMenuItem[]; }
            set { DataSource = value; }
        }

        public DataGridMenuItem SelectedItem
        {
            get
            {
                // Only the first selected row counts, and its bound object is cast, so a row bound
                // to another type yields null.
                return SelectedRows.Count ==0 ? null : (SelectedRows[0].DataBoundItem as DataGridMenuItem);
            }
            set
            {
                // Selection is cleared first, so a null value, a null Items or an item that is not
                // found leaves only what ClearSelection sets: the current cell on row 0.
                ClearSelection();
                if (value == null || Items == null)
                    return;

                foreach (DataGridViewRow row in this.Rows)
                {
                    // Matches by reference, not by equal Text or Image values.
                    if (row.DataBoundItem == value)
                    {
                        CurrentCell = row.Cells[0];
                        break;
                    }
                }
            }
        }

        public DataGridViewRow SelectedRow
        {
            get
            {
                return SelectedRows.Count == 0 ? null : SelectedRows[0];
            }
            set
            {
                ClearSelection();
                // Same approach as SelectedItem, but rows are compared directly, so a row from
                // another grid matches nothing.
                foreach (DataGridViewRow row in this.Rows)
                {
                    if (row == value)
                    {
                        CurrentCell = row.Cells[0];
                        break;
                    }
                }
            }
        }

        
        public DataGridMenuItem PrevSelectedItem
        {
            get
            {
                // Derived each time from PrevSelectedRow, so it follows whatever
                // OnSelectionChanged last recorded.
                return PrevSelectedRow == null ? null :(PrevSelectedRow.DataBoundItem as DataGridMenuItem) ;
            }
        }

        /// <summary>
        /// Written by OnSelectionChanged whenever an enabled row is selected, and read back when a
        /// disabled row is picked; its public setter lets outside code set the fallback row too.
        /// </summary>
        public DataGridViewRow PrevSelectedRow { get; set; }

        protected override void OnDataSourceChanged(EventArgs e)
        {
            base.OnDataSourceChanged(e);

            // The columns are rebuilt on every data source change. Image is 44 pixels wide and
            // right-aligned, and Text, the last column, fills the remaining width.
            Columns.Clear();
            Columns.Add(new DataGridViewImageColumn { Name = "Image", DataPropertyName = "Image", ReadOnly = true });
            Columns.Add(new DataGridViewTextBoxColumn { Name = "Text", DataPropertyName = "Text", ReadOnly = true });
            Columns["Image"].Width = 44;
            Columns["Image"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            Columns[Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // Rows are greyed according to each item's Enabled flag; rows for enabled items keep
            // the default colour.
            foreach (DataGridViewRow row in Rows)
            {
                var item = row.DataBoundItem as DataGridMenuItem;
                if (!item.Enabled)
                    row.DefaultCellStyle.ForeColor = Color.Gray;
            }
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            // When a disabled item is selected, the fallback is the recorded previous row, or else
            // the first enabled row found scanning from the top; if no item is enabled, the
            // selection stays on the disabled row. Any other selection, including none, is
            // recorded as the fallback.
            if (SelectedItem != null && !SelectedItem.Enabled)
            {
                if (PrevSelectedRow == null)
                {
                    foreach (DataGridViewRow row in Rows)
                    {
                        var item = row.DataBoundItem as DataGridMenuItem;
                        if (item != null && item.Enabled)
                        {
                            PrevSelectedRow = row;
                            break;
                        }
                    }
                }
                if (PrevSelectedRow != null)
                {
                    // With MultiSelect on, selecting the enabled row leaves the disabled one
                    // selected too, so it is deselected afterwards.
                    DataGridViewRow disabledRow = SelectedRow;
                    PrevSelectedRow.Selected = true;
                    disabledRow.Selected = false;
                }
            }
            else
                PrevSelectedRow = SelectedRow;
        }

        #region #### Event when enabled or disabled row ####
        /// <summary>
        /// Raised only by EnableRow and DisableRow, and only when the row is bound to a
        /// DataGridMenuItem; the event argument carries the row.
        /// </summary>
        public event EventHandler<DataGridViewRowEventArgs> RowEnabled;
        public event EventHandler<DataGridViewRowEventArgs> RowDisabled;
        #endregion

        #region #### Methods ####
        /// <summary>
        /// Enable or disable the row
        /// </summary>
        /// <param name="rowIndex">index of row</param>
        /// <param name="enable">true enable, false disable</param>
        public void EnableRow(int rowIndex, bool enable = true)
        {
            // An out-of-range index is a silent no-op, as in every index-based method here.
            if (rowIndex < 0 || rowIndex >= Rows.Count)
                return;

            // When enable is false, the call is handed to DisableRow, so both paths share one
            // implementation.
            if (!enable)
            {
                DisableRow(rowIndex);
                return;
            }

            var row = Rows[rowIndex];
            // The colour is reset even if the row is not bound to a menu item; only the flag and
            // the event depend on that binding.
            row.DefaultCellStyle.ForeColor = Color.Black;

            var menuitem = row.DataBoundItem as DataGridMenuItem;
            if (menuitem == null)
                return;

            menuitem.Enabled = true;
            if(RowEnabled != null)
                RowEnabled(this,new DataGridViewRowEventArgs(row));
        }
        /// <summary>
        /// Enable or disable the row
        /// </summary>
        /// <param name="row">the row</param>
        /// <param name="enable">true enable, false disable</param>
        public void EnableRow(DataGridViewRow row, bool enable = true)
        {
            if (row == null)
                return;

            // Delegates by Index, so the range check and the event are those of the index
            // overload.
            EnableRow(row.Index, enable);
        }
        /// <summary>
        /// Disable the row
        /// </summary>
        /// <param name="rowIndex">index row</param>
        public void DisableRow(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= Rows.Count)
                return;

            var row = Rows[rowIndex];
            // Greyed regardless of binding; the flag change and RowDisabled happen only for a row
            // bound to a menu item.
            row.DefaultCellStyle.ForeColor = Color.Gray;
            var menuitem = row.DataBoundItem as DataGridMenuItem;
            if (menuitem == null)
                return;

            menuitem.Enabled = false;
            if (RowDisabled != null)
                RowDisabled(this, new DataGridViewRowEventArgs(row));
        }
        /// <summary>
        /// Disable the row
        /// </summary>
        /// <param name="row">the row</param>
        public void DisableRow(DataGridViewRow row)
        {
            if (row == null)
                return;

            DisableRow(row.Index);
        }
        /// <summary>
        /// Select a row in the datasource and focus on the cell index 1
        /// who has the visually box frame
        /// </summary>
        /// <param name="rowIndex">row index</param>
        public void SelectRow2(int rowIndex)
        {
            // Unlike SelectRow, this calls the base ClearSelection, which does not move the
            // current cell to row 0, so an invalid index clears the selection and leaves the
            // current cell where it was.
            base.ClearSelection();
            if (rowIndex < 0 || rowIndex >= Rows.Count)
                return;

            var row = Rows[rowIndex];
            // Targets the Text cell at index 1 when it exists and falls back to cell 0 in a
            // one-column grid; with the two built columns, for example, row 3 gets Cells[1].
            CurrentCell = row.Cells.Count > 1 ? row.Cells[1] : row.Cells[0];
        }
        /// <summary>
        /// Select a row in the datasource and focus on the cell index 1
        /// </summary>
        /// <param name="rowIndex">row index</param>
        public void SelectRow(int rowIndex)
        {
            ClearSelection();
            if (rowIndex < 0 || rowIndex >= Rows.Count)
                return;

            var row = Rows[rowIndex];
            CurrentCell = row.Cells.Count > 1 ? row.Cells[1] : row.Cells[0];
        }
        /// <summary>
        /// Select a row in the datasource and focus on the cell index 1
        /// </summary>
        /// <param name="row">the row</param>
        public void SelectRow(DataGridViewRow row)
        {
            if (row == null)
                return;

            SelectRow(row.Index);
        }
        /// <summary>
        /// Clear all selection and move the current cell to the first cell.
        /// </summary>
        public new void ClearSelection()
        {
            // The new modifier hides the base method, so only calls made through a
            // MenuDataGridView reference reach this version; calls through a DataGridView
            // reference skip the current-cell move.
            base.ClearSelection();
            // With no rows, the current cell is set to null.
            CurrentCell = Rows.Count > 0 ? Rows[0].Cells[0] : null;
        }

        #endregion
    }
}
