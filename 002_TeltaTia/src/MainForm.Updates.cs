using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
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
            get { return string.IsNullOrEmpty(UpdateUrl) ? string.Empty : UpdateUrl.TrimEnd('/') + "/" + UpdateManifestFileName; }
        }

        public BitsUpdater Updater { get; private set; }

        public FileTraceListener fileTraceListener { get; private set; }

        public static string LogFolder
        {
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
            this.Disposed += delegate { fileTraceListener.Dispose(); };
        }

        private void LoadUpdateSettingsFromRegistry()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath))
            {
                UpdateUrl = key == null ? string.Empty : Convert.ToString(key.GetValue("UpdateUrl", string.Empty));
                AutomaticUpdateEnabled = key != null && Convert.ToInt32(key.GetValue("AutomaticUpdateEnabled", 0)) != 0;
                AutomaticUpdateTime = key == null ? 0 : Convert.ToInt32(key.GetValue("AutomaticUpdateTime", 0));
            }
            Updater = new BitsUpdater(UpdateManifestUrl, UpdateFolder);
        }

        public void SaveUpdateSettingsToRegistry(string updateUrl, bool automaticUpdateEnabled, int automaticUpdateTime)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryKeyPath))
            {
                key.SetValue("UpdateUrl", updateUrl, RegistryValueKind.String);
                key.SetValue("AutomaticUpdateEnabled", automaticUpdateEnabled ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("AutomaticUpdateTime", automaticUpdateTime, RegistryValueKind.DWord);
            }

            UpdateUrl = updateUrl;
            AutomaticUpdateEnabled = automaticUpdateEnabled;
            AutomaticUpdateTime = automaticUpdateTime;
            Updater.UpdateManifestUrl = UpdateManifestUrl;

            OnPropertyChanged("UpdateUrl");
            OnPropertyChanged("AutomaticUpdateEnabled");
            OnPropertyChanged("AutomaticUpdateTime");
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void OpenLogFile()
        {
            Process.Start("notepad", "\"" + fileTraceListener.LogFilePath + "\"");
        }
    }
}
