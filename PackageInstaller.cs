/*
 * Sets up the service package during install and tears it down during uninstall. Install records
 * the target directory in a machine-wide registry key, then creates a working config file from a
 * default copy when none exists. Uninstall hands off to MainForm, which removes the services and
 * then deletes the installed folders and files. Errors in the install steps are swallowed, so a
 * failed step does not stop the install. OpenExeConfiguration is a standalone helper for loading a
 * config file from a given path.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Threading;

namespace TeltaTia
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class PackageInstaller : Installer
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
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
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        #region Default Constructor
        public PackageInstaller()
        {
            this.InitializeComponent();
        }
        #endregion

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);
        }
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // The default target is the folder holding this assembly; it is used when no TargetDir
            // parameter is passed in.
            string targetDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            try {
                // Each null check guards the case where the installer runs without a context or
                // parameters, keeping the default directory.
                if ((this.Context != null) && (this.Context.Parameters != null) && this.Context.Parameters.ContainsKey("TargetDir")) {
                    targetDir = this.Context.Parameters["TargetDir"];
                }
                // CreateSubKey opens the key if it already exists, so a reinstall overwrites
                // TargetDir rather than failing.
                using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(MainForm.RegistryKeyPath))
                {
                    // Any failure here, such as lacking rights to write under LocalMachine, hits
                    // the empty catch, and the config copy below still runs with targetDir.
                    rk.SetValue("TargetDir", targetDir, Microsoft.Win32.RegistryValueKind.String);
                }
            }
            catch { 
            }
            // Copy default config file to new config
            try {
                string installDir = Path.Combine(targetDir, "Install");
                string configFile = Path.Combine(installDir, "SQLDataCollectionService.exe.config");
                // An existing config file is never overwritten; if the default file is also
                // missing, nothing is copied.
                if (!File.Exists(configFile)) {
                    string defaultConfig = Path.Combine(installDir, "SQLDataCollectionService.exe.config.default");
                    if (File.Exists(defaultConfig)) {
                        File.Copy(defaultConfig, configFile);
                    }
                }
            }
            catch {
            }
        }
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }
        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            base.OnBeforeUninstall(savedState);
        }
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            MainForm mainForm = new MainForm(false);
            mainForm.UninstallAllServices();
            // The folders and files are deleted only after the services are uninstalled and a
            // fixed 2000 ms pause has passed.
            Thread.Sleep(2000);
            mainForm.DeleteAllFoldersAndFiles();
        }

        /// <summary>
        /// Returns null if any exception is thrown while mapping or opening the file, so callers
        /// must check the result for null.
        /// </summary>
        public static System.Configuration.Configuration OpenExeConfiguration(string configFilePath)
        {
            System.Configuration.Configuration _config = null;
            try {
                // Create Map
                ExeConfigurationFileMap _configFile = new ExeConfigurationFileMap();

                // Set Config File Path
                _configFile.ExeConfigFilename = configFilePath;

                // Get configuration file
                _config = ConfigurationManager.OpenMappedExeConfiguration(_configFile, ConfigurationUserLevel.None);
            }
            catch {
                // If Exception
            }
            return _config;
        }
    }
}
