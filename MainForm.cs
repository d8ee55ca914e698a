using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TeltaTia.Helpers;

namespace TeltaTia
{
    /// <summary>
    /// The admin tool's window: a side menu of pages and the content area that shows the chosen
    /// page.
    /// </summary>
    public partial class MainForm : Form
    {
        public const string RegistryKeyPath = @"SOFTWARE\Enterprise Software Solutions\SQL Data Collection Service";

        public static MainForm TheApp { get; private set; }

        /// <summary>
        /// Held while RegistryKeyPath is read: Mono's registry loses a key's values for a thread
        /// when another thread closes the same key meanwhile.
        /// </summary>
        private static readonly object registryLock = new object();

        /// <summary>
        /// TargetDir written by PackageInstaller, else the folder of the program.
        /// </summary>
        public static string BaseFolder
        {
            get
            {
                try
                {
                    lock (registryLock)
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath))
                    {
                        string targetDir = key == null ? null : key.GetValue("TargetDir") as string;
                        if (!string.IsNullOrEmpty(targetDir))
                            return targetDir;
                    }
                }
                catch
                { }

                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        public static Version AppVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        public UserSettings UserSettings { get; private set; }

        private Dictionary<DataGridMenuItem, DataGridMenuItemIndex> menuIndexes = new Dictionary<DataGridMenuItem, DataGridMenuItemIndex>();

        public MainForm()
            : this(true)
        {
        }

        /// <summary>
        /// With showUI false the form loads its service items but shows nothing (PackageInstaller).
        /// </summary>
        public MainForm(bool showUI)
        {
            TheApp = this;
            UserSettings userSettings;
            UserSettings.Read(out userSettings);
            UserSettings = userSettings;
            // The menu's pages are opened for all services (no single ServiceItem), so they list
            // every one.
            UserSettings.ShowAllServices = true;
            LoadUpdateSettingsFromRegistry();

            if (showUI)
            {
                StartLog();
                InitializeComponent();
                this.Icon = SharedResourcesAdmin.ExService;
                progressForm = new ProgressForm();
            }
            ConnectCluster();
            LoadServiceItems(showUI);
        }

        private DataGridMenuItem[] CreateMenuItems()
        {
            List<DataGridMenuItem> items = new List<DataGridMenuItem>();
            AddMenuItem(items, DataGridMenuItemIndex.Licenses, "Licenses", SharedResourcesAdmin.License32x32, typeof(LicensesUserControl));
            AddMenuItem(items, DataGridMenuItemIndex.Services, "Services", SharedResourcesAdmin.SqlService32x32, typeof(ServicesUserControl));
            AddMenuItem(items, DataGridMenuItemIndex.AutomaticUpdates, "Automatic Updates", SharedResourcesAdmin.DownloadArrow32x32, typeof(AutomaticUpdatesUserControl));
            return items.ToArray();
        }

        private void AddMenuItem(List<DataGridMenuItem> items, DataGridMenuItemIndex index, string text, Image image, Type userControlType)
        {
            DataGridMenuItem item = new DataGridMenuItem { Text = text, Image = image, UserControlType = userControlType };
            menuIndexes[item] = index;
            items.Add(item);
        }

        private DataGridMenuItemIndex lastMenuStep;

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Read before binding: binding selects the first row, which is saved as the last step.
            lastMenuStep = UserSettings.LastMenuStep;
            grdMenu.Items = CreateMenuItems();
        }

        /// <summary>
        /// Shows the page shown last; selected once the form is shown, as the grid selects its
        /// first row when it is first shown.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            foreach (DataGridMenuItem item in grdMenu.Items)
            {
                if (menuIndexes[item] == lastMenuStep)
                    grdMenu.SelectedItem = item;
            }
            ShowMenuItem(grdMenu.SelectedItem);
        }

        public UserControlEx CurrentUserControl { get; private set; }

        private void grdMenu_SelectionChanged(object sender, EventArgs e)
        {
            ShowMenuItem(grdMenu.SelectedItem);
        }

        private void ShowMenuItem(DataGridMenuItem item)
        {
            if (item == null || !item.Enabled || (CurrentUserControl != null && item.UserControl == CurrentUserControl))
                return;

            UserControlEx previous = CurrentUserControl;
            if (previous != null)
            {
                CancelEventArgs e = new CancelEventArgs();
                previous.OnUserControlClosing(e);
                if (e.Cancel)
                {
                    foreach (DataGridMenuItem menuItem in grdMenu.Items)
                    {
                        if (menuItem.UserControl == previous)
                            grdMenu.SelectedItem = menuItem;
                    }
                    return;
                }

                previous.RaiseControlDeactivatedEvent();
            }

            UserControlEx userControl = (UserControlEx)Activator.CreateInstance(item.UserControlType, this, null);
            userControl.Dock = DockStyle.Fill;
            item.UserControl = userControl;
            CurrentUserControl = userControl;
            pnlContent.Controls.Add(userControl);

            if (previous != null)
            {
                pnlContent.Controls.Remove(previous);
                foreach (DataGridMenuItem menuItem in grdMenu.Items)
                {
                    if (menuItem.UserControl == previous)
                        menuItem.UserControl = null;
                }
                previous.Dispose();
            }

            UserSettings.LastMenuStep = menuIndexes[item];
        }
    }
}
