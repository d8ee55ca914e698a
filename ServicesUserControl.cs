/*
 * Lists SQL Data Collection services in a grid and lets the user install, uninstall, start, stop,
 * pause and restart them singly or all together, optionally registering them as failover cluster
 * resources. On load the control copies a subset of MainForm.ServiceItems into ServiceItems, wraps
 * it in a bindable list that feeds grdServices, and attaches to MainForm and timer-thread events
 * that it detaches again on closing or handle destruction. Selection and item changes go through
 * UpdateCurrentSelectedServiceInformation and UpdateCommonButtons, which set each button and its
 * matching context-menu item together from the items' installed and running flags. The install,
 * uninstall and all-services actions suspend the shared check timer, run their work on a
 * WorkerThread behind MainForm's progress form, and resume the timer in the thread's OnCompleted
 * handler. Restart All chains Stop All and Start All through two private completion events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using TeltaTia.ClusterManager;
using TeltaTia.Forms;
using FileTraceListener = TeltaTia.FileTraceListener;

namespace TeltaTia
{
    public partial class ServicesUserControl : UserControlEx
    {
        /// <summary>
        /// Shown when a service belongs to another cluster node: {0}, used twice, receives the
        /// item's ClusterOwner and {1} its ClusterGroup.
        /// </summary>
        String _clusterHostInfoFormat =
            "This service is currently hosted on the {0} node in the cluster. To manage it either login to {0} or failover over the cluster group {1} to this node.";

        /// <summary>
        /// The control's own subset of MainForm.ServiceItems, filled in Load and kept in step by
        /// SynchronizeServiceItems; the all-services actions walk it in its current order, which
        /// SynchronizeServiceItems sorts by full name.
        /// </summary>
        private ServiceItemsList ServiceItems = new ServiceItemsList();
        /// <summary>
        /// Sits between ServiceItems and grdServices; its Current and Position follow the grid's
        /// row and are what the per-service buttons and the context menu act on.
        /// </summary>
        BindingObservableListSource<ServiceItem> _dataSource = new BindingObservableListSource<ServiceItem>();

        ///////////////////////////////////////////////////////////////////////////
        //
        // USER CONTROL INITIALIZATION
        //
        ///////////////////////////////////////////////////////////////////////////

        public ServicesUserControl(MainForm mainForm, ServiceItem serviceItem)
            : base(mainForm, serviceItem)
        {
            //
            // Windows Forms requirement
            //
            InitializeComponent();
        }

        ///////////////////////////////////////////////////////////////////////////
        //
        // FORM EVENT HANDLERS
        //
        ///////////////////////////////////////////////////////////////////////////

        private void ServicesUserControl_Load(object sender, EventArgs e)
        {
            // Must be off before DataSource is assigned further down, or the grid would also add a
            // column for every public property of ServiceItem beside the columns built here.
            grdServices.AutoGenerateColumns = false;
            grdServices.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

            // SQL Server Instance
            DataGridViewColumn column = new DataGridViewTextBoxColumn();
            column.Name = "Instance";
            column.HeaderText = "SQL Server Instance";
            column.DataPropertyName = "SQLServerFullName";
            grdServices.Columns.Add(column);

            // Narrow, non-resizable image column holding ServiceStatusImage beside the Status text
            // column.
            column = new DataGridViewImageColumn();
            column.Name = "ServiceStatusImage";
            column.HeaderText = "";
            column.Width = 20;
            column.Resizable = DataGridViewTriState.False;
            column.DataPropertyName = "ServiceStatusImage";
            grdServices.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.Name = "ServiceStatusText";
            column.HeaderText = "Status";
            column.DataPropertyName = "ServiceStatus";
            grdServices.Columns.Add(column);

            // Same layout as the status image column, holding ServiceStateImage beside the State
            // text.
            column = new DataGridViewImageColumn();
            column.Name = "ServiceStateImage";
            column.HeaderText = "";
            column.Width = 20;
            column.Resizable = DataGridViewTriState.False;
            column.DataPropertyName = "ServiceStateImage";
            grdServices.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.Name = "ServiceStateText";
            column.HeaderText = "State";
            column.DataPropertyName = "ServiceStateText";
            grdServices.Columns.Add(column);

            // Port
            column = new DataGridViewTextBoxColumn();
            column.Name = "ServicePort";
            column.HeaderText = "Port";
            column.DataPropertyName = "ServicePort";
            grdServices.Columns.Add(column);

            // Service Name
            column = new DataGridViewTextBoxColumn();
            column.Name = "ServiceName";
            column.HeaderText = "Service Name";
            column.DataPropertyName = "ServiceName";
            grdServices.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.Name = "ServiceVersion";
            column.HeaderText = "Version";
            column.DataPropertyName = "ServiceVersion";
            grdServices.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.Name = "ServiceClusterResource";
            column.HeaderText = "Cluster Resource";
            column.DataPropertyName = "ServiceClusterResource";
            grdServices.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.Name = "ServiceStartupType";
            column.HeaderText = "Startup Type";
            column.DataPropertyName = "ServiceStartupType";
            grdServices.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.Name = "ServiceLogonAccount";
            column.HeaderText = "Logon Account";
            column.DataPropertyName = "ServiceLogonAccount";
            grdServices.Columns.Add(column);

            column = new DataGridViewTextBoxColumn();
            column.Name = "ServiceFolder";
            column.HeaderText = "Running Folder";
            column.DataPropertyName = "ServiceFolder";
            grdServices.Columns.Add(column);

            // With no single ServiceItem, the list shows installed services and those with
            // LastEnabledRowIdx of at least Services, the same test SynchronizeServiceItems applies. With
            // one, only that exact instance is shown.
            ServiceItems.AddRange(MainForm.ServiceItems.FindAll(
                delegate(ServiceItem x)
                {
                    return (ServiceItem == null)
                               ? (x.LastEnabledRowIdx >= DataGridMenuItemIndex.Services || x.IsInstalled)
                               : ReferenceEquals(x, ServiceItem);
                }));
            // The bound list is built over ServiceItems, so row indexes reported to
            // _dataSource_ListChanged are looked up in ServiceItems.
            _dataSource.DataSource = new BindingObservableList<ServiceItem>(ServiceItems);
            _dataSource.ListChanged += _dataSource_ListChanged;
            grdServices.DataSource = _dataSource;
            MainForm.QuickLoadPrerequisitesCompleted += MainForm_QuickLoadPrerequisitesCompleted;
            if (ServiceItem != null)
            {
                // With one service the "All" buttons are hidden, so the grid spreads over the
                // freed width with a margin of X+1 on both sides: with X = 8 and a 700-pixel
                // parent the width becomes 700 - 9*2 = 682.
                grdServices.Width = grdServices.Parent.Width - (grdServices.Location.X + 1)*2;
                pnlCommonButtons.Visible = false;
                // Removes every entry before the first separator and then the separator itself;
                // with the designer's order that drops the five "All" entries and separator16,
                // leaving Refresh first. If entries are reordered, whatever precedes the first
                // separator is what gets removed.
                while (!(ctxGridMenu.Items[0] is ToolStripSeparator))
                {
                    ctxGridMenu.Items.RemoveAt(0);
                }
                ctxGridMenu.Items.RemoveAt(0);
            }
            else
            {
                // Only the multi-service layout shows the common buttons, so only it needs their
                // starting enabled state.
                UpdateCommonButtons();
            }

            // Columns are sized to the rows just bound, which only exist once DataSource was set
            // above.
            grdServices.AutoResizeColumns();
            // The check timer thread may be absent; when present, the start and end of each of its
            // passes toggle the wait icon in the header.
            if (MainForm.CheckServicesTimerThread != null)
            {
                MainForm.CheckServicesTimerThread.OnStarted += CheckServicesTimerThread_OnStarted;
                MainForm.CheckServicesTimerThread.OnCompleted += CheckServicesTimerThread_OnCompleted;
            }
        }

        /// <summary>
        /// The handlers attached in Load are detached both here and in OnUserControlClosing, so
        /// whichever comes first releases the control; for ordinary delegate events the second
        /// removal changes nothing.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            _dataSource.ListChanged -= _dataSource_ListChanged;
            MainForm.QuickLoadPrerequisitesCompleted -= MainForm_QuickLoadPrerequisitesCompleted;
            if (MainForm.CheckServicesTimerThread != null)
            {
                MainForm.CheckServicesTimerThread.OnStarted -= CheckServicesTimerThread_OnStarted;
                MainForm.CheckServicesTimerThread.OnCompleted -= CheckServicesTimerThread_OnCompleted;
            }
        }

        public override void OnUserControlClosing(CancelEventArgs e)
        {
            base.OnUserControlClosing(e);
            _dataSource.ListChanged -= _dataSource_ListChanged;
            MainForm.QuickLoadPrerequisitesCompleted -= MainForm_QuickLoadPrerequisitesCompleted;
            if (MainForm.CheckServicesTimerThread != null)
            {
                MainForm.CheckServicesTimerThread.OnStarted -= CheckServicesTimerThread_OnStarted;
                MainForm.CheckServicesTimerThread.OnCompleted -= CheckServicesTimerThread_OnCompleted;
            }
        }

        /// <summary>
        /// After MainForm reloads prerequisites the rows are brought in line with the main list,
        /// adding or removing items as their state changed.
        /// </summary>
        private void MainForm_QuickLoadPrerequisitesCompleted(object state)
        {
            SynchronizeServiceItems();
        }

        /// <summary>
        /// An ItemChanged on the current row refreshes the details panel; every kind of change,
        /// adds and removes included, recomputes the common buttons.
        /// </summary>
        void _dataSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                ServiceItem item = ServiceItems[e.NewIndex];
                ServiceItem currentItem = _dataSource.Current;
                if (ReferenceEquals(item, currentItem))
                {
                    UpdateCurrentSelectedServiceInformation();
                }
            }
            UpdateCommonButtons();
        }

        ///////////////////////////////////////////////////////////////////////////
        //
        // COMMON BUTTONS EVENT HANDLERS
        //
        ///////////////////////////////////////////////////////////////////////////

        event EventHandler StartAllServicesCompleted;
        /// <summary>
        /// Private completion events raised from the OnCompleted handlers of StartAllServices and
        /// StopAllServices; RestartAllServices attaches one-shot handlers to them to chain its two
        /// phases.
        /// </summary>
        event EventHandler StopAllServicesCompleted;

        /// <summary>
        /// The common buttons forward to the same routines the context menu's "All" entries reach.
        /// </summary>
        private void btnInstallAllServices_Click(object sender, EventArgs e)
        {
            InstallAllServices();
        }

        private void btnUninstallAllServices_Click(object sender, EventArgs e)
        {
            UninstallAllServices();
        }

        private void btnStartAll_Click(object sender, EventArgs e)
        {
            StartAllServices();
        }

        private void btnStopAll_Click(object sender, EventArgs e)
        {
            StopAllServices();
        }

        private void btnRestartAll_Click(object sender, EventArgs e)
        {
            RestartAllServices();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshServices();
        }

        ///////////////////////////////////////////////////////////////////////////
        //
        // CURRENTLY SELECTED SERVICE EVENT HANDLERS
        //
        ///////////////////////////////////////////////////////////////////////////

        private void btnInstallService_Click(object sender, EventArgs e)
        {
            // Every per-service button acts on the binding source's current item and does nothing
            // when no row is current.
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
            {
                return;
            }

            InstallService(serviceItem);
        }

        private void btnUninstallService_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
            {
                return;
            }

            UninstallService(serviceItem);
        }

        private void btnStartService_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
            {
                return;
            }

            // The status buttons stay disabled until UpdateCurrentSelectedServiceInformation runs
            // again and sets Enabled from Visible, so a second click cannot be issued while the
            // start is in progress.
            pnlServiceStatusButtons.Enabled = false;
            StartService(serviceItem);
        }

        private void btnStopService_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
            {
                return;
            }

            // Disabled until the next details refresh, as with Start.
            pnlServiceStatusButtons.Enabled = false;
            StopService(serviceItem);
        }

        private void btnPauseService_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
            {
                return;
            }

            PauseService(serviceItem);
        }

        private void btnRestartService_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
            {
                return;
            }

            RestartService(serviceItem);
        }

        private void btnProperties_Click(object sender, EventArgs e)
        {
            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
            {
                return;
            }

            OpenPropertiesDialog(serviceItem);
        }

        ///////////////////////////////////////////////////////////////////////////
        //
        // DATA GRID VIEW EVENT HANDLERS
        //
        ///////////////////////////////////////////////////////////////////////////

        private void grdServices_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Cells of any column other than Instance return here.
            if (grdServices.Columns[e.ColumnIndex].Name != "Instance")
            {
                return;
            }

            DataGridViewRow row = grdServices.Rows[e.RowIndex];
            ServiceItem item = row.DataBoundItem as ServiceItem;
        }

        private void grdServices_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A negative row index is the header row, which opens nothing.
            if (e.RowIndex < 0)
            {
                return;
            }

            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
            {
                return;
            }

            // Opens the same modal properties dialog as OpenPropertiesDialog, for the current
            // item.
            using (new CenterDialog(FindForm()))
            using (ServicePropertiesDialog dialog = new ServicePropertiesDialog(MainForm, serviceItem))
            {
                dialog.ShowDialog();
            }
        }

        private void grdServices_SelectionChanged(object sender, EventArgs e)
        {
            UpdateCurrentSelectedServiceInformation();
        }

        private void grdServices_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Data errors in bound cells are swallowed: the grid neither throws nor shows its own
            // error dialog, and only the exception message reaches the trace log.
            e.ThrowException = false;
            e.Cancel = true;
            if (e.Exception != null)
            {
                FileTraceListener.WriteLineException(e.Exception.Message);
            }
        }

        private void grdServices_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            //prepare the Context Menu
            if (e.Button != MouseButtons.Right)
            {
                return;
            }

            // Right-clicks on the header open no menu.
            if (e.RowIndex < 0)
            {
                return;
            }

            // A right-click does not move the current row on its own, so setting Position makes
            // the clicked row current before the menu reads it.
            _dataSource.Position = e.RowIndex;

            if (_dataSource.Current == null)
            {
                return;
            }

            // The item is held in the menu's Tag so the click handler acts on the row that was
            // right-clicked even if the selection moves while the menu is open.
            ctxGridMenu.Tag = _dataSource.Current;

            Point position = Cursor.Position;
            // The menu opens 16 pixels right of and below the pointer.
            position.Offset(16, 16);

            ctxGridMenu.Show(position);
        }

        private void ctxGridMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The menu is closed before any action runs, since several actions show message boxes
            // or the progress form.
            ctxGridMenu.Close();

            ServiceItem item = ctxGridMenu.Tag as ServiceItem;
            // Clearing Tag ties each stored item to one use of the menu; the "All" entries also
            // need an item stored to get past the check below, even though they do not use it.
            ctxGridMenu.Tag = null;
            if (item == null)
            {
                return;
            }

            // Entries are matched by their displayed text, so renaming an item in the designer
            // disconnects it. "Resume" arises because the Pause entry's text is swapped for a
            // paused service, and both texts lead to PauseService, which toggles.
            switch (e.ClickedItem.Text)
            {
                 case "Install All":
                    InstallAllServices();
                    break;
                 case "Uninstall All":
                    UninstallAllServices();
                    break;
                 case "Start All":
                    StartAllServices();
                    break;
                 case "Stop All":
                    StopAllServices();
                    break;
                case "Restart All":
                    RestartAllServices();
                    break;
                case "Refresh":
                    RefreshServices();
                    break;
                case "Install":
                    InstallService(item);
                    break;
                case "Uninstall":
                    UninstallService(item);
                    break;
                case "Start":
                    StartService(item);
                    break;
                case "Stop":
                    StopService(item);
                    break;
                case "Restart":
                    RestartService(item);
                    break;
                case "Properties":
                    OpenPropertiesDialog(item);
                    break;
                 case "Pause":
                 case "Resume":
                    PauseService(item);
                    break;
            }
        }

        private void CheckServicesTimerThread_OnStarted(WorkerThread workerThread)
        {
            // The wait icon in the header shows while a check pass runs; the property is set
            // through ControlHelper rather than on the control directly.
            ControlHelper.SetProperty(pbxProgressWait, "Visible", true);
        }

        private void CheckServicesTimerThread_OnCompleted(WorkerThread workerThread)
        {
            ControlHelper.SetProperty(pbxProgressWait, "Visible", false);
        }

        private void UpdateCurrentSelectedServiceInformation()
        {
            // Reached from ListChanged and SelectionChanged; off the UI thread the call is
            // re-posted to the grid's thread with BeginInvoke and returns at once, so the panel
            // updates later.
            if (InvokeRequired)
            {
                grdServices.BeginInvoke(new MethodInvoker(UpdateCurrentSelectedServiceInformation));
                return;
            }

            ServiceItem serviceItem = _dataSource.Current;
            if (serviceItem == null)
            {
                return;
            }

            // Status buttons show only when the service has no cluster owner or is owned by this
            // machine, compared without case. Example: ClusterOwner "NodeB" with
            // ClusterMachineName "nodea" hides them and shows lblClusterHostInfo naming NodeB and
            // the item's group; ClusterOwner "NODEA" keeps them.
            pnlServiceStatusButtons.Visible = string.IsNullOrEmpty(serviceItem.ClusterOwner) ||
                                              string.Equals(serviceItem.ClusterOwner, MainForm.ClusterMachineName,
                                                            StringComparison.OrdinalIgnoreCase);
            // Setting Enabled from Visible here is what undoes the disabling done by the Start and
            // Stop clicks, RestartService and PauseService.
            pnlServiceStatusButtons.Enabled = pnlServiceStatusButtons.Visible;
            lblClusterHostInfo.Visible = !pnlServiceStatusButtons.Visible;

            if (lblClusterHostInfo.Visible)
            {
                lblClusterHostInfo.Text = String.Format(_clusterHostInfoFormat, serviceItem.ClusterOwner,
                                                        serviceItem.ClusterGroup);
            }

            // Each button and its context-menu twin get the same value. Start needs an installed,
            // stopped service; Stop and Restart an installed one that is not stopped; Pause an
            // installed one that is running or paused, its text reading "Resume" when paused.
            btnProperties.Enabled = tsProperties.Enabled = serviceItem.IsInstalled;
            btnStartService.Enabled = tsStart.Enabled = (serviceItem.IsInstalled && serviceItem.IsStopped);
            btnStopService.Enabled = tsStop.Enabled = (serviceItem.IsInstalled && !serviceItem.IsStopped);
            btnPauseService.Enabled = tsPause.Enabled = (serviceItem.IsInstalled && (serviceItem.IsRunning || serviceItem.IsPaused));
            btnRestartService.Enabled = tsRestart.Enabled = (serviceItem.IsInstalled && !serviceItem.IsStopped);
            btnPauseService.Text = tsPause.Text = (serviceItem.IsPaused ? "Resume" : "Pause");

            pbxServiceStatus.Image = serviceItem.ServiceStatusImage;
            txtServiceStatus.Text = serviceItem.ServiceStatus;
            txtServiceName.Text = serviceItem.ServiceName;
            txtServiceFolder.Text = serviceItem.ServiceFolder;
            txtServiceStartupType.Text = serviceItem.ServiceStartupType;
            txtServiceVersion.Text = serviceItem.ServiceVersion;
            txtServicePort.Text = serviceItem.ServicePort;
            txtServiceLogonUser.Text = serviceItem.ServiceLogonAccount;
            // Built-in accounts drop their domain: "NT AUTHORITY\LocalService" shows as
            // "LocalService", while any other account, such as a domain user, is shown in full.
            if (serviceItem.ServiceLogonAccount.StartsWith("NT AUTHORITY\\", StringComparison.OrdinalIgnoreCase))
            {
                txtServiceLogonUser.Text = serviceItem.ServiceLogonAccount.Split('\\')[1];
            }

            // Exactly one of Install and Uninstall is enabled, chosen by IsInstalled.
            btnInstallService.Enabled = tsInstall.Enabled = (!serviceItem.IsInstalled);
            btnUninstallService.Enabled = tsUninstall.Enabled = (serviceItem.IsInstalled);
        }

        /// <summary>
        /// Creates a "Generic Service" cluster resource in the item's ClusterGroup, names the
        /// service in its ServiceName private property, saves it, and makes it depend on the item's
        /// ASClusterResource. Returns true only when every step completes; any exception goes to
        /// MainForm.ExceptionHandler and the result is false. Example: InstanceName "INST1" gives
        /// the resource name "SQL Data Collection Service (INST1)".
        /// </summary>
        private bool CreateASDataCollectionClusterResource(ClusterManager.ClusterManager clusterManager,
                                                           ServiceItem serviceItem)
        {
            bool retVal = false;
            try
            {
                MainForm.ProgressForm_SetTextInRow2("Creating a cluster resource");

                string resourceName = string.Format("SQL Data Collection Service ({0})", serviceItem.InstanceName);

                ClusterResource clusterResource = clusterManager.CreateResource(serviceItem.ClusterGroup, resourceName,
                                                                                "Generic Service");
                clusterResource.PrivateProperties.SetPropertyValue("ServiceName", serviceItem.ServiceName);
                // Both the private property and the restart action are set on the object before
                // SaveToManagementObject; the dependency is set only afterwards, on the saved
                // resource.
                clusterResource.RestartAction = RestartAct.RestartNoNotify;
                clusterResource.SaveToManagementObject(clusterManager.OperationSystem);
                clusterManager.SetDependentResourcesByResource(clusterResource, new[] {serviceItem.ASClusterResource});
                retVal = true;
            }
            catch (Exception e)
            {
                MainForm.ExceptionHandler(null, e);
            }
            return retVal;
        }

        private void btnOpenRunningFolder_Click(object sender, EventArgs e)
        {
            // Walks up to the nearest folder that exists: for "C:\Svc\Inst\Bin" where only
            // "C:\Svc" exists, it tries "C:\Svc\Inst" and then opens "C:\Svc". An empty path skips
            // the loop and is passed on as it is.
            string folder = txtServiceFolder.Text;
            while (!string.IsNullOrEmpty(folder) && !System.IO.Directory.Exists(folder))
            {
                folder = System.IO.Path.GetDirectoryName(folder);
            }
            MainForm.OpenFolder(folder);
        }

        private void btnOpenLogFile_Click(object sender, EventArgs e)
        {
            try
            {
                // Looks in LogFiles under the service folder for names starting with
                // "SQLDataCollectionService_" and opens the last in Notepad; any exception,
                // including Notepad failing to start, is swallowed by the empty catch.
                string serviceFolder = txtServiceFolder.Text;
                if (!System.IO.Directory.Exists(serviceFolder))
                {
                    using (new CenterDialog(FindForm()))
                        MessageBox.Show("The service folder does not exist. Probably the service is not installed yet.",
                                        @"Open Service Log File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                string logFileFolder = System.IO.Path.Combine(serviceFolder, "LogFiles");
                if (!System.IO.Directory.Exists(logFileFolder))
                {
                    using (new CenterDialog(FindForm()))
                        MessageBox.Show("The service log folder does not exist.",
                                        @"Open Service Log File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                string[] logFiles = System.IO.Directory.GetFiles(logFileFolder, "SQLDataCollectionService_*",
                                                                 System.IO.SearchOption.TopDirectoryOnly);
                // No matching file ends the click silently, without a message.
                if (logFiles == null || logFiles.Length == 0)
                {
                    return;
                }

                // Names are compared character by character ignoring case and the greatest is
                // taken as the newest: of "..._0910.log" and "..._1001.log" the second is opened.
                // This picks the latest file only while the suffixes sort in time order.
                Array.Sort(logFiles, StringComparer.OrdinalIgnoreCase);
                string lastLogFile = logFiles[logFiles.Length - 1];
                Process.Start("notepad", lastLogFile);
            }
            catch
            {
            }
        }

        private void btnOpenServicesConsole_Click(object sender, EventArgs e)
        {
            // Opens the Windows Services console through the management console host.
            Process.Start("mmc", @"services.msc");
        }

        
        ///////////////////////////////////////////////////////////////////////////
        //
        // USER CONTROL ACTION ROUTINES
        //
        ///////////////////////////////////////////////////////////////////////////

        private void UpdateCommonButtons()
        {
            // As in UpdateCurrentSelectedServiceInformation, a call off the UI thread re-posts
            // itself and returns.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateCommonButtons));
                return;
            }

            // Each flag starts true and is cleared by the first item that breaks it. Example: one
            // installed running item and one installed item that is stopped, not running or
            // paused, clear allServicesNotInstalled, allServicesRunning and allServicesStopped but
            // leave allServicesInstalled, so only Install All is disabled. An empty or null list
            // keeps all four true and disables every "All" action.
            IList<ServiceItem> serviceItems = _dataSource.DataSource;
            bool allServicesInstalled = true;
            bool allServicesNotInstalled = true;
            bool allServicesRunning = true;
            bool allServicesStopped = true;

            if (serviceItems != null)
            {
                foreach (ServiceItem item in serviceItems)
                {
                    allServicesInstalled &= item.IsInstalled;
                    allServicesNotInstalled &= (!item.IsInstalled);
                    allServicesRunning &= (item.IsRunning || item.IsPaused);
                    allServicesStopped &= item.IsStopped;
                }
            }

            btnInstallAll.Enabled = tsInstallAll.Enabled = !allServicesInstalled;
            btnUninstallAll.Enabled = tsUninstallAll.Enabled = !allServicesNotInstalled;
            btnStartAll.Enabled = tsStartAll.Enabled = !allServicesRunning && !allServicesNotInstalled;
            btnStopAll.Enabled = tsStopAll.Enabled = !allServicesStopped && !allServicesNotInstalled;
            btnRestartAll.Enabled = tsRestartAll.Enabled = !allServicesNotInstalled;
        }

        private void SynchronizeServiceItems()
        {
            // Every main-list item other than the control's own ServiceItem; with ServiceItem null
            // this is the whole main list.
            List<ServiceItem> allServiceItems = MainForm.ServiceItems.FindAll(delegate(ServiceItem x)
                                                                                  {
                                                                                      return
                                                                                          !ReferenceEquals(x,
                                                                                                           ServiceItem);
                                                                                  });
            BindingObservableList<ServiceItem> dataSource = _dataSource.DataSource;
            if (ServiceItem == null)
            {
                foreach (ServiceItem item in allServiceItems)
                {
                    // Same inclusion test as Load: an item is listed once its LastEnabledRowIdx
                    // reaches Services or it is installed, and taken off when neither holds; the
                    // Contains checks keep an item from being added twice or removed when absent.
                    if (item.LastEnabledRowIdx >= DataGridMenuItemIndex.Services || item.IsInstalled)
                    {
                        if (!dataSource.Contains(item))
                        {
                            dataSource.Add(item);
                        }
                    }
                    else
                    {
                        if (dataSource.Contains(item))
                        {
                            dataSource.Remove(item);
                        }
                    }
                }
            }
            else
            {
                // In single-service mode every other item is dropped, also when all services are
                // reloaded, leaving only the control's own item.
                foreach (ServiceItem item in allServiceItems)
                {
                    dataSource.Remove(item);
                }
            }
            // After rows are added or removed the current row can lose its highlight, so it is
            // selected again, which raises SelectionChanged and refreshes the details panel.
            if (grdServices.CurrentRow != null && !grdServices.CurrentRow.Selected)
            {
                grdServices.CurrentRow.Selected = true;
            }
            // ServiceItems is sorted in place after the bound list changes, fixing the order in
            // which the all-services actions walk the items.
            ServiceItems.Sort(ServiceItemsList.ComparisonByFullName);
        }

        private void InstallService(ServiceItem serviceItem)
        {
            // The timer stays suspended for the whole install; it is resumed either in the finally
            // block when the user backs out of a prompt, or by the worker's OnCompleted once
            // installation ends.
            if (MainForm.CheckServicesTimerThread != null)
                MainForm.CheckServicesTimerThread.SuspendTimer();

            if (MainForm.RegisterServicesAsClusterResource)
            {
                bool shouldResumeTimer = false;
                try
                {
                    // In cluster mode an account is asked for unless the item is already installed
                    // under a custom user and MainForm already holds both a username and a
                    // password. Each assignment to shouldResumeTimer records whether the user
                    // backed out, so the finally block resumes the timer only on cancel and
                    // otherwise leaves that to the worker.
                    if (!serviceItem.IsInstalled || !serviceItem.IsCustomUserLogonAccount ||
                        string.IsNullOrEmpty(MainForm.ServiceUsername) || string.IsNullOrEmpty(MainForm.ServicePassword))
                    {
                        DialogResult dialogResult;
                        using (new CenterDialog(MainForm))
                        {
                            dialogResult = MessageBox.Show(MainForm.strGetAccountInClusterMode, "Information",
                                                           MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                        }
                        if (shouldResumeTimer = (dialogResult != DialogResult.OK))
                        {
                            return;
                        }
                        using (LogOnUserForm logOnUserForm = new LogOnUserForm(MainForm.ServiceUsername, MainForm.ServicePassword))
                        {
                            if (shouldResumeTimer = (logOnUserForm.ShowDialog(this) != DialogResult.OK))
                            {
                                return;
                            }
                            // The entered account becomes MainForm's default for later installs
                            // and is copied to this item before the worker reads it.
                            MainForm.ServiceAccount = ServiceAccount.User;
                            MainForm.ServiceUsername = logOnUserForm.Username;
                            MainForm.ServicePassword = logOnUserForm.Password;
                            serviceItem.ServiceLogonAccount = MainForm.ServiceAccount.ToString();
                            serviceItem.ServiceLogonUsername = logOnUserForm.Username;
                            serviceItem.ServiceLogonPassword = logOnUserForm.Password;
                        }
                    }
                }
                finally
                {
                    if (shouldResumeTimer && MainForm.CheckServicesTimerThread != null)
                        MainForm.CheckServicesTimerThread.ResumeTimer();
                }
            }

            Cursor prevCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            MainForm.ProgressForm_Show();

            // The progress form shown above stays up until this thread's OnCompleted hides it and
            // restores the cursor.
            WorkerThread workerThread = new WorkerThread("Installing SQL Data Collection service");
            workerThread.OnCompleted += delegate
                                        {
                                            if (MainForm.CheckServicesTimerThread != null)
                                                MainForm.CheckServicesTimerThread.ResumeTimer();

                                            MainForm.ProgressForm_Hide();
                                            Cursor.Current = prevCursor;
                                        };
            workerThread.StartThread(delegate
                                     {
                                         string installationKitFolder = MainForm.InstallFolder;
                                         string targetFolder = serviceItem.ServiceFolder;
                                         MainForm.InstallService(installationKitFolder, targetFolder, serviceItem);

                                         // A cluster resource is created only when registration is
                                         // on and the item has none yet; errors go to
                                         // ExceptionHandler, and cluster information is refreshed
                                         // in either case.
                                         if (MainForm.RegisterServicesAsClusterResource &&
                                             String.IsNullOrEmpty(serviceItem.ServiceClusterResource))
                                         {
                                             try
                                             {
                                                 if (MainForm.ClusterManager != null)
                                                     CreateASDataCollectionClusterResource(MainForm.ClusterManager,
                                                                                           serviceItem);
                                             }
                                             catch (Exception e)
                                             {
                                                 MainForm.ExceptionHandler(null, e);
                                             }
                                             MainForm.RefreshClusterInformation();
                                         }
                                     });
        }

        private void InstallAllServices()
        {
            if (MainForm.CheckServicesTimerThread != null)
                MainForm.CheckServicesTimerThread.SuspendTimer();

            if (MainForm.RegisterServicesAsClusterResource)
            {
                // Unlike InstallService, the account is asked for only when MainForm lacks a
                // username or password, and the result then applies to every listed item.
                if (string.IsNullOrEmpty(MainForm.ServiceUsername) || string.IsNullOrEmpty(MainForm.ServicePassword))
                {
                    bool shouldResumeTimer = false;
                    try
                    {
                        DialogResult dialogResult;
                        using (new CenterDialog(MainForm))
                        {
                            dialogResult = MessageBox.Show(MainForm.strGetAccountInClusterMode, "Information",
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                        }
                        if (shouldResumeTimer = (dialogResult != DialogResult.OK))
                        {
                            return;
                        }
                        using (LogOnUserForm logOnUserForm = new LogOnUserForm(MainForm.ServiceUsername, MainForm.ServicePassword))
                        {
                            if (shouldResumeTimer = (logOnUserForm.ShowDialog(this) != DialogResult.OK))
                            {
                                return;
                            }
                            MainForm.ServiceAccount = ServiceAccount.User;
                            MainForm.ServiceUsername = logOnUserForm.Username;
                            MainForm.ServicePassword = logOnUserForm.Password;
                        }
                    }
                    finally
                    {
                        if (shouldResumeTimer && MainForm.CheckServicesTimerThread != null)
                            MainForm.CheckServicesTimerThread.ResumeTimer();
                    }
                }
            }

            // MainForm's account settings are copied to every listed item whether or not a prompt
            // was shown, so all services install under the same logon.
            foreach (ServiceItem serviceItem in ServiceItems)
            {
                serviceItem.ServiceLogonAccount = MainForm.ServiceAccount.ToString();
                serviceItem.ServiceLogonUsername = MainForm.ServiceUsername;
                serviceItem.ServiceLogonPassword = MainForm.ServicePassword;
            }

            Cursor prevCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            // Status is refreshed, with the progress form shown and hidden again, before the
            // worker starts; the worker then shows the form itself.
            RefreshServicesInformation();

            WorkerThread workerThread = new WorkerThread("Installing All SQL Data Collection services");
            workerThread.OnCompleted += delegate
                                            {
                                                if (MainForm.CheckServicesTimerThread != null)
                                                    MainForm.CheckServicesTimerThread.ResumeTimer();

                                                MainForm.ProgressForm_Hide();
                                                Cursor.Current = prevCursor;
                                            };
            workerThread.StartThread(delegate
            {
                MainForm.ProgressForm_Show();
                // The bar runs from 0 to Count and is set up only for a non-empty list; each
                // install advances it by one, so with three items it ends at 3.
                if (ServiceItems.Count > 0)
                {
                    MainForm.ProgressForm_ShowProgress(0, ServiceItems.Count);
                }

                int i = 0;
                foreach (ServiceItem serviceItem in ServiceItems)
                {
                    string installationKitFolder = MainForm.InstallFolder;
                    string targetFolder = serviceItem.ServiceFolder;
                    MainForm.InstallService(installationKitFolder, targetFolder, serviceItem);
                    MainForm.ProgressForm_SetProgress(++i);
                }
                MainForm.ProgressForm_HideProgress();

                // A second pass with its own progress run creates resources only for items without
                // one; CreateASDataCollectionClusterResource handles its own errors, so one
                // failing item does not stop the rest, and status is refreshed afterwards.
                if (MainForm.RegisterServicesAsClusterResource)
                {
                    try
                    {
                        if (MainForm.ClusterManager != null)
                        {
                            if (ServiceItems.Count > 0)
                            {
                                MainForm.ProgressForm_ShowProgress(0, ServiceItems.Count);
                            }

                            i = 0;
                            foreach (ServiceItem serviceItem in ServiceItems)
                            {
                                if (string.IsNullOrEmpty(serviceItem.ServiceClusterResource))
                                {
                                    CreateASDataCollectionClusterResource(MainForm.ClusterManager, serviceItem);
                                }
                                MainForm.ProgressForm_SetProgress(++i);
                            }
                            MainForm.ProgressForm_HideProgress();
                        }
                    }
                    catch (Exception e)
                    {
                        MainForm.ExceptionHandler(null, e);
                    }
                    RefreshServicesInformation();
                }
            });
        }

        private void UninstallService(ServiceItem serviceItem)
        {
            if (MainForm.CheckServicesTimerThread != null)
                MainForm.CheckServicesTimerThread.SuspendTimer();

            bool deleteClusterResources = false;
            // Only an item registered as a cluster resource prompts about deleting it, with No as
            // the default button.
            if (serviceItem.IsRegisterAsClusterResource)
            {
                using (new CenterDialog(FindForm()))
                deleteClusterResources = (MessageBox.Show(
                                              "Do you want to delete the cluster resource related to SQLDataCollection service being uninstalled?",
                                              "", MessageBoxButtons.YesNo, MessageBoxIcon.Information,
                                              MessageBoxDefaultButton.Button2) == DialogResult.Yes);
            }

            Cursor prevCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            MainForm.ProgressForm_Show();

            WorkerThread workerThread = new WorkerThread("Uninstalling SQL Data Collection service");
            workerThread.OnCompleted += delegate
                                        {
                                            if (MainForm.CheckServicesTimerThread != null)
                                                MainForm.CheckServicesTimerThread.ResumeTimer();

                                            MainForm.ProgressForm_Hide();
                                            Cursor.Current = prevCursor;
                                        };
            workerThread.StartThread(delegate
                                     {
                                         // The service is uninstalled before its cluster resource
                                         // is deleted, and prerequisites are reloaded last.
                                         MainForm.UninstallService(serviceItem);

                                         if (deleteClusterResources && MainForm.ClusterManager != null)
                                         {
                                             if (!String.IsNullOrEmpty(serviceItem.ServiceClusterResource))
                                                 MainForm.ClusterManager.DeleteResource(serviceItem.ServiceClusterResource);

                                             MainForm.RefreshClusterInformation();
                                         }
                                         // Reloads only the control's own item in single-service
                                         // mode, otherwise every listed item.
                                         if (ServiceItem != null)
                                         {
                                             MainForm.QuickLoadServicePrerequisites(ServiceItem);
                                         }
                                         else
                                         {
                                             MainForm.QuickLoadPrerequisites(ServiceItems);
                                         }
                                     });
        }

        private void UninstallAllServices()
        {
            if (MainForm.CheckServicesTimerThread != null)
                MainForm.CheckServicesTimerThread.SuspendTimer();

            using (new CenterDialog(FindForm()))
            {
                if (MessageBox.Show(string.Format("You are about to uninstall all SQL Data Collection Service(s).{0}Do you want to proceed?", Environment.NewLine),
                    "Uninstall all services", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                {
                    // Declining resumes the timer here, since no worker will be started to do it.
                    if (MainForm.CheckServicesTimerThread != null)
                        MainForm.CheckServicesTimerThread.ResumeTimer();
                    return;
                }
            }

            bool deleteClusterResources = false;
            // Removing cluster resources is offered whenever registration is on, with No as the
            // default; the deletion pass later skips items with no resource name.
            if (MainForm.RegisterServicesAsClusterResource)
            {
                using (new CenterDialog(FindForm()))
                deleteClusterResources = (MessageBox.Show(string.Format("You are about to uninstall the SQL Data Collection Service(s).{0}If the service(s) are uninstalled from all other cluster nodes,{0}do you want to also remove the SQL Data Collection Failover Cluster Resource(s)?", Environment.NewLine),
                                              "", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                              MessageBoxDefaultButton.Button2) == DialogResult.Yes);
            }

            Cursor prevCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            RefreshServicesInformation();

            WorkerThread workerThread = new WorkerThread("Uninstalling all SQL Data Collection services");
            workerThread.OnCompleted += delegate
                                        {
                                            if (MainForm.CheckServicesTimerThread != null)
                                                MainForm.CheckServicesTimerThread.ResumeTimer();

                                            MainForm.ProgressForm_Hide();
                                            Cursor.Current = prevCursor;
                                        };
            workerThread.StartThread(delegate
            {
                MainForm.ProgressForm_Show();
                if (ServiceItems.Count > 0)
                {
                    MainForm.ProgressForm_ShowProgress(0, ServiceItems.Count);
                }

                int i = 0;
                foreach (ServiceItem serviceItem in ServiceItems)
                {
                    MainForm.UninstallService(serviceItem);
                    MainForm.ProgressForm_SetProgress(++i);
                }
                MainForm.ProgressForm_HideProgress();

                // Resources are deleted only after every listed service has been uninstalled, in a
                // second pass with its own progress run.
                if (deleteClusterResources && MainForm.ClusterManager != null)
                {
                    if (ServiceItems.Count > 0)
                    {
                        MainForm.ProgressForm_ShowProgress(0, ServiceItems.Count);
                    }

                    i = 0;
                    foreach (ServiceItem serviceItem in ServiceItems)
                    {
                        if (!String.IsNullOrEmpty(serviceItem.ServiceClusterResource))
                            MainForm.ClusterManager.DeleteResource(serviceItem.ServiceClusterResource);

                        MainForm.ProgressForm_SetProgress(++i);
                    }

                    MainForm.ProgressForm_HideProgress();
                    RefreshServicesInformation();
                }
                if (ServiceItem != null)
                {
                    MainForm.QuickLoadServicePrerequisites(ServiceItem);
                }
                else
                {
                    MainForm.QuickLoadPrerequisites(ServiceItems);
                }
            });
        }

        private void StartService(ServiceItem serviceItem)
        {
            try
            {
                // The step goes to the progress form's second row and to the trace log;
                // StartAllServices calls this for each item from its worker.
                string msgForProgress = String.Format("Starting '{0}' service...", serviceItem.ServiceName);
                MainForm.ProgressForm_SetTextInRow2(msgForProgress);
                FileTraceListener.WriteLineInfo(msgForProgress);

                using (ServiceController serviceController = new ServiceController(serviceItem.ServiceName,
                                                                                   serviceItem.MachineName))
                {
                    // For a clustered item, ownership by another node ends the call without
                    // waiting. Otherwise a resource that is not Online is brought online through
                    // the cluster, and only a resource already online whose service is neither
                    // running nor starting gets a direct Start.
                    if (!string.IsNullOrEmpty(serviceItem.ServiceClusterResource))
                    {
                        if (!string.Equals(serviceItem.ClusterOwner, MainForm.ClusterMachineName,
                                           StringComparison.OrdinalIgnoreCase))
                        {
                            FileTraceListener.WriteLineInfo(
                                "Owner of the resource is a different cluster node. Continue to the next service.",
                                serviceItem.ServiceClusterResource);
                            return;
                        }

                        if (MainForm.ClusterManager != null)
                        {
                            ClusterResource clusterResource =
                                MainForm.ClusterManager.GetResource(serviceItem.ServiceClusterResource);
                            if (clusterResource != null && clusterResource.State != StateResources.Online)
                            {
                                FileTraceListener.WriteLineInfo("Bringing the cluster resource online.");
                                MainForm.ClusterManager.BringResourceOnline(serviceItem.ServiceClusterResource, 1);
                            }
                            else if (serviceController.Status != ServiceControllerStatus.Running &&
                                     serviceController.Status != ServiceControllerStatus.StartPending)
                            {
                                serviceController.Start();
                            }
                        }
                    }
                    else
                    {
                        FileTraceListener.WriteLineInfo("Starting the service in standalone mode.");
                        // As for a resource, a service already running or starting is left as it is.
                        if (serviceController.Status != ServiceControllerStatus.Running &&
                            serviceController.Status != ServiceControllerStatus.StartPending)
                        {
                            serviceController.Start();
                        }
                    }

                    // Blocks with no time limit until the service reports Running, whichever path
                    // started it; the check timer is restarted only after this returns.
                    serviceController.WaitForStatus(ServiceControllerStatus.Running);
                }
                FileTraceListener.WriteLineInfo("'{0}' service has been started.", serviceItem.ServiceName);

                if (MainForm.CheckServicesTimerThread != null)
                    MainForm.CheckServicesTimerThread.RestartTimer();
            }
            catch (Exception e)
            {
                // Start All passes every listed service; one not installed is passed over.
                if (serviceItem.IsInstalled)
                    MainForm.ExceptionHandler(null, e);
            }
        }

        private void StartAllServices(bool hideProgressFormOnCompletion = true)
        {
            if (MainForm.CheckServicesTimerThread != null)
                MainForm.CheckServicesTimerThread.SuspendTimer();

            // Status is refreshed without hiding the progress form, which is then set up for the
            // batch.
            RefreshServicesInformation(false);

            Cursor prevCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            string msgForProgress = "Starting all SQL Data Collection services...";
            MainForm.ProgressForm_SetTextInRow1(msgForProgress, true);
            // The bar appears only for more than one item; with a single item only the text rows
            // show, though SetProgress is still called once.
            if (ServiceItems.Count > 1)
            {
                MainForm.ProgressForm_ShowProgress(0, ServiceItems.Count);
            }
            MainForm.ProgressForm_Show();
            FileTraceListener.WriteLineInfo(msgForProgress);

            WorkerThread workerThread = new WorkerThread("Starting all SQL Data Collection services");
            workerThread.OnCompleted += delegate
            {
                if (MainForm.CheckServicesTimerThread != null)
                    MainForm.CheckServicesTimerThread.ResumeTimer();

                // RestartAllServices passes false and hides the progress form itself once the start
                // phase completes.
                if (hideProgressFormOnCompletion)
                {
                    MainForm.ProgressForm_Hide();
                }
                Cursor.Current = prevCursor;

                // Raised after the cursor is restored; RestartAllServices listens here to hide the
                // form it kept open.
                if (StartAllServicesCompleted != null)
                {
                    StartAllServicesCompleted(this, EventArgs.Empty);
                }
            };
            // Items are started one after another on the worker; a failure in one is handled
            // inside StartService and the loop goes on, and the final refresh again leaves the
            // progress form for OnCompleted.
            workerThread.StartThread(delegate
            {
                int count = 0;
                foreach (ServiceItem serviceItem in ServiceItems)
                {
                    StartService(serviceItem);
                    MainForm.ProgressForm_SetProgress(++count);
                }
                FileTraceListener.WriteLineInfo("All SQL Data Collection services have been started.");
                RefreshServicesInformation(false);
            });
        }

        private void StopService(ServiceItem serviceItem)
        {
            try
            {
                string msgForProgress = String.Format("Stopping '{0}' service...", serviceItem.ServiceName);
                MainForm.ProgressForm_SetTextInRow2(msgForProgress);
                FileTraceListener.WriteLineInfo(msgForProgress);

                using (ServiceController serviceController = new ServiceController(serviceItem.ServiceName,
                                                                                   serviceItem.MachineName))
                {
                    // Mirrors StartService: another node's ownership ends the call; a resource
                    // that is not Offline is taken offline through the cluster, and only one
                    // already offline gets a direct Stop when its service is not stopped or
                    // stopping.
                    if (!string.IsNullOrEmpty(serviceItem.ServiceClusterResource))
                    {
                        if (!string.Equals(serviceItem.ClusterOwner, MainForm.ClusterMachineName,
                                           StringComparison.OrdinalIgnoreCase))
                        {
                            FileTraceListener.WriteLineInfo(
                                "Owner of the resource is a different node. Continue to the next service.",
                                serviceItem.ServiceClusterResource);
                            return;
                        }

                        if (MainForm.ClusterManager != null)
                        {
                            ClusterResource clusterResource =
                                MainForm.ClusterManager.GetResource(serviceItem.ServiceClusterResource);
                            if (clusterResource != null && clusterResource.State != StateResources.Offline)
                            {
                                FileTraceListener.WriteLineInfo("Taking the cluster resource offline.");
                                MainForm.ClusterManager.TakeResourceOffline(serviceItem.ServiceClusterResource, 1);
                            }
                            else if (serviceController.Status != ServiceControllerStatus.Stopped &&
                                     serviceController.Status != ServiceControllerStatus.StopPending)
                            {
                                serviceController.Stop();
                            }
                        }
                    }
                    else if (serviceController.Status != ServiceControllerStatus.Stopped &&
                             serviceController.Status != ServiceControllerStatus.StopPending)
                    {
                        serviceController.Stop();
                    }

                    // Blocks with no time limit until the service reports Stopped.
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                FileTraceListener.WriteLineInfo("'{0}' service has been stopped.", serviceItem.ServiceName);

                if (MainForm.CheckServicesTimerThread != null)
                    MainForm.CheckServicesTimerThread.RestartTimer();
            }
            catch (Exception e)
            {
                // Stop All passes every listed service; one not installed is passed over.
                if (serviceItem.IsInstalled)
                    MainForm.ExceptionHandler(null, e);
            }
        }

        private void StopAllServices(bool hideProgressFormOnCompletion = true)
        {
            if (MainForm.CheckServicesTimerThread != null)
                MainForm.CheckServicesTimerThread.SuspendTimer();

            using (new CenterDialog(FindForm()))
            {
                if (MessageBox.Show(string.Format("You are about to stop all SQL Data Collection Services.{0}Do you want to proceed?", Environment.NewLine),
                                    "Stop all services", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) !=
                    DialogResult.Yes)
                {
                    if (MainForm.CheckServicesTimerThread != null)
                        MainForm.CheckServicesTimerThread.ResumeTimer();
                    // Clearing the event drops every attached handler, including the one
                    // RestartAllServices attached, so a declined confirmation cancels the whole
                    // restart and leaves no handler to fire on a later Stop All.
                    StopAllServicesCompleted = null;
                    return;
                }
            }

            RefreshServicesInformation(false);

            Cursor prevCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            string msgForProgress = "Stopping all SQL Data Collection services...";
            MainForm.ProgressForm_SetTextInRow1(msgForProgress, true);
            if (ServiceItems.Count > 1)
            {
                MainForm.ProgressForm_ShowProgress(0, ServiceItems.Count);
            }
            MainForm.ProgressForm_Show();
            FileTraceListener.WriteLineInfo(msgForProgress);

            WorkerThread workerThread = new WorkerThread("Stopping all SQL Data Collection services");
            workerThread.OnCompleted += delegate
            {
                if (MainForm.CheckServicesTimerThread != null)
                    MainForm.CheckServicesTimerThread.ResumeTimer();

                if (hideProgressFormOnCompletion)
                {
                    MainForm.ProgressForm_Hide();
                }
                Cursor.Current = prevCursor;

                // RestartAllServices listens here to begin starting the services once stopping has
                // finished.
                if (StopAllServicesCompleted != null)
                    StopAllServicesCompleted(this, EventArgs.Empty);
            };
            workerThread.StartThread(delegate
            {
                int count = 0;
                foreach (ServiceItem serviceItem in ServiceItems)
                {
                    StopService(serviceItem);
                    MainForm.ProgressForm_SetProgress(++count);
                }
                FileTraceListener.WriteLineInfo("All SQL Data Collection services have been stopped.");
                RefreshServicesInformation(false);
            });
        }

        /// <summary>
        /// Runs on the calling thread and blocks it until the service has stopped and then runs
        /// again; the Restart button and menu entry are enabled only for an installed service that
        /// is not stopped.
        /// </summary>
        private void RestartService(ServiceItem serviceItem)
        {
            pnlServiceStatusButtons.Enabled = false;
            using (ServiceController serviceController = new ServiceController(serviceItem.ServiceName, serviceItem.MachineName))
            {
                serviceController.Stop();
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                serviceController.Start();
                serviceController.WaitForStatus(ServiceControllerStatus.Running);
            }
            if (!pnlServiceStatusButtons.Enabled)
            {
                // Just in case for other thread locking
                pnlServiceStatusButtons.Enabled = true;
            }
        }

        private void RestartAllServices()
        {
            // Each handler is declared null first so its body can refer to itself and detach after
            // one run. Stop All runs with the progress form kept open; its completion attaches the
            // start handler and calls StartAllServices(false); Start All's completion then hides
            // the form.
            EventHandler onStopAllServiceCompleted = null;
            onStopAllServiceCompleted = delegate
                                        {
                                            EventHandler onStartAllServiceCompleted = null;
                                            onStartAllServiceCompleted = delegate
                                                                         {
                                                                            MainForm.ProgressForm_Hide();

                                                                             StartAllServicesCompleted -=
                                                                                 onStartAllServiceCompleted;
                                                                         };
                                            StartAllServicesCompleted += onStartAllServiceCompleted;
                                            StartAllServices(false);

                                            StopAllServicesCompleted -= onStopAllServiceCompleted;
                                        };
            StopAllServicesCompleted += onStopAllServiceCompleted;
            StopAllServices(false);
        }

        /// <summary>
        /// Toggles: a Running service is paused and a Paused one continued, each waited on without
        /// limit; any other state changes nothing and re-enables the buttons at once, while the two
        /// waiting branches leave that to the next details refresh.
        /// </summary>
        private void PauseService(ServiceItem serviceItem)
        {
            pnlServiceStatusButtons.Enabled = false;
            using (ServiceController serviceController = new ServiceController(serviceItem.ServiceName, serviceItem.MachineName))
            {
                if (serviceController.Status == ServiceControllerStatus.Running)
                {
                    serviceController.Pause();
                    serviceController.WaitForStatus(ServiceControllerStatus.Paused);
                }
                else if (serviceController.Status == ServiceControllerStatus.Paused)
                {
                    serviceController.Continue();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running);
                }
                else
                {
                    pnlServiceStatusButtons.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Shows the properties dialog modally for the given item, placed through CenterDialog on
        /// the owning form.
        /// </summary>
        public void OpenPropertiesDialog(ServiceItem serviceItem)
        {
            using (new CenterDialog(FindForm()))
            using (ServicePropertiesDialog dialog = new ServicePropertiesDialog(MainForm, serviceItem))
            {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Shows the progress form, attaches a one-shot handler that hides it when MainForm reports
        /// the reload finished, then reloads either the whole main list, when the ShowAllServices
        /// setting is on, or only this control's list. The SynchronizeServiceItems handler from
        /// Load also runs on that same event.
        /// </summary>
        public void RefreshServices()
        {
            MainForm.ProgressForm_InitControls();
            MainForm.ProgressForm_SetTextInRow1("Refreshing Services. Please wait...", true);
            MainForm.ProgressForm_Show();
            // Declared null first so the handler can remove itself inside its own body.
            WaitCallback mainForm_QuickLoadPrerequisitesCompleted = null;
            mainForm_QuickLoadPrerequisitesCompleted = delegate
            {
                MainForm.QuickLoadPrerequisitesCompleted -= mainForm_QuickLoadPrerequisitesCompleted;
                MainForm.ProgressForm_Hide();
            };
            MainForm.QuickLoadPrerequisitesCompleted += mainForm_QuickLoadPrerequisitesCompleted;
            MainForm.QuickLoadPrerequisites(MainForm.UserSettings.ShowAllServices ? MainForm.ServiceItems : ServiceItems);
        }

        /// <summary>
        /// Runs one pass of the check timer thread and refreshes cluster information, each only
        /// when present. The finally block hides the progress form even if a pass throws, unless
        /// the caller passes false to keep the form for a following step, as the all-services
        /// actions do.
        /// </summary>
        private void RefreshServicesInformation(bool hideProgressFormOnCompletion = true)
        {
            try
            {
                if (MainForm.CheckServicesTimerThread != null)
                {
                    MainForm.ProgressForm_SetTextInRow1("Refreshing SQL Data Collection Services Information...", true);
                    MainForm.ProgressForm_Show();
                    MainForm.CheckServicesTimerThread.ExecuteOnce();
                }
                if (MainForm.ClusterManager != null)
                {
                    MainForm.RefreshClusterInformation();
                }
            }
            finally
            {
                if (hideProgressFormOnCompletion)
                {
                    MainForm.ProgressForm_Hide();
                }
            }
        }
    }
}
