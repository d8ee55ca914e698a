/*
 * Checks the ServiceItems that MainForm builds from the SQL Server instance names in the registry,
 * the install and uninstall of one instance's service, and the whole package set up by Mono's
 * installutil and removed by PackageInstaller.Uninstall. Each test first rewrites the instance
 * list and clears earlier services through ServiceSetup. It then builds a MainForm without showing
 * it and calls its methods from the test thread. Finally it checks the service keys under
 * LocalMachine, the files copied from MainForm.InstallFolder and the fields of each ServiceItem.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace TeltaTia.Tests
{
    public class ServiceItemsTests
    {
        /// <summary>
        /// The default instance MSSQLSERVER is named by this machine name alone; a named instance
        /// is named machine\instance.
        /// </summary>
        private static readonly string Machine = Environment.MachineName;

        /// <summary>
        /// The form is built on the UI thread but returned, so the tests call InstallService and
        /// the load methods from their own thread.
        /// </summary>
        private static MainForm NewMainForm()
        {
            MainForm form = null;
            UiThread.Run(() => form = new MainForm(false));
            return form;
        }

        [Fact]
        public void ItemsAreBuiltFromTheInstancesAndEnableServicesOnceTheKitIsThere()
        {
            TestEnvironment.NewBaseFolder();
            // The names are given as INST1, MSSQLSERVER, yet the items list the default instance
            // first.
            ServiceSetup.SetInstances("INST1", "MSSQLSERVER");
            MainForm form = NewMainForm();

            Assert.Equal(new[] { Machine, Machine + "\\INST1" }, form.ServiceItems.Select(x => x.SQLServerFullName));
            // The default instance's service takes the bare name; a named instance's service adds
            // $ and the instance name.
            Assert.Equal(new[] { "SQLDataCollectionService", "SQLDataCollectionService$INST1" }, form.ServiceItems.Select(x => x.ServiceName));
            // Before the kit is in InstallFolder, every item enables no step beyond Getting
            // Started and reports NoData.
            Assert.All(form.ServiceItems, x => Assert.Equal(DataGridMenuItemIndex.GettingStarted, x.LastEnabledRowIdx));
            Assert.All(form.ServiceItems, x => Assert.Equal("NoData", x.ServiceStatus));

            ServiceSetup.CopyKit(MainForm.InstallFolder);
            // Load subscribes to QuickLoadPrerequisitesCompleted before starting the load, so the
            // event cannot be missed, and then waits up to 15 s for it.
            ServiceSetup.Load(form, () => form.QuickLoadPrerequisites(form.ServiceItems));

            Assert.All(form.ServiceItems, x => Assert.Equal(DataGridMenuItemIndex.Services, x.LastEnabledRowIdx));
            Assert.All(form.ServiceItems, x => Assert.Equal("8733", x.ServicePort));
            Assert.All(form.ServiceItems, x => Assert.Equal(1, x.ServerID));
        }

        [Fact]
        public void InstallRegistersTheServiceWithItsConfigAndUninstallRemovesIt()
        {
            string baseFolder = TestEnvironment.NewBaseFolder();
            ServiceSetup.SetInstances("MSSQLSERVER", "INST1");
            ServiceSetup.CopyKit(MainForm.InstallFolder);
            MainForm form = NewMainForm();
            // Index 1 is INST1, since the default instance comes first.
            ServiceItem item = form.ServiceItems[1];
            string folder = Path.Combine(baseFolder, "Services", "INST1");

            // The item is installed into a folder the test picks under the base folder.
            form.InstallService(MainForm.InstallFolder, folder, item);

            Assert.True(File.Exists(Path.Combine(folder, "SQLDataCollectionService.exe")));
            string configFile = Path.Combine(folder, "SQLDataCollectionService.exe.config");
            // The service's config is the kit's .default file, copied with identical text.
            Assert.Equal(File.ReadAllText(Path.Combine(MainForm.InstallFolder, "SQLDataCollectionService.exe.config.default")), File.ReadAllText(configFile));
            using (RegistryKey key = ServiceSetup.ServiceKey("SQLDataCollectionService$INST1"))
            {
                Assert.Equal("SQL Data Collection Service (INST1)", key.GetValue("DisplayName"));
                Assert.Equal("\"" + Path.Combine(folder, "SQLDataCollectionService.exe") + "\"", key.GetValue("ImagePath"));
                // Start value 2 is the registry's automatic start type, matching the Automatic
                // startup type checked below. ImagePath is quoted so a folder with spaces still
                // resolves.
                Assert.Equal(2, key.GetValue("Start"));
                Assert.Equal("LocalSystem", key.GetValue("ObjectName"));
            }
            // Installing registers the service but does not start it.
            using (ServiceController controller = new ServiceController(item.ServiceName, Machine))
                Assert.Equal(ServiceControllerStatus.Stopped, controller.Status);
            Assert.True(item.IsInstalled);
            Assert.Equal(new object[] { folder, "Automatic", "LocalSystem", "8733", "NoConnection", "Stopped" },
                         new object[] { item.ServiceFolder, item.ServiceStartupType, item.ServiceLogonAccount, item.ServicePort, item.ServiceStatus, item.ServiceStateText });
            // Installing INST1's service leaves the default instance's service unregistered.
            Assert.False(form.ServiceItems[0].IsInstalled);
            Assert.Null(ServiceSetup.ServiceKey("SQLDataCollectionService"));

            // The installed service reads its own config and state; installing again keeps both.
            File.WriteAllText(configFile, File.ReadAllText(configFile).Replace("8733", "9100"));
            using (ServiceController controller = new ServiceController(item.ServiceName, Machine))
                controller.Start();
            // This second install runs over a started service with an edited config. Port 9100
            // must survive, and the item must read it back from the file along with the running
            // state.
            form.InstallService(MainForm.InstallFolder, folder, item);
            Assert.Contains("9100", File.ReadAllText(configFile));
            Assert.Equal(new object[] { "9100", "Working", "Running" }, new object[] { item.ServicePort, item.ServiceStatus, item.ServiceStateText });

            // Uninstalling stops the running service and removes it; its folder stays.
            form.UninstallService(item);
            Assert.Null(ServiceSetup.ServiceKey("SQLDataCollectionService$INST1"));
            Assert.Equal(new object[] { false, "NoData", folder }, new object[] { item.IsInstalled, item.ServiceStatus, item.ServiceFolder });
            Assert.True(Directory.Exists(folder));
            // A second uninstall of a service that is already gone must not throw.
            form.UninstallService(item);

            // Without the kit a service not installed enables nothing beyond Getting Started.
            Directory.Delete(MainForm.InstallFolder, true);
            // QuickLoadServicePrerequisites reloads just this item; with InstallFolder deleted,
            // the item drops back to Getting Started.
            ServiceSetup.Load(form, () => form.QuickLoadServicePrerequisites(item));
            Assert.Equal(DataGridMenuItemIndex.GettingStarted, item.LastEnabledRowIdx);
        }

        [Fact]
        public void InstallUtilWritesTargetDirAndUninstallRemovesServicesAndFolders()
        {
            // A unique folder serves as the install target, holding the program's DLLs, the admin
            // program and, under Install, the kit.
            string appFolder = Path.Combine(TestEnvironment.Root, "app-" + Guid.NewGuid().ToString("N"));
            string programFolder = Path.GetDirectoryName(TestEnvironment.ProgramPath);
            Directory.CreateDirectory(appFolder);
            // Contains rather than EndsWith also picks up any file whose name includes the admin
            // program's file name.
            foreach (string file in Directory.GetFiles(programFolder).Where(x => x.EndsWith(".dll") || x.Contains("SQLDataCollectionServiceAdmin.exe")))
                File.Copy(file, Path.Combine(appFolder, Path.GetFileName(file)));
            ServiceSetup.CopyKit(Path.Combine(appFolder, "Install"));

            // Mono's installutil, in a registry of its own.
            string registry = Path.Combine(appFolder, "registry");
            ProcessStartInfo info = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe SQLDataCollectionServiceAdmin.exe")
            {
                UseShellExecute = false, WorkingDirectory = appFolder, RedirectStandardOutput = true, RedirectStandardError = true
            };
            // MONO_REGISTRY_PATH points installutil's registry at a folder inside appFolder, so
            // its writes land apart from the registry the test process uses.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (Process process = Process.Start(info))
            {
                // Both outputs are read before waiting; combined, they become the failure message
                // if the exit code is not 0.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.True(process.ExitCode == 0, output);
            }
            // Mono keeps each key as a folder holding values.xml, under a lower-cased path. The
            // file must hold a TargetDir value equal to appFolder.
            string values = File.ReadAllText(Path.Combine(registry, "LocalMachine", "software", "enterprise software solutions", "sql data collection service", "values.xml"));
            Assert.Contains("name=\"TargetDir\"", values);
            Assert.Contains(">" + appFolder + "<", values);
            // The install also left a SQLDataCollectionService.exe.config in the kit folder.
            Assert.True(File.Exists(Path.Combine(appFolder, "Install", "SQLDataCollectionService.exe.config")));

            // Mono's installutil /u runs Install again, not Uninstall: the uninstall runs here.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MainForm.RegistryKeyPath))
                key.SetValue("TargetDir", appFolder);
            ServiceSetup.SetInstances("MSSQLSERVER", "INST2");
            MainForm form = NewMainForm();
            string otherFolder = Path.Combine(TestEnvironment.Root, "elsewhere-" + Guid.NewGuid().ToString("N"));
            // One service goes outside appFolder and one into the folder its item already names,
            // so the uninstall must find and delete both folders.
            form.InstallService(MainForm.InstallFolder, otherFolder, form.ServiceItems[0]);
            form.InstallService(MainForm.InstallFolder, form.ServiceItems[1].ServiceFolder, form.ServiceItems[1]);
            // An extra Licenses folder checks that the uninstall removes it as well.
            Directory.CreateDirectory(Path.Combine(appFolder, "Licenses"));

            // Uninstall gets an empty saved state and runs on the UI thread.
            UiThread.Run(() => new PackageInstaller().Uninstall(new Hashtable()));

            Assert.Null(ServiceSetup.ServiceKey("SQLDataCollectionService"));
            Assert.Null(ServiceSetup.ServiceKey("SQLDataCollectionService$INST2"));
            Assert.False(Directory.Exists(otherFolder));
            // Of appFolder's subfolders only the Mono registry folder remains, while top-level
            // files such as the admin program stay.
            Assert.Equal(new[] { "registry" }, Directory.GetDirectories(appFolder).Select(Path.GetFileName));
            Assert.True(File.Exists(Path.Combine(appFolder, "SQLDataCollectionServiceAdmin.exe")));
        }
    }
}
