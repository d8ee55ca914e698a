/*
 * Reads and saves the update settings under RegistryKeyPath, keeps a BitsUpdater pointed at the
 * manifest under the update URL, runs the program's log file, and copies the kit in InstallFolder
 * over each installed service. The constructor calls LoadUpdateSettingsFromRegistry, which creates
 * Updater, and SaveUpdateSettingsToRegistry relies on that because it only repoints Updater.
 * Saving sets all three properties before raising PropertyChanged, so listeners read new values.
 * UpdateAllServices works on a snapshot of ServiceItems and logs each failure without stopping the
 * rest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;
using TeltaTia.BitsUpdate;

namespace TeltaTia
{
    /// <summary>
    /// Update settings, the self-updater and the program's log.
    /// </summary>
    public partial class MainForm : INotifyPropertyChanged
    {
        public const string UpdateManifestFileName = "UpdateManifest.xml";

        public event PropertyChangedEventHandler PropertyChanged;

        public string UpdateUrl { get; private set; }

        public bool AutomaticUpdateEnabled { get; private set; }

        /// <summary>
        /// Hour of the day (0-23) at which the services check for updates.
        /// </summary>
        public int AutomaticUpdateTime { get; private set; }

        /// <summary>
        /// The manifest file under UpdateUrl; empty while no update URL is set.
        /// </summary>
        public string UpdateManifestUrl
        {
            // Trailing slashes are trimmed before one is added, so "a/b/" and "a/b//" both give
            // "a/b/UpdateManifest.xml".
            get { return string.IsNullOrEmpty(UpdateUrl) ? string.Empty : UpdateUrl.TrimEnd('/') + "/" + UpdateManifestFileName; }
        }

        public BitsUpdater Updater { get; private set; }

        /// <summary>
        /// Null until StartLog runs, which the constructor does only when the UI is shown, so
        /// OpenLogFile relies on that path.
        /// </summary>
        public FileTraceListener fileTraceListener { get; private set; }

        public static string LogFolder
        {
            // Recomputed on each read from BaseFolder, which reads the registry, so it follows a
            // changed TargetDir.
            get { return Path.Combine(BaseFolder, "LogFiles"); }
        }

        public static string UpdateFolder
        {
            get { return Path.Combine(BaseFolder, "Updates"); }
        }

        private void StartLog()
        {
            FileTraceListener.TraceLevel = TraceLevel.Info;
            fileTraceListener = new FileTraceListener(LogFolder);
            // Ties the log file's lifetime to the form, so the file is released when the form is
            // disposed.
            this.Disposed += delegate { fileTraceListener.Dispose(); };
        }

        private void LoadUpdateSettingsFromRegistry()
        {
            // The lock is held because BaseFolder reads the same key from other code. A missing
            // key gives an empty URL, disabled updates and hour 0.
            lock (registryLock)
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath))
            {
                UpdateUrl = key == null ? string.Empty : Convert.ToString(key.GetValue("UpdateUrl", string.Empty));
                // Any non-zero DWORD counts as enabled, matching the 1 or 0 that saving writes.
                AutomaticUpdateEnabled = key != null && Convert.ToInt32(key.GetValue("AutomaticUpdateEnabled", 0)) != 0;
                AutomaticUpdateTime = key == null ? 0 : Convert.ToInt32(key.GetValue("AutomaticUpdateTime", 0));
            }
            // Created even with an empty manifest URL; saving later points it at the new one.
            Updater = new BitsUpdater(UpdateManifestUrl, UpdateFolder);
        }

        public void SaveUpdateSettingsToRegistry(string updateUrl, bool automaticUpdateEnabled, int automaticUpdateTime)
        {
            // CreateSubKey makes the key when it is missing. If a write throws, the properties
            // below keep their old values, so they never get ahead of the registry.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryKeyPath))
            {
                key.SetValue("UpdateUrl", updateUrl, RegistryValueKind.String);
                key.SetValue("AutomaticUpdateEnabled", automaticUpdateEnabled ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("AutomaticUpdateTime", automaticUpdateTime, RegistryValueKind.DWord);
            }

            UpdateUrl = updateUrl;
            AutomaticUpdateEnabled = automaticUpdateEnabled;
            AutomaticUpdateTime = automaticUpdateTime;
            // Repoints the existing updater rather than replacing it, so anything holding Updater
            // sees the new manifest.
            Updater.UpdateManifestUrl = UpdateManifestUrl;

            OnPropertyChanged("UpdateUrl");
            OnPropertyChanged("AutomaticUpdateEnabled");
            OnPropertyChanged("AutomaticUpdateTime");
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first keeps a handler removed between the check and the call
            // from causing a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void OpenLogFile()
        {
            // The path is quoted so a folder with spaces reaches notepad as one argument.
            Process.Start("notepad", "\"" + fileTraceListener.LogFilePath + "\"");
        }

        /// <summary>
        /// Updates every installed service from the kit in InstallFolder: stops it, copies the kit's
        /// files over its own (its config stays) and starts it again when it was running.
        /// </summary>
        public void UpdateAllServices()
        {
            // Enumerates a copy, so a change to ServiceItems during an update cannot break the
            // loop.
            foreach (ServiceItem serviceItem in new List<ServiceItem>(ServiceItems))
            {
                if (!serviceItem.IsInstalled)
                    continue;

                try
                {
                    UpdateService(serviceItem);
                }
                catch (Exception e)
                {
                    FileTraceListener.WriteLineException("Updating the service '{0}' failed: {1}", serviceItem.ServiceName, e);
                }
            }
        }

        private void UpdateService(ServiceItem serviceItem)
        {
            using (ServiceController serviceController = new ServiceController(serviceItem.ServiceName, serviceItem.MachineName))
            {
                // Read before stopping; only a running service is restarted, so a paused one is
                // left stopped.
                bool wasRunning = serviceController.Status == ServiceControllerStatus.Running;
                if (serviceController.Status != ServiceControllerStatus.Stopped)
                {
                    serviceController.Stop();
                    // WaitForStatus has no timeout here, so this blocks until the service has
                    // stopped.
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                }

                // Only the kit's top-level files are copied; subfolders are not.
                foreach (string file in Directory.GetFiles(InstallFolder))
                {
                    string fileName = Path.GetFileName(file);
                    // The service's config file, matched ignoring case, is skipped so its settings
                    // survive. Every other file overwrites its copy.
                    if (!string.Equals(fileName, ServiceConfigFileName, StringComparison.OrdinalIgnoreCase))
                        File.Copy(file, Path.Combine(serviceItem.ServiceFolder, fileName), true);
                }
                FileTraceListener.WriteLineInfo("'{0}' service has been updated in '{1}'.", serviceItem.ServiceName, serviceItem.ServiceFolder);

                if (wasRunning)
                {
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running);
                }
            }
        }
    }
}
