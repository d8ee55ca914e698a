/*
 * Shows one ServiceItem's properties in a FilteredPropertyGrid that fills the dialog above a
 * bottom button panel; the constructor keeps both arguments in properties only this class sets,
 * builds every control in code and hands the item to the grid last.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TeltaTia
{
    /// <summary>
    /// Shows the properties of one data collection service.
    /// </summary>
    public class ServicePropertiesDialog : Form
    {
        private FilteredPropertyGrid propertyGrid;

        public MainForm MainForm { get; private set; }

        public ServiceItem ServiceItem { get; private set; }

        public ServicePropertiesDialog(MainForm mainForm, ServiceItem serviceItem)
        {
            MainForm = mainForm;
            ServiceItem = serviceItem;

            // serviceItem must not be null, since its ServiceName is read here before anything
            // else uses it.
            this.Text = string.Format("Service Properties - {0}", serviceItem.ServiceName);
            this.ShowInTaskbar = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(480, 520);

            propertyGrid = new FilteredPropertyGrid { Name = "propertyGrid", Dock = DockStyle.Fill };
            Panel pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 40, Width = this.ClientSize.Width };
            Button btnOK = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(395, 8) };
            pnlButtons.Controls.Add(btnOK);

            // The grid is added before the panel so the panel, later in the collection, docks
            // first and takes the bottom 40 pixels, leaving the rest to the fill.
            this.Controls.Add(propertyGrid);
            this.Controls.Add(pnlButtons);
            this.AcceptButton = btnOK;
            this.CancelButton = btnOK;

            propertyGrid.SelectedObject = serviceItem;
        }
    }
}
