// Stand-in for System.ServiceProcess.ServiceInstaller: registers a Windows service and removes
// it, writing and deleting its key HKLM\SYSTEM\CurrentControlSet\Services\<name> with the values
// Windows keeps there. The program is the "assemblypath" parameter of the Context; the logon
// account comes from the ServiceProcessInstaller that is its Parent. A new service is Stopped.
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceInstaller : ComponentInstaller
    {
        public string ServiceName { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public ServiceStartMode StartType { get; set; } = ServiceStartMode.Manual;

        public override void Install(IDictionary stateSaver)
        {
            ServiceProcessInstaller processInstaller = Parent as ServiceProcessInstaller;
            if (processInstaller == null)
                throw new InvalidOperationException("Installation failed: the ServiceInstaller has no ServiceProcessInstaller as its Parent.");
            string assemblyPath = Context == null ? null : Context.Parameters["assemblypath"];
            if (string.IsNullOrEmpty(assemblyPath))
                throw new InvalidOperationException("Installation failed: the assemblypath parameter is missing.");
            base.Install(stateSaver);

            string keyPath = ServiceRegistry.ServicesKeyPath + "\\" + ServiceName;
            using (RegistryKey existing = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (existing != null)
                    throw new Win32Exception(1073, "The specified service already exists.");
            }
            // The Type and ErrorControl values that Windows also writes into a service's key are
            // not written here.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue("DisplayName", string.IsNullOrEmpty(DisplayName) ? ServiceName : DisplayName);
                key.SetValue("ImagePath", "\"" + assemblyPath + "\"", RegistryValueKind.ExpandString);
                key.SetValue("Start", (int)StartType, RegistryValueKind.DWord);
                key.SetValue("ObjectName", ObjectName(processInstaller));
                key.SetValue(ServiceRegistry.StateValueName, ServiceControllerStatus.Stopped.ToString());
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            string keyPath = ServiceRegistry.ServicesKeyPath + "\\" + ServiceName;
            using (RegistryKey existing = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (existing == null)
                    throw new Win32Exception(1060, "The specified service does not exist as an installed service.");
            }
            Registry.LocalMachine.DeleteSubKeyTree(keyPath);
        }

        /// <summary>
        /// This copies nothing. The library's version takes the service name from the ServiceBase
        /// it is given.
        /// </summary>
        public override void CopyFromComponent(IComponent component)
        {
        }

        /// <summary>The ObjectName Windows writes for the account.</summary>
        private static string ObjectName(ServiceProcessInstaller processInstaller)
        {
            switch (processInstaller.Account)
            {
                case ServiceAccount.LocalService:
                    return @"NT AUTHORITY\LocalService";
                case ServiceAccount.NetworkService:
                    return @"NT AUTHORITY\NetworkService";
                case ServiceAccount.LocalSystem:
                    return "LocalSystem";
                default:
                    return processInstaller.Username ?? string.Empty;
            }
        }
    }
}
