/*
 * Shows a grid of service items taken from MainForm.ServiceItems, with a browser pane below that
 * previews the selected item's license. The grid lists either every qualifying item or only the
 * item the control was opened for. License text arrives from the request dialog, a chosen file or
 * a paste dialog. It always goes through ApplyLicense, which checks it, stores it in
 * tblConfiguration, copies its fields onto the item, writes a local XML copy and previews that
 * copy. Deleting removes the database row and asks MainForm to reload the item. MainForm's
 * QuickLoadPrerequisitesCompleted event triggers SynchronizeServiceItems so the list follows
 * reloads; Load attaches that handler and both teardown paths detach it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;
using TeltaTia.Forms;
using TeltaTia.Extensions;
using System.Text;
using System.Threading;
using System.Management;
using System.Xml;
using System.ServiceProcess;
using System.ComponentModel.Design;

namespace TeltaTia
{
    /// <summary>
    /// Lists the instances in scope with their license state. It applies, deletes and exports
    /// licenses, and previews the local license file of the selected row.
    /// </summary>
    public class LicensesUserControl : UserControlEx
    {
        /// <summary>
        /// This is evaluated once when the type is initialised, from MainForm.BaseFolder.
        /// </summary>
        public static string LicenseFolderPath = Path.Combine(MainForm.BaseFolder, "Licenses");
        /// <summary>
        /// {0} is the server name and {1} the client name. Backslashes are replaced after
        /// formatting.
        /// </summary>
        public static string LicenseFileNameTemplate = "{0}_{1}_License.xml";
        /// <summary>
        /// Has the same two format slots as LicenseFileNameTemplate, with a _Request suffix before
        /// the extension.
        /// </summary>
        public static string RequestLicenseFileNameTemplate = "{0}_{1}_License_Request.xml";

        /// <summary>
        /// The items handed to the binding list in Load, and the set that RefreshLicenses reloads
        /// when ShowAllServices is off. SynchronizeServiceItems sorts it by full name after
        /// changing the binding list.
        /// </summary>
        ServiceItemsList ServiceItems = new ServiceItemsList();
        /// <summary>
        /// Binding source behind grdServices. Every button handler acts on its Current item, and
        /// its CurrentItemChanged event decides which buttons are enabled.
        /// </summary>
        BindingObservableListSource<ServiceItem> _dataSource = new BindingObservableListSource<ServiceItem>();

        /// <summary>
        /// A null serviceItem makes the control list every qualifying item; a non-null one limits
        /// the list to that item alone, as the filters in Load and SynchronizeServiceItems show.
        /// </summary>
        public LicensesUserControl(MainForm mainForm, ServiceItem serviceItem)
            : base(mainForm, serviceItem)
        {
            // This only builds the controls. Columns, data binding and event subscriptions are set
            // up later, in the Load handler.
            InitializeComponent();
        }

        private void LicensesUserControl_Load(object sender, EventArgs e)
        {
            // Only the columns added below appear, each bound by DataPropertyName to a ServiceItem
            // property.
            grdServices.AutoGenerateColumns = false;
            // This overrides the designer's header WrapMode of True.
            grdServices.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            // One variable is reused for each column, and the order of the Add calls sets the
            // column order in the grid.
            DataGridViewColumn column;
            column = new DataGridViewTextBoxColumn() { Name = "Instance", HeaderText = "SQL Server Instance", DataPropertyName = "SQLServerFullName" };
            grdServices.Columns.Add(column);
            column = new DataGridViewTextBoxColumn() { Name = "ServerOSSerialNumber", HeaderText = "OS Serial Number", DataPropertyName = "ServerOSSerialNumber" };
            grdServices.Columns.Add(column);
            // The status icon column has a fixed 20-pixel width and cannot be resized, so it stays
            // a narrow icon next to the status text.
            column = new DataGridViewImageColumn() { Name = "LicenseStatusImage", HeaderText = "", Width = 20, DataPropertyName = "LicenseStatusImage" };
            column.Resizable = DataGridViewTriState.False;
            grdServices.Columns.Add(column);
            column = new DataGridViewTextBoxColumn() { Name = "LicenseStatusText", HeaderText = "License Status", DataPropertyName = "LicenseStatusText" };
            grdServices.Columns.Add(column);
            
            column = new DataGridViewTextBoxColumn() { Name = "LicenseType", HeaderText = "License Type", DataPropertyName = "LicenseType" };
            grdServices.Columns.Add(column);

            // grdServices_CellFormatting finds the SupportExpDate and LicenseExpDate columns by
            // Name, so these names must stay in step with that handler.
            column = new DataGridViewTextBoxColumn() { Name = "SupportExpDate", HeaderText = "Support Expiration", DataPropertyName = "SupportExpDate" };
            grdServices.Columns.Add(column);

            column = new DataGridViewTextBoxColumn() { Name = "LicenseExpDate", HeaderText = "License Expiration", DataPropertyName = "LicenseExpDate" };
            grdServices.Columns.Add(column);
            // The folder must exist before any license file is written or the request dialog is
            // pointed at it.
            if (!Directory.Exists(LicenseFolderPath))
            {
                Directory.CreateDirectory(LicenseFolderPath);
            }

            // This is removed again in both OnHandleDestroyed and OnUserControlClosing. Removing a
            // handler that is not attached is a no-op, so the second removal is harmless.
            MainForm.QuickLoadPrerequisitesCompleted += MainForm_QuickLoadPrerequisitesCompleted;
            // Fill in ServiceItems with the appropriate MainForm.ServiceItems.
            ServiceItems.AddRange(MainForm.ServiceItems.FindAll(x => ServiceItem == null ? x.LastEnabledRowIdx >= DataGridMenuItemIndex.GettingStarted || x.IsInstalled : x == ServiceItem));
            // Here we need this because when sorting (by clicking on column header) the original list doesn't get sorted.
            _dataSource.DataSource = new BindingObservableList<ServiceItem>(ServiceItems);
            // Both handlers are attached after DataSource is set, so the reset raised by that
            // assignment does not reach them.
            _dataSource.ListChanged += _dataSource_ListChanged;
            _dataSource.CurrentItemChanged += _dataSource_CurrentItemChanged;
            // The grid is bound to _dataSource rather than to the list, so the grid's current row
            // and _dataSource.Current move together for all button handlers.
            grdServices.DataSource = _dataSource;
            // Called once by hand so the buttons match the initial current row before any
            // selection change.
            _dataSource_CurrentItemChanged(_dataSource, null);
            if (!Directory.Exists(LicenseFolderPath))
            {
                Directory.CreateDirectory(LicenseFolderPath);
            }
            // Sizing runs after binding so the widths fit the loaded data.
            grdServices.AutoResizeColumns();
        }

        /// <summary>
        /// Runs the base handling first, then detaches this control's handlers from MainForm and
        /// from _dataSource. After this, MainForm's event no longer refers to this control once its
        /// window is gone.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            MainForm.QuickLoadPrerequisitesCompleted -= MainForm_QuickLoadPrerequisitesCompleted;
            _dataSource.ListChanged -= _dataSource_ListChanged;
            _dataSource.CurrentItemChanged -= _dataSource_CurrentItemChanged;
        }

        /// <summary>
        /// Detaches the same three handlers as OnHandleDestroyed once the base has handled the
        /// closing.
        /// </summary>
        public override void OnUserControlClosing(CancelEventArgs e)
        {
            base.OnUserControlClosing(e);
            MainForm.QuickLoadPrerequisitesCompleted -= MainForm_QuickLoadPrerequisitesCompleted;
            _dataSource.ListChanged -= _dataSource_ListChanged;
            _dataSource.CurrentItemChanged -= _dataSource_CurrentItemChanged;
        }

        /// <summary>
        /// state is ignored. The handler matches the WaitCallback shape that RefreshLicenses also
        /// subscribes to this event.
        /// </summary>
        void MainForm_QuickLoadPrerequisitesCompleted(object state)
        {
            // A reload of prerequisites can change which items qualify for this list, so the list
            // is re-synchronised.
            SynchronizeServiceItems();
        }

        /// <summary>
        /// Sets which action buttons are enabled for the current row. It runs once from Load and
        /// then on every change of _dataSource's current item.
        /// </summary>
        private void _dataSource_CurrentItemChanged(object sender, EventArgs e)
        {
            // Current is cast with as, so an item of another type is treated the same as no item.
            ServiceItem serviceItem = (sender as BindingSource).Current as ServiceItem;
            // With no current item, the buttons keep whatever state they had before.
            if (serviceItem == null)
                return;
            // Request and import are allowed only for instances on this machine. Delete and export
            // need an existing license. Paste has no such restriction.
            btnRequestLicense.Enabled = serviceItem.IsRunningOnLocalMachine;
            btnImportLicense.Enabled = serviceItem.IsRunningOnLocalMachine;
            btnDeleteLicense.Enabled = serviceItem.LicenseStatus != LicenseStatusEnum.None;
            btnExportLicense.Enabled = serviceItem.LicenseStatus != LicenseStatusEnum.None;
        }

        private void _dataSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                ServiceItem serviceItemSource = ServiceItems[e.NewIndex];
                ServiceItem serviceItemDataSource = _dataSource.Current;
            }
        }

        /// <summary>
        /// Shows the selected item's license in the browser pane by way of a file on disk, because
        /// the browser is given a file URI rather than the text itself.
        /// </summary>
        private void grdServices_SelectionChanged(object sender, EventArgs e)
        {
            // This reads _dataSource.Current rather than the grid's selection. Both follow the
            // same row because the grid is bound to _dataSource.
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
                return;

            string licenseFilePath = string.Empty;
            if (!string.IsNullOrEmpty(serviceItem.LicenseText))
            {
                // This name uses the local machine name and the instance name as given, not the
                // license's client name. It can therefore differ from the file that ApplyLicense
                // writes. The file is rewritten from LicenseText on every selection change.
                string fileName = string.Format(LicenseFileNameTemplate, serviceItem.SQLServerFullName, Environment.MachineName.ToUpper()).Replace("\\", "#");
                // For example, instance "srv01\sql1" on machine pc7 gives
                // srv01#sql1_PC7_License.xml. The instance part keeps its original case here.
                licenseFilePath = Path.Combine(LicenseFolderPath, fileName);
                try
                {
                    // Overwrites any existing file of that name. If the write fails, a warning is
                    // shown, and the File.Exists check below still decides what is previewed,
                    // which may be an older file at that path.
                    File.WriteAllText(licenseFilePath, serviceItem.LicenseText);
                }
                catch (Exception ex)
                {
                    using (new CenterDialog(FindForm()))
                    {
                        MessageBox.Show(string.Format("Can't save the license into a local file.{0}Exception:{1}", Environment.NewLine, ex.Message),
                            "View License", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            // When the item has no LicenseText, the path is empty and File.Exists returns false,
            // so a blank page is shown.
            if (File.Exists(licenseFilePath))
            {
                // new Uri needs an absolute path; a relative LicenseFolderPath would throw
                // UriFormatException.
                webBrowser.Url = new Uri(licenseFilePath);
            }
            else
            {
                // about:blank clears the pane, so it no longer shows the previous row's license.
                webBrowser.Navigate("about:blank");
            }
        }

        /// <summary>
        /// Changes only the displayed text of the two expiry columns. e.Value arrives holding the
        /// bound property value.
        /// </summary>
        private void grdServices_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridViewRow row = grdServices.Rows[e.RowIndex];
            ServiceItem serviceItem = row.DataBoundItem as ServiceItem;
            // Rows with no bound ServiceItem keep their default formatting.
            if (serviceItem == null)
                return;
            // For example, a non-trial item with an empty SupportExpDate but a set LicenseExpDate
            // shows that license date in the support column.
            if (grdServices.Columns[e.ColumnIndex].Name == "SupportExpDate" && string.IsNullOrEmpty(serviceItem.SupportExpDate))
            {
                // A trial always shows "Trial Support". Otherwise support expiry falls back to
                // license expiry, and it stays blank if both are empty.
                if (serviceItem.LicenseType == "Trial")
                {
                    e.Value = "Trial Support";
                }
                else if (!string.IsNullOrEmpty(serviceItem.LicenseExpDate))
                {
                    e.Value = serviceItem.LicenseExpDate;
                }
            }
            // Only the shown text changes: the item's own dates stay as they are.
            if (grdServices.Columns[e.ColumnIndex].Name == "LicenseExpDate" && EnumExtensions.HasFlag(serviceItem.LicenseStatus, LicenseStatusEnum.Valid) && string.IsNullOrEmpty((string)e.Value))
            {
                // A null value also counts as empty here, so a valid license with no expiry date
                // reads Perpetual in this column.
                e.Value = "Perpetual";
            }
        }

        /// <summary>
        /// The check is bound to MainForm.ServerOSSerialNumber, not to the item's own
        /// ServerOSSerialNumber.
        /// </summary>
        public static LicenseStatusEnum CheckLicense(string licenseText, string sqlServerFullName)
        {
            FileTraceListener.WriteLineInfo("CheckLicense(): sqlServerFullName={0}; ServerOsSerialNumber={1};", sqlServerFullName, MainForm.ServerOSSerialNumber);
            // Hands the check to RequestLicenseDialog.CheckLicense for the DataCollectionService
            // product, with null as the fifth argument and MainForm's update revision. Callers
            // test the result with HasFlag, so it can combine several flags.
            return RequestLicenseDialog.CheckLicense(ProductTypeEnum.DataCollectionService, licenseText, sqlServerFullName, MainForm.ServerOSSerialNumber, null, MainForm.UpdateVersionRevision);
        }

        /// <summary>
        /// Returns true only when the text checks as Valid and the database write and local file
        /// write both succeed. The steps run in this order: check, parse, database, item fields,
        /// local file, preview, then menu state. Callers use the result only to decide whether to
        /// show a success message.
        /// </summary>
        private bool ApplyLicense(string licenseText, ServiceItem serviceItem)
        {
            LicenseStatusEnum licenseStatus = CheckLicense(licenseText, serviceItem.SQLServerFullName);
            // Valid is tested as a flag, so a status that combines Valid with other flags is still
            // applied.
            if (EnumExtensions.HasFlag(licenseStatus, LicenseStatusEnum.Valid))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external resources referenced by the license document are not
                // fetched while loading.
                xmlDoc.XmlResolver = null;
                // LoadXml throws on text that is not well-formed XML. This call sits outside the
                // try blocks, so such an exception reaches the caller instead of a message box.
                xmlDoc.LoadXml(licenseText);
                String clientName = String.Empty;
                try
                {
                    // A missing Client node or Name attribute throws here, and the machine name is
                    // used as the client name instead.
                    clientName = xmlDoc.SelectSingleNode("//Client").Attributes["Name"].Value;
                }
                catch
                {
                    // For example, a license whose Client element has Name X yields X, and one
                    // without that attribute yields this machine's name. That name then appears in
                    // both the local file name and the ConfigOwner path.
                    clientName = Environment.MachineName;
                }
                try
                {
                    // The database is written first. If it throws, the item's fields and the local
                    // file are untouched, and the method returns false.
                    WriteLicenseToDatabase(licenseText, serviceItem.SQLServerFullName, clientName, serviceItem.ServerID, serviceItem.ConnectionString);
                    try
                    {
                        // Status and text are set before the License node is parsed, so an
                        // exception during parsing still leaves both of them updated.
                        serviceItem.LicenseStatus = licenseStatus;
                        serviceItem.LicenseText = licenseText;
                        if (!string.IsNullOrEmpty(serviceItem.LicenseText))
                        {
                            try
                            {
                                // The three fields are cleared before reading so values from a
                                // previous license do not linger. A missing License node throws at
                                // the first attribute access, and the empty catch leaves the
                                // fields empty.
                                XmlNode xmlNode = xmlDoc.SelectSingleNode("//License");
                                serviceItem.LicenseType = string.Empty;
                                serviceItem.LicenseExpDate = string.Empty;
                                serviceItem.SupportExpDate = string.Empty;
                                if (xmlNode.Attributes["Type"] != null)
                                {
                                    serviceItem.LicenseType = xmlNode.Attributes["Type"].Value;
                                }
                                // LicenseExpirationDate takes precedence over ExpDate. If neither
                                // is present, the expiry stays empty and the grid shows
                                // "Perpetual" for a valid license.
                                if (xmlNode.Attributes["LicenseExpirationDate"] != null)
                                {
                                    serviceItem.LicenseExpDate = xmlNode.Attributes["LicenseExpirationDate"].Value;
                                }
                                else if (xmlNode.Attributes["ExpDate"] != null)
                                {
                                    serviceItem.LicenseExpDate = xmlNode.Attributes["ExpDate"].Value;
                                }
                                if (xmlNode.Attributes["SupportExpirationDate"] != null)
                                {
                                    serviceItem.SupportExpDate = xmlNode.Attributes["SupportExpirationDate"].Value;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                    // If this throws, the database row and the item's fields are already updated,
                    // so a false return does not mean nothing changed.
                    string licenseFilePath = WriteLicenseToTextFile(licenseText, serviceItem.SQLServerFullName, clientName);
                    // The path checked here is the file just written, with the uppercased server
                    // name and the license's client name, so the preview now shows the new
                    // license.
                    if (File.Exists(licenseFilePath))
                    {
                        webBrowser.Url = new Uri(licenseFilePath);
                    }
                    else
                    {
                        webBrowser.Navigate("about:blank");
                    }
                }
                catch (Exception ex)
                {
                    // The message comes from whichever step threw, either the database write or
                    // the local file write.
                    using (new CenterDialog(FindForm()))
                    {
                        MessageBox.Show(ex.Message, "Apply License",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
            }
            else
            {
                // An invalid status is explained with RequestLicenseDialog's message for that
                // status, and nothing is written anywhere.
                using (new CenterDialog(FindForm()))
                {
                    MessageBox.Show(RequestLicenseDialog.GetLicenseStatusMessage(licenseStatus),
                        "Check License", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }
            // This is reached only after a successful apply. A valid or installed item moves the
            // enabled menu row up to Licenses.
            serviceItem.LastEnabledRowIdx = (EnumExtensions.HasFlag(serviceItem.LicenseStatus, LicenseStatusEnum.Valid) || serviceItem.IsInstalled) ?
                DataGridMenuItemIndex.Licenses : DataGridMenuItemIndex.GettingStarted;
            // The main menu is updated only when this control was opened for this particular item.
            if (serviceItem == ServiceItem)
            {
                MainForm.TheApp.UpdateGrdMenu(DataGridMenuItemIndex.Licenses);
            }
            return true;
        }

        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Document or Body can be null when a navigation produced no HTML body, so both are
            // checked before the style is set.
            if (webBrowser.Document != null && webBrowser.Document.Body != null)
            {
                // This is reapplied after every navigation because each loaded document resets the
                // body style.
                webBrowser.Document.Body.Style = "PADDING:0px; FONT-FAMILY: Tahoma; FONT-SIZE: 9pt";
            }
        }

        /// <summary>
        /// Opens the request dialog for the current item, giving it the license folder and
        /// MainForm's assembly public key. A returned license goes through ApplyLicense.
        /// </summary>
        private void btnRequestLicense_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
                return;
            RequestLicenseDialog form = new RequestLicenseDialog(ProductTypeEnum.DataCollectionService);
            form.ServerNetBIOSName = serviceItem.SQLServerFullName;
            form.LicenseFolderPath = LicenseFolderPath;
            form.AssemblyPublicKey = MainForm.assemblyPublicKey;
            DialogResult dlgRes;
            // The CenterDialog scope stays open while the dialog is shown and while ApplyLicense
            // runs after it.
            using (form)
            using (CenterDialog cd = new CenterDialog(FindForm()))
            {
                dlgRes = form.ShowDialog(FindForm());
                // An empty license text from the dialog is treated like a cancel.
                if (dlgRes == DialogResult.OK && !string.IsNullOrEmpty(form.LicenseText))
                {
                    // ApplyLicense shows its own error and warning messages, so only success is
                    // reported here.
                    if (ApplyLicense(form.LicenseText, serviceItem))
                    {
                        using (new CenterDialog(FindForm()))
                        {
                            MessageBox.Show("A new License has been acquired successfully.", "Request License",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the License configuration row for the item's ServerID. It then reloads that
        /// item's prerequisites so its status, and the buttons that depend on it, follow.
        /// </summary>
        private void btnDeleteLicense_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
                return;

            // This repeats the check behind the button's enabled state.
            if (serviceItem.LicenseStatus == LicenseStatusEnum.None)
            {
                MessageBox.Show("No license in the database.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (CenterDialog cd = new CenterDialog(FindForm()))
            {
                // Button2 makes No the default, so pressing Enter does not delete.
                if (MessageBox.Show(string.Format("You are about to delete the selected License.{0}Do you want to continue?", Environment.NewLine),
                    "Delete License", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    try
                    {
                        // A connection is opened from the item's own connection string just for
                        // this single delete, and disposing it closes it.
                        using (System.Data.SqlClient.SqlConnection cn = new SqlConnection(serviceItem.ConnectionString))
                        {
                            cn.Open();
                            using (System.Data.SqlClient.SqlCommand cmd = new SqlCommand())
                            {
                                cmd.Connection = cn;
                                // Only the License row for this server is removed; other
                                // configuration rows stay.
                                cmd.CommandText = string.Format("delete tblConfiguration where ConfigName='License' and ServerID={0}", serviceItem.ServerID);
                                cmd.CommandType = CommandType.Text;
                                cmd.ExecuteNonQuery();
                                // Reloading re-reads the item's license status. The local license
                                // file is left in place.
                                MainForm.QuickLoadServicePrerequisites(serviceItem);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        using (new CenterDialog(FindForm()))
                        {
                            MessageBox.Show(ex.Message, "Delete License", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a file the user picks and applies its whole text to the current item. Only a read
        /// failure is reported here; ApplyLicense reports everything else.
        /// </summary>
        private void btnImportLicense_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
                return;
            // With AddExtension and DefaultExt set to xml, .xml is appended when the chosen name
            // has no extension.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.AddExtension = true;
            openFileDialog.DefaultExt = "xml";
            // The first filter, Xml Files, is the one selected when the dialog opens; All Files
            // lets other extensions be picked.
            openFileDialog.Filter = "Xml Files|*.xml|All Files|*.*";
            using (openFileDialog)
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string licenseText;
                try
                {
                    // ReadAllText detects the encoding from a byte-order mark and otherwise reads
                    // the file as UTF-8.
                    licenseText = File.ReadAllText(openFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    using (new CenterDialog(FindForm()))
                    {
                        MessageBox.Show(ex.Message, "Import License", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return;
                }
                // The whole file content is passed on; ApplyLicense validates it and reports
                // problems.
                ApplyLicense(licenseText, serviceItem);
            }
        }

        /// <summary>
        /// Saves the current item's stored license text to a file the user chooses. The local copy
        /// in LicenseFolderPath is not involved.
        /// </summary>
        private void btnExportLicense_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
                return;
            // With no license text there is nothing to export, and the method returns silently.
            if (string.IsNullOrEmpty(serviceItem.LicenseText))
            {
                return;
            }
            // The stored text is parsed only to find the client name for the default file name.
            // LoadXml is outside the try blocks, so text that is not well-formed XML raises its
            // exception from this handler.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(serviceItem.LicenseText);
            String clientName = String.Empty;
            try
            {
                clientName = xmlDoc.SelectSingleNode("//Client").Attributes["Name"].Value;
            }
            catch
            {
                clientName = Environment.MachineName;
            }
            // The default file name follows the same pattern as the stored local copy, using the
            // license's client name.
            string fileName = string.Format(LicenseFileNameTemplate, serviceItem.SQLServerFullName.ToUpper(), clientName.ToUpper()).Replace("\\", "#");
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.AddExtension = true;
            saveFileDialog.DefaultExt = "xml";
            saveFileDialog.FileName = fileName;
            saveFileDialog.Filter = "Xml Files|*.xml|All Files|*.*";
            using (saveFileDialog)
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Any existing file at the chosen path is deleted and replaced by the UTF-8
                    // bytes of the text.
                    WriteLicenseToCustomTextFile(serviceItem.LicenseText, serviceItem.SQLServerFullName, clientName, saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    using (new CenterDialog(FindForm()))
                    {
                        MessageBox.Show(ex.Message, "Export License", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Applies license text pasted into a dialog to the current item. Unlike Request, no
        /// success message follows, so ApplyLicense's failure messages are the only feedback.
        /// </summary>
        private void btnPasteLicense_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
                return;
            PasteLicenseDialog form = new PasteLicenseDialog();
            DialogResult dlgRes;
            using (form)
            using (CenterDialog cd = new CenterDialog(FindForm()))
            {
                dlgRes = form.ShowDialog(FindForm());
                if (dlgRes == DialogResult.OK && !string.IsNullOrEmpty(form.LicenseText))
                {
                    ApplyLicense(form.LicenseText, serviceItem);
                }
            }
        }

        /// <summary>
        /// Reloads licenses with a progress form. The list itself is updated by
        /// SynchronizeServiceItems when the reload raises its completion event.
        /// </summary>
        private void btnRefreshLicenses_Click(object sender, EventArgs e)
        {
            RefreshLicenses();
        }

        private void btnOpenInNotepad_Click(object sender, EventArgs e)
        {
            // Url is null until the browser has navigated somewhere.
            if (webBrowser.Url == null || string.IsNullOrEmpty(webBrowser.Url.LocalPath))
            {
                using (new CenterDialog(FindForm()))
                {
                    MessageBox.Show("There is no file to show.");
                }
                return;
            }
            try
            {
                // LocalPath turns the file URI set by the preview back into a Windows path.
                string licenseFilePath = webBrowser.Url.LocalPath;
                Process.Start("notepad", licenseFilePath);
            }
            catch (Exception ex)
            {
                using (new CenterDialog(FindForm()))
                {
                    MessageBox.Show(ex.Message, "Open in Notepad", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnOpenFolder_Click(object sender, EventArgs e)
        {
            // Any failure to start Explorer is shown as an error message rather than thrown.
            try
            {
                // Before any navigation Url is null: no file is previewed, as with about:blank.
                string licenseFilePath = webBrowser.Url == null ? string.Empty : webBrowser.Url.LocalPath;
                if (File.Exists(licenseFilePath))
                {
                    // "/select," opens the folder with the file highlighted, and the quotes keep
                    // paths with spaces intact.
                    Process.Start("explorer", string.Format("/select, \"{0}\"", licenseFilePath));
                }
                else
                {
                    // When the previewed file is gone, the license folder itself is opened.
                    Process.Start("explorer", LicenseFolderPath);
                }
            }
            catch (Exception ex)
            {
                using (new CenterDialog(FindForm()))
                {
                    MessageBox.Show(ex.Message, "Open Folder", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Shows the progress form, subscribes a one-shot handler that hides it, and only then
        /// starts the reload. Subscribing before the call means a completion raised during the call
        /// is not missed.
        /// </summary>
        private void RefreshLicenses()
        {
            MainForm.ProgressForm_InitControls();
            MainForm.ProgressForm_SetTextInRow1("Loading Licenses. Please wait...", putMessageInTraceListener: true);
            MainForm.ProgressForm_Show(null);
            WaitCallback onCompleted = null;
            // The delegate is declared first so the anonymous method can unsubscribe itself. It
            // runs once and then hides the progress form.
            onCompleted = delegate(object state)
            {
                MainForm.QuickLoadPrerequisitesCompleted -= onCompleted;
                MainForm.ProgressForm_Hide();
            };
            // MainForm_QuickLoadPrerequisitesCompleted also stays subscribed, so the same
            // completion resynchronises the list.
            MainForm.QuickLoadPrerequisitesCompleted += onCompleted;
            // With ShowAllServices, every known item is reloaded; otherwise only the items in this
            // control's list.
            MainForm.QuickLoadPrerequisites(MainForm.UserSettings.ShowAllServices ? MainForm.ServiceItems : ServiceItems);
        }

        /// <summary>
        /// Brings the binding list in line with MainForm.ServiceItems, using the same inclusion
        /// rule as Load. It runs whenever a prerequisites reload completes.
        /// </summary>
        private void SynchronizeServiceItems()
        {
            // These are all items except the one this control was opened for; that item is never
            // added or removed here.
            List<ServiceItem> foreignServiceItems = MainForm.ServiceItems.FindAll(x => x != ServiceItem);
            // Adds and removes are made on the binding list that the grid shows.
            BindingObservableList<ServiceItem> binding = _dataSource.DataSource;
            // As in Load: the list of all services follows the filter, a single item's list keeps
            // only that item.
            if (ServiceItem == null)
            {
                foreach (ServiceItem serviceItem in foreignServiceItems)
                {
                    // This uses the same inclusion rule as the filter in Load.
                    if (serviceItem.LastEnabledRowIdx >= DataGridMenuItemIndex.GettingStarted || serviceItem.IsInstalled)
                    {
                        // The Contains check means an item already listed is never added a second
                        // time.
                        if (!binding.Contains(serviceItem))
                            binding.Add(serviceItem);
                    }
                    else if (binding.Contains(serviceItem))
                    {
                        binding.Remove(serviceItem);
                    }
                }
                ServiceItems.Sort(ServiceItemsList.ComparisonByFullName);
            }
            else 
            { 
                foreach (ServiceItem serviceItem in foreignServiceItems)
                {
                    // Every item other than ServiceItem is removed, so only the item the control
                    // was opened for remains.
                    binding.Remove(serviceItem);
                }
            }
            // Removing rows can leave the current row unselected; it is reselected so a row stays
            // highlighted.
            if (grdServices.CurrentRow != null && !grdServices.CurrentRow.Selected)
            {
                grdServices.CurrentRow.Selected = true;
            }
        }

        /// <summary>
        /// Writes the license text as UTF-8 into LicenseFolderPath under the template name and
        /// returns the full path. ApplyLicense previews that path.
        /// </summary>
        public static string WriteLicenseToTextFile(string licenseText, string serverName, string clientName)
        {
            FileTraceListener.WriteLineInfo("Writing the License into a text file.");
            FileTraceListener.WriteLineInfo(string.Format("serverName=[{0}], clientName=[{1}]", serverName, clientName));
            // Backslashes become '#' so a named instance stays one file name. For example,
            // "srv01\sql1" with client "pc7" gives "SRV01#SQL1_PC7_License.xml".
            string fileName = string.Format(LicenseFileNameTemplate, serverName.ToUpper(), clientName.ToUpper()).Replace("\\", "#");
            // Load creates this folder; this static method does not create it itself.
            string licenseFilePath = Path.Combine(LicenseFolderPath, fileName);
            FileTraceListener.WriteLineInfo(string.Format("licenseFilePath=[{0}]", licenseFilePath));
            // Deleting first means that if the write then fails, no file remains at the path.
            if (File.Exists(licenseFilePath))
            {
                File.Delete(licenseFilePath);
            }
            // Encoding.UTF8.GetBytes writes no byte-order mark.
            File.WriteAllBytes(licenseFilePath, Encoding.UTF8.GetBytes(licenseText));
            FileTraceListener.WriteLineInfo("The License has been written into a text file.");
            return licenseFilePath;
        }

        /// <summary>
        /// Performs the same delete-then-write as WriteLicenseToTextFile, but to a path the caller
        /// chose, and returns that path unchanged.
        /// </summary>
        public static string WriteLicenseToCustomTextFile(string licenseText, string serverName, string clientName, string path)
        {
            FileTraceListener.WriteLineInfo("Writing the License into a text file.");
            FileTraceListener.WriteLineInfo(string.Format("serverName=[{0}], clientName=[{1}]", serverName, clientName));
            FileTraceListener.WriteLineInfo(string.Format("licenseFilePath=[{0}]", path));
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.WriteAllBytes(path, Encoding.UTF8.GetBytes(licenseText));
            FileTraceListener.WriteLineInfo("The License has been written into a text file.");
            return path;
        }

        /// <summary>
        /// Stores the license for one server in tblConfiguration with a single statement that
        /// either updates or inserts. A connection or SQL failure throws, and ApplyLicense reports
        /// it.
        /// </summary>
        public static void WriteLicenseToDatabase(string licenseText, string serverName, string clientName, int serverID, string connectionString)
        {
            FileTraceListener.WriteLineInfo("Writing the License into the database.");
            FileTraceListener.WriteLineInfo(string.Format("serverName=[{0}], clientName=[{1}], serverID=[{2}]", serverName, clientName, serverID));
            // This path is only recorded as ConfigOwner. It uses the same formula as
            // WriteLicenseToTextFile, so change both together.
            string fileName = string.Format(LicenseFileNameTemplate, serverName.ToUpper(), clientName.ToUpper()).Replace("\\", "#");
            string licenseFilePath = Path.Combine(LicenseFolderPath, fileName);
            FileTraceListener.WriteLineInfo(string.Format("licenseFilePath=[{0}]", licenseFilePath));
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                cn.Open();
                // The row is keyed on ConfigName 'License' plus ServerID. The update branch
                // changes only ConfigValue, so an existing row keeps the ConfigOwner path it was
                // first inserted with. ConfigValue is sent as the UTF-8 bytes of the license text.
                string sql = string.Format(
                    @"if exists (select * from tblConfiguration where ConfigName='License' and ServerID={0}) 
										update tblConfiguration set ConfigValue = @ParamValue where ConfigName='License' and ServerID={0} 
									else 
										insert tblConfiguration (ConfigName,ConfigValue,ConfigOwner,ServerID) 
											values ('License',@ParamValue,@ConfigOwner,{0})",
                            serverID);
                using (SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    // AddWithValue with a byte array sends the parameter as varbinary.
                    cmd.Parameters.AddWithValue("@ParamValue", Encoding.UTF8.GetBytes(licenseText));
                    cmd.Parameters.AddWithValue("@ConfigOwner", licenseFilePath);
                    cmd.ExecuteNonQuery();
                }
            }
            FileTraceListener.WriteLineInfo("The License has been written into the database.");
        }

        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null, and Dispose only
        /// passes on to the base.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes components on an explicit dispose, then lets the base dispose the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a horizontal split. The top panel holds the grid and the action buttons, and the
        /// bottom panel holds the license browser with the Notepad and folder buttons. It wires the
        /// Load, click, CellFormatting, SelectionChanged and DocumentCompleted handlers; the
        /// remaining subscriptions are made in Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.btnPasteLicense = new System.Windows.Forms.Button();
            this.btnRefreshLicenses = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnDeleteLicense = new System.Windows.Forms.Button();
            this.btnRequestLicense = new System.Windows.Forms.Button();
            this.btnExportLicense = new System.Windows.Forms.Button();
            this.btnImportLicense = new System.Windows.Forms.Button();
            this.grdServices = new System.Windows.Forms.DataGridView();
            this.pnlLicensesHeader = new System.Windows.Forms.Panel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.label14 = new System.Windows.Forms.Label();
            this.pnlResults = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.btnOpenInNotepad = new System.Windows.Forms.Button();
            this.btnOpenFolder = new System.Windows.Forms.Button();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.pnlContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdServices)).BeginInit();
            this.pnlLicensesHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.pnlResults.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer.Panel1.BackColor = System.Drawing.Color.White;
            this.splitContainer.Panel1.Controls.Add(this.pnlContent);
            this.splitContainer.Panel2.Controls.Add(this.pnlResults);
            this.splitContainer.Size = new System.Drawing.Size(700, 350);
            this.splitContainer.SplitterDistance = 199;
            this.splitContainer.TabIndex = 3;
            // 
            // pnlContent
            // 
            this.pnlContent.AutoScroll = true;
            this.pnlContent.BackColor = System.Drawing.Color.White;
            this.pnlContent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlContent.Controls.Add(this.btnPasteLicense);
            this.pnlContent.Controls.Add(this.btnRefreshLicenses);
            this.pnlContent.Controls.Add(this.pictureBox2);
            this.pnlContent.Controls.Add(this.pictureBox1);
            this.pnlContent.Controls.Add(this.btnDeleteLicense);
            this.pnlContent.Controls.Add(this.btnRequestLicense);
            this.pnlContent.Controls.Add(this.btnExportLicense);
            this.pnlContent.Controls.Add(this.btnImportLicense);
            this.pnlContent.Controls.Add(this.grdServices);
            this.pnlContent.Controls.Add(this.pnlLicensesHeader);
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Location = new System.Drawing.Point(0, 0);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new System.Drawing.Size(700, 199);
            this.pnlContent.TabIndex = 0;
            // 
            // btnPasteLicense
            // 
            this.btnPasteLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPasteLicense.Location = new System.Drawing.Point(596, 139);
            this.btnPasteLicense.Name = "btnPasteLicense";
            this.btnPasteLicense.Size = new System.Drawing.Size(99, 23);
            this.btnPasteLicense.TabIndex = 5;
            this.btnPasteLicense.Text = "Paste License";
            this.btnPasteLicense.UseVisualStyleBackColor = true;
            this.btnPasteLicense.Click += new System.EventHandler(this.btnPasteLicense_Click);
            // 
            // btnRefreshLicenses
            // 
            this.btnRefreshLicenses.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefreshLicenses.Location = new System.Drawing.Point(596, 169);
            this.btnRefreshLicenses.Name = "btnRefreshLicenses";
            this.btnRefreshLicenses.Size = new System.Drawing.Size(99, 23);
            this.btnRefreshLicenses.TabIndex = 6;
            this.btnRefreshLicenses.Text = "Refresh Licenses";
            this.btnRefreshLicenses.UseVisualStyleBackColor = true;
            this.btnRefreshLicenses.Click += new System.EventHandler(this.btnRefreshLicenses_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox2.Location = new System.Drawing.Point(596, 165);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(100, 1);
            this.pictureBox2.TabIndex = 19;
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Location = new System.Drawing.Point(596, 83);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 1);
            this.pictureBox1.TabIndex = 18;
            this.pictureBox1.TabStop = false;
            // 
            // btnDeleteLicense
            // 
            this.btnDeleteLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDeleteLicense.Location = new System.Drawing.Point(596, 57);
            this.btnDeleteLicense.Name = "btnDeleteLicense";
            this.btnDeleteLicense.Size = new System.Drawing.Size(99, 23);
            this.btnDeleteLicense.TabIndex = 2;
            this.btnDeleteLicense.Text = "Delete License";
            this.btnDeleteLicense.UseVisualStyleBackColor = true;
            this.btnDeleteLicense.Click += new System.EventHandler(this.btnDeleteLicense_Click);
            // 
            // btnRequestLicense
            // 
            this.btnRequestLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRequestLicense.Location = new System.Drawing.Point(596, 31);
            this.btnRequestLicense.Name = "btnRequestLicense";
            this.btnRequestLicense.Size = new System.Drawing.Size(99, 23);
            this.btnRequestLicense.TabIndex = 1;
            this.btnRequestLicense.Text = "Request License";
            this.btnRequestLicense.UseVisualStyleBackColor = true;
            this.btnRequestLicense.Click += new System.EventHandler(this.btnRequestLicense_Click);
            // 
            // btnExportLicense
            // 
            this.btnExportLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExportLicense.Location = new System.Drawing.Point(596, 113);
            this.btnExportLicense.Name = "btnExportLicense";
            this.btnExportLicense.Size = new System.Drawing.Size(99, 23);
            this.btnExportLicense.TabIndex = 4;
            this.btnExportLicense.Text = "Export License";
            this.btnExportLicense.UseVisualStyleBackColor = true;
            this.btnExportLicense.Click += new System.EventHandler(this.btnExportLicense_Click);
            // 
            // btnImportLicense
            // 
            this.btnImportLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImportLicense.Location = new System.Drawing.Point(596, 87);
            this.btnImportLicense.Name = "btnImportLicense";
            this.btnImportLicense.Size = new System.Drawing.Size(99, 23);
            this.btnImportLicense.TabIndex = 3;
            this.btnImportLicense.Text = "Import License";
            this.btnImportLicense.UseVisualStyleBackColor = true;
            this.btnImportLicense.Click += new System.EventHandler(this.btnImportLicense_Click);
            // 
            // grdServices
            // 
            this.grdServices.AllowUserToAddRows = false;
            this.grdServices.AllowUserToDeleteRows = false;
            this.grdServices.AllowUserToResizeRows = false;
            this.grdServices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grdServices.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.grdServices.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdServices.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grdServices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightSkyBlue;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grdServices.DefaultCellStyle = dataGridViewCellStyle2;
            this.grdServices.Location = new System.Drawing.Point(6, 31);
            this.grdServices.MultiSelect = false;
            this.grdServices.Name = "grdServices";
            this.grdServices.ReadOnly = true;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grdServices.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.grdServices.RowHeadersVisible = false;
            this.grdServices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grdServices.ShowEditingIcon = false;
            this.grdServices.Size = new System.Drawing.Size(584, 144);
            this.grdServices.TabIndex = 0;
            this.grdServices.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.grdServices_CellFormatting);
            this.grdServices.SelectionChanged += new System.EventHandler(this.grdServices_SelectionChanged);
            // 
            // pnlLicensesHeader
            // 
            this.pnlLicensesHeader.BackColor = System.Drawing.Color.LightGray;
            this.pnlLicensesHeader.Controls.Add(this.pictureBox3);
            this.pnlLicensesHeader.Controls.Add(this.label14);
            this.pnlLicensesHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLicensesHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlLicensesHeader.Name = "pnlLicensesHeader";
            this.pnlLicensesHeader.Size = new System.Drawing.Size(698, 25);
            this.pnlLicensesHeader.TabIndex = 5;
            // 
            // pictureBox3
            // 
            this.pictureBox3.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox3.Image = SharedResourcesAdmin.License16x16;
            this.pictureBox3.Location = new System.Drawing.Point(6, 5);
            this.pictureBox3.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(16, 16);
            this.pictureBox3.TabIndex = 1;
            this.pictureBox3.TabStop = false;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.BackColor = System.Drawing.Color.Transparent;
            this.label14.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(26, 5);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(61, 14);
            this.label14.TabIndex = 0;
            this.label14.Text = "Licenses";
            // 
            // pnlResults
            // 
            this.pnlResults.BackColor = System.Drawing.Color.White;
            this.pnlResults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlResults.Controls.Add(this.panel1);
            this.pnlResults.Controls.Add(this.btnOpenInNotepad);
            this.pnlResults.Controls.Add(this.btnOpenFolder);
            this.pnlResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlResults.Location = new System.Drawing.Point(0, 0);
            this.pnlResults.Margin = new System.Windows.Forms.Padding(0);
            this.pnlResults.Name = "pnlResults";
            this.pnlResults.Padding = new System.Windows.Forms.Padding(1);
            this.pnlResults.Size = new System.Drawing.Size(700, 147);
            this.pnlResults.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.webBrowser);
            this.panel1.Location = new System.Drawing.Point(7, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(584, 135);
            this.panel1.TabIndex = 16;
            // 
            // webBrowser
            // 
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new System.Drawing.Size(582, 133);
            this.webBrowser.TabIndex = 0;
            this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
            // 
            // btnOpenInNotepad
            // 
            this.btnOpenInNotepad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenInNotepad.Location = new System.Drawing.Point(596, 87);
            this.btnOpenInNotepad.Name = "btnOpenInNotepad";
            this.btnOpenInNotepad.Size = new System.Drawing.Size(99, 23);
            this.btnOpenInNotepad.TabIndex = 4;
            this.btnOpenInNotepad.Text = "Open in Notepad";
            this.btnOpenInNotepad.UseVisualStyleBackColor = true;
            this.btnOpenInNotepad.Click += new System.EventHandler(this.btnOpenInNotepad_Click);
            // 
            // btnOpenFolder
            // 
            this.btnOpenFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenFolder.Location = new System.Drawing.Point(596, 116);
            this.btnOpenFolder.Name = "btnOpenFolder";
            this.btnOpenFolder.Size = new System.Drawing.Size(99, 23);
            this.btnOpenFolder.TabIndex = 5;
            this.btnOpenFolder.Text = "Open Folder";
            this.btnOpenFolder.UseVisualStyleBackColor = true;
            this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
            // 
            // LicensesUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Name = "LicensesUserControl";
            this.Size = new System.Drawing.Size(700, 350);
            this.Load += new System.EventHandler(this.LicensesUserControl_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdServices)).EndInit();
            this.pnlLicensesHeader.ResumeLayout(false);
            this.pnlLicensesHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.pnlResults.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlContent;
        private System.Windows.Forms.Panel pnlLicensesHeader;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Label label14;
        /// <summary>
        /// Splits the control horizontally, with the grid and its actions above and the preview
        /// below.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Panel pnlResults;
        /// <summary>
        /// Read-only with single full-row selection, so one current item at a time drives the
        /// buttons.
        /// </summary>
        private System.Windows.Forms.DataGridView grdServices;
        /// <summary>
        /// Its context menu is turned off, so the preview pane offers no browser menu.
        /// </summary>
        private System.Windows.Forms.WebBrowser webBrowser;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnOpenInNotepad;
        private System.Windows.Forms.Button btnOpenFolder;
        private System.Windows.Forms.Button btnExportLicense;
        private System.Windows.Forms.Button btnImportLicense;
        private System.Windows.Forms.Button btnRequestLicense;
        private System.Windows.Forms.Button btnDeleteLicense;
        /// <summary>
        /// A bordered picture box one pixel high, drawn as a line between the Delete and Import
        /// buttons.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnRefreshLicenses;
        /// <summary>
        /// A bordered picture box one pixel high, drawn as a line between the Paste and Refresh
        /// buttons.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Button btnPasteLicense;
    }
}
