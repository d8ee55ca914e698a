/*
 * Finds the SQL Server instances in the registry, makes one ServiceItem per instance with a
 * derived service name, and refreshes each item's service state, configuration, cluster data and
 * license, either once or repeatedly on a timer thread. LoadPrerequisites is the shared refresh
 * path: per-item reads first, then the cluster, then licenses, and last the
 * QuickLoadPrerequisitesCompleted event. Installing and uninstalling go through ServiceInstaller,
 * and each ends by rereading the item so it matches the registry. DeleteAllFoldersAndFiles removes
 * the kit, the licenses folder, each item's folder and the user settings file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using TeltaTia.Helpers;

namespace TeltaTia
{
    /// <summary>
    /// The service items, one per SQL Server instance on this machine, and their data collection
    /// services: reading them, installing and uninstalling.
    /// </summary>
    public partial class MainForm
    {
        public const string ServiceBaseName = "SQLDataCollectionService";
        public const string ServiceExeFileName = "SQLDataCollectionService.exe";
        public const string ServiceConfigFileName = "SQLDataCollectionService.exe.config";
        /// <summary>
        /// Suffix of the kit's template config, copied to ServiceConfigFileName when a service has
        /// none.
        /// </summary>
        public const string DefaultConfigExtension = ".default";
        /// <summary>
        /// The registry name of the unnamed default instance.
        /// </summary>
        private const string DefaultInstanceName = "MSSQLSERVER";
        /// <summary>
        /// Each value name under this key is an instance name.
        /// </summary>
        private const string InstanceNamesKeyPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
        private const string ServicesKeyPath = @"SYSTEM\CurrentControlSet\Services";
        /// <summary>
        /// Passed to the timer thread as the period between reads.
        /// </summary>
        private const int CheckServicesPeriod = 5000;

        /// <summary>The install kit of the service (PackageInstaller's layout).</summary>
        public static string InstallFolder
        {
            get { return Path.Combine(BaseFolder, "Install"); }
        }

        public ServiceItemsList ServiceItems { get; private set; }

        /// <summary>Reads all service items every few seconds; null without the UI.</summary>
        public TimerThread CheckServicesTimerThread { get; private set; }

        /// <summary>Raised on the loading thread after service items were read; the state is the list read.</summary>
        public event WaitCallback QuickLoadPrerequisitesCompleted;

        /// <summary>The logon account for services installed from now on.</summary>
        public ServiceAccount ServiceAccount { get; set; } = ServiceAccount.LocalSystem;
        public string ServiceUsername { get; set; }
        public string ServicePassword { get; set; }

        /// <summary>
        /// Builds ServiceItems from the registry's SQL Server instances, then reads them: at once
        /// without the UI, else on CheckServicesTimerThread.
        /// </summary>
        private void LoadServiceItems(bool showUI)
        {
            // A fresh list on each call; with no instance-names key the list stays empty.
            ServiceItems = new ServiceItemsList();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InstanceNamesKeyPath))
            {
                if (key != null)
                {
                    foreach (string instanceName in key.GetValueNames())
                        ServiceItems.Add(NewServiceItem(instanceName));
                }
            }
            // Sorted once here; the timer reads reuse this order.
            ServiceItems.Sort(ServiceItemsList.ComparisonByFullName);

            if (!showUI)
            {
                // Without the UI the read runs once, synchronously, on the calling thread.
                LoadPrerequisites(new List<ServiceItem>(ServiceItems));
                return;
            }

            CheckServicesTimerThread = new TimerThread();
            // Each tick reads a snapshot of ServiceItems, starting with no delay.
            CheckServicesTimerThread.StartThread(state => LoadPrerequisites(new List<ServiceItem>(ServiceItems)), null, 0, CheckServicesPeriod);
            // The timer thread is stopped when the form is disposed.
            this.Disposed += delegate { CheckServicesTimerThread.StopThread(); };
        }

        private ServiceItem NewServiceItem(string instanceName)
        {
            // For instance "MSSQLSERVER" on machine SRV1 this gives full name "SRV1" and service
            // "SQLDataCollectionService"; for instance "SALES" it gives "SRV1\SALES" and
            // "SQLDataCollectionService$SALES".
            bool isDefaultInstance = string.Equals(instanceName, DefaultInstanceName, StringComparison.OrdinalIgnoreCase);
            ServiceItem serviceItem = new ServiceItem();
            serviceItem.InstanceName = instanceName;
            serviceItem.MachineName = Environment.MachineName;
            serviceItem.SQLServerFullName = isDefaultInstance ? Environment.MachineName : Environment.MachineName + "\\" + instanceName;
            serviceItem.ServiceName = isDefaultInstance ? ServiceBaseName : ServiceBaseName + "$" + instanceName;
            // Starts from the form's ServiceAccount until the registry read replaces it for an
            // installed service.
            serviceItem.ServiceLogonAccount = ServiceAccount.ToString();
            return serviceItem;
        }

        /// <summary>Reads the item on a worker thread, then raises QuickLoadPrerequisitesCompleted.</summary>
        public void QuickLoadServicePrerequisites(ServiceItem serviceItem)
        {
            // Wraps the item in a list so it takes the same path as a full read.
            WorkerThread.Start(LoadPrerequisites, new List<ServiceItem> { serviceItem }, null, null, true);
        }

        /// <summary>Reads the items on a worker thread, then raises QuickLoadPrerequisitesCompleted.</summary>
        public void QuickLoadPrerequisites(ServiceItemsList serviceItems)
        {
            List<ServiceItem> items;
            // The copy is taken under the list's lock, so the worker iterates a snapshot that
            // other threads cannot change.
            lock (serviceItems.SyncObject)
                items = new List<ServiceItem>(serviceItems);
            WorkerThread.Start(LoadPrerequisites, items, null, null, true);
        }

        private void LoadPrerequisites(object state)
        {
            foreach (ServiceItem serviceItem in (List<ServiceItem>)state)
            {
                try
                {
                    // A failing item is logged and the remaining items are still read.
                    LoadServicePrerequisites(serviceItem);
                }
                catch (Exception e)
                {
                    FileTraceListener.WriteLineException("Reading the service '{0}' failed: {1}", serviceItem.ServiceName, e.Message);
                }
            }
            if (ClusterManager != null)
                RefreshClusterInformation();

            // Runs after the per-item reads because it needs each item's ConnectionString and
            // ServerID from its config.
            LoadLicenses((List<ServiceItem>)state);

            // Copied to a local so an unsubscribe between the null check and the call cannot make
            // it null; the event is raised on this loading thread.
            WaitCallback handler = QuickLoadPrerequisitesCompleted;
            if (handler != null)
                handler(state);
        }

        /// <summary>
        /// Reads the item's installation (the service's registry key), state (the Service Control
        /// Manager) and configuration: the installed service's config file, else the kit's default.
        /// </summary>
        private void LoadServicePrerequisites(ServiceItem serviceItem)
        {
            // The service's key under Services exists exactly when the service is registered.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKeyPath + "\\" + serviceItem.ServiceName))
            {
                if (key != null)
                {
                    string imagePath = key.GetValue("ImagePath") as string ?? string.Empty;
                    // For ImagePath "\"C:\Svc\SQLDataCollectionService.exe\" -x", splitting on
                    // quotes gives "", the path and " -x", so index 1 is the path; an unquoted
                    // path is used as it is.
                    if (imagePath.StartsWith("\""))
                        imagePath = imagePath.Split('"')[1];
                    serviceItem.ServiceFolder = imagePath.Length == 0 ? string.Empty : Path.GetDirectoryName(imagePath);
                    // The Start DWORD maps onto ServiceStartMode, for example 2 gives Automatic; a
                    // missing value counts as Manual.
                    serviceItem.ServiceStartupType = ((ServiceStartMode)(key.GetValue("Start") as int? ?? (int)ServiceStartMode.Manual)).ToString();
                    serviceItem.ServiceLogonAccount = key.GetValue("ObjectName") as string ?? "LocalSystem";
                    // For a custom user account the account name also becomes the logon user name.
                    if (serviceItem.IsCustomUserLogonAccount)
                        serviceItem.ServiceLogonUsername = serviceItem.ServiceLogonAccount;
                    // Status asks the Service Control Manager; if it throws, the exception goes to
                    // LoadPrerequisites, which logs it.
                    using (ServiceController serviceController = new ServiceController(serviceItem.ServiceName, serviceItem.MachineName))
                        serviceItem.ServiceState = serviceController.Status;
                }
                else
                {
                    // A service not installed keeps the folder it had, where it would be installed again.
                    if (string.IsNullOrEmpty(serviceItem.ServiceFolder))
                        serviceItem.ServiceFolder = Path.Combine(BaseFolder, serviceItem.ServiceName);
                    // An unregistered service shows no startup type and counts as stopped.
                    serviceItem.ServiceStartupType = string.Empty;
                    serviceItem.ServiceState = ServiceControllerStatus.Stopped;
                }
                serviceItem.IsInstalled = key != null;
            }

            // An installed service uses the config next to its exe; otherwise the kit's template,
            // for example Install\SQLDataCollectionService.exe.config.default.
            string configFile = serviceItem.IsInstalled
                ? Path.Combine(serviceItem.ServiceFolder, ServiceConfigFileName)
                : Path.Combine(InstallFolder, ServiceConfigFileName + DefaultConfigExtension);
            Configuration configuration = PackageInstaller.OpenExeConfiguration(configFile);
            int serverID;
            serviceItem.ConnectionString = AppSetting(configuration, "ConnectionString");
            // A missing or non-numeric ServerID becomes 0.
            serviceItem.ServerID = int.TryParse(AppSetting(configuration, "ServerID"), out serverID) ? serverID : 0;
            serviceItem.ServicePort = AppSetting(configuration, "ServicePort");

            string exeFile = Path.Combine(serviceItem.ServiceFolder, ServiceExeFileName);
            // The version is read only for an installed service whose exe exists; a null
            // FileVersion becomes empty.
            serviceItem.ServiceVersion = serviceItem.IsInstalled && File.Exists(exeFile)
                ? FileVersionInfo.GetVersionInfo(exeFile).FileVersion ?? string.Empty
                : string.Empty;

            // Menu steps up to Services open when the service is installed or the kit holds the
            // exe; otherwise only GettingStarted.
            serviceItem.LastEnabledRowIdx = serviceItem.IsInstalled || File.Exists(Path.Combine(InstallFolder, ServiceExeFileName))
                ? DataGridMenuItemIndex.Services
                : DataGridMenuItemIndex.GettingStarted;
        }

        /// <summary>
        /// A null configuration or a missing key gives an empty string.
        /// </summary>
        private static string AppSetting(Configuration configuration, string key)
        {
            KeyValueConfigurationElement setting = configuration == null ? null : configuration.AppSettings.Settings[key];
            return setting == null ? string.Empty : setting.Value;
        }

        /// <summary>
        /// Copies the kit into targetFolder, writes the service's config from the kit's default
        /// when it has none, and registers the service (start type Automatic) with the item's
        /// logon account. A service already registered is left as it is.
        /// </summary>
        public void InstallService(string kitFolder, string targetFolder, ServiceItem serviceItem)
        {
            // A registered service is only reread: no files are copied and the registration is
            // untouched.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKeyPath + "\\" + serviceItem.ServiceName))
            {
                if (key != null)
                {
                    LoadServicePrerequisites(serviceItem);
                    return;
                }
            }

            Directory.CreateDirectory(targetFolder);
            string configFile = Path.Combine(targetFolder, ServiceConfigFileName);
            // Only top-level kit files are copied, overwriting existing ones, except the live
            // config, so an existing service config is kept.
            foreach (string file in Directory.GetFiles(kitFolder))
            {
                string fileName = Path.GetFileName(file);
                if (!string.Equals(fileName, ServiceConfigFileName, StringComparison.OrdinalIgnoreCase))
                    File.Copy(file, Path.Combine(targetFolder, fileName), true);
            }
            // The config comes from the kit's template only when the target folder has none.
            if (!File.Exists(configFile))
                File.Copy(Path.Combine(kitFolder, ServiceConfigFileName + DefaultConfigExtension), configFile);

            // As the installer's Parent, it supplies the logon account the service is registered
            // with.
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            processInstaller.Account = serviceItem.ServiceAccountType;
            // User name and password apply only to a User account.
            if (processInstaller.Account == ServiceAccount.User)
            {
                processInstaller.Username = serviceItem.ServiceLogonUsername;
                processInstaller.Password = serviceItem.ServiceLogonPassword;
            }
            ServiceInstaller serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = serviceItem.ServiceName;
            serviceInstaller.DisplayName = string.Format("SQL Data Collection Service ({0})", serviceItem.InstanceName);
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            serviceInstaller.Parent = processInstaller;
            serviceInstaller.Context = new InstallContext();
            // This context parameter is the exe path registered as the service's binary.
            serviceInstaller.Context.Parameters["assemblypath"] = Path.Combine(targetFolder, ServiceExeFileName);
            serviceInstaller.Install(new Hashtable());
            FileTraceListener.WriteLineInfo("'{0}' service has been installed in '{1}'.", serviceItem.ServiceName, targetFolder);

            // Rereads the item so it shows the new registration, folder and state.
            LoadServicePrerequisites(serviceItem);
        }

        /// <summary>Stops the service when it runs and removes its registration; its folder stays.</summary>
        public void UninstallService(ServiceItem serviceItem)
        {
            // Status throws InvalidOperationException for an unregistered service; that path
            // rereads the item and returns without uninstalling.
            using (ServiceController serviceController = new ServiceController(serviceItem.ServiceName, serviceItem.MachineName))
            {
                try
                {
                    if (serviceController.Status != ServiceControllerStatus.Stopped)
                    {
                        serviceController.Stop();
                        // Without a timeout this blocks until the service reports Stopped.
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                }
                catch (InvalidOperationException)
                {
                    // Not installed.
                    LoadServicePrerequisites(serviceItem);
                    return;
                }
            }

            ServiceInstaller serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = serviceItem.ServiceName;
            serviceInstaller.Context = new InstallContext();
            // Removes the registration named by ServiceName; the service folder and its files
            // stay.
            serviceInstaller.Uninstall(null);
            FileTraceListener.WriteLineInfo("'{0}' service has been uninstalled.", serviceItem.ServiceName);

            LoadServicePrerequisites(serviceItem);
        }

        public void UninstallAllServices()
        {
            // Iterates a copy; an exception from one item leaves this method and skips the items
            // after it.
            foreach (ServiceItem serviceItem in new List<ServiceItem>(ServiceItems))
                UninstallService(serviceItem);
        }

        /// <summary>Deletes the services' folders and the program's own files under BaseFolder.</summary>
        public void DeleteAllFoldersAndFiles()
        {
            // The kit, the licenses folder and each item's folder are deleted recursively.
            List<string> folders = new List<string> { InstallFolder, Path.Combine(BaseFolder, "Licenses") };
            foreach (ServiceItem serviceItem in ServiceItems)
                folders.Add(serviceItem.ServiceFolder);
            foreach (string folder in folders)
            {
                // Empty folder entries and folders that no longer exist are skipped.
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }

            string userSettingsFile = Path.Combine(BaseFolder, UserSettings.FILE_NAME);
            if (File.Exists(userSettingsFile))
                File.Delete(userSettingsFile);
        }
    }
}
