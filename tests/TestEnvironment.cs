using System;
using System.IO;
using Microsoft.Win32;

namespace TeltaTia.Tests
{
    /// <summary>
    /// Points Mono's registry at a folder of the test run and gives each test its own BaseFolder
    /// (TargetDir), as PackageInstaller would write it.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "sqldcs-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            // Mono's file dialogs keep the names last chosen in this file and offer them as the
            // name is typed; the tests answer fresh dialogs.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "mwf_config"));
        }

        public static string ProgramPath
        {
            get { return typeof(MainForm).Assembly.Location; }
        }

        /// <summary>Removes every data collection service that an earlier test registered.</summary>
        public static void RemoveServices()
        {
            using (RegistryKey services = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services"))
            {
                foreach (string name in services.GetSubKeyNames())
                {
                    if (name.StartsWith("SQLDataCollectionService", StringComparison.OrdinalIgnoreCase))
                        services.DeleteSubKeyTree(name);
                }
            }
        }

        /// <summary>A new empty BaseFolder, written as TargetDir.</summary>
        public static string NewBaseFolder()
        {
            string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MainForm.RegistryKeyPath))
                key.SetValue("TargetDir", folder);
            return folder;
        }
    }
}
