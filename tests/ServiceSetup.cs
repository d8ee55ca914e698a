using System;
using System.IO;
using System.Threading;
using Xunit;
using Microsoft.Win32;

namespace TeltaTia.Tests
{
    /// <summary>The machine's SQL Server instances, the install kit and the services' registry keys, for tests.</summary>
    public static class ServiceSetup
    {
        public const string ServicesKeyPath = @"SYSTEM\CurrentControlSet\Services";

        /// <summary>Makes the given SQL Server instances the machine's only ones, with no data collection service registered.</summary>
        public static void SetInstances(params string[] instanceNames)
        {
            const string instancesKeyPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
            Registry.LocalMachine.DeleteSubKeyTree(instancesKeyPath, false);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(instancesKeyPath))
            {
                foreach (string instanceName in instanceNames)
                    key.SetValue(instanceName, "MSSQL15." + instanceName);
            }
            TestEnvironment.RemoveServices();
        }

        public static void CopyKit(string folder)
        {
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(TestEnvironment.ProgramPath), "Install")))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
        }

        /// <summary>Runs start and waits until the form raises QuickLoadPrerequisitesCompleted.</summary>
        public static void Load(MainForm form, Action start)
        {
            ManualResetEvent loaded = new ManualResetEvent(false);
            WaitCallback onLoaded = state => loaded.Set();
            form.QuickLoadPrerequisitesCompleted += onLoaded;
            start();
            Assert.True(loaded.WaitOne(15000), "QuickLoadPrerequisitesCompleted was not raised.");
            form.QuickLoadPrerequisitesCompleted -= onLoaded;
        }

        public static RegistryKey ServiceKey(string serviceName)
        {
            return Registry.LocalMachine.OpenSubKey(ServicesKeyPath + "\\" + serviceName);
        }
    }
}
