// Part of the stand-in for the Windows Service Control Manager: where it keeps its services. A
// service is its key HKLM\SYSTEM\CurrentControlSet\Services\<name>, as on Windows; its running
// state is the stand-in's own value in that key, so it goes when the service is removed.
using Microsoft.Win32;

namespace System.ServiceProcess
{
    internal static class ServiceRegistry
    {
        public const string ServicesKeyPath = @"SYSTEM\CurrentControlSet\Services";
        public const string StateValueName = "StandInState";

        public static RegistryKey OpenService(string serviceName, string machineName, bool writable)
        {
            if (machineName != "." && !string.Equals(machineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException(string.Format("Cannot open Service Control Manager on computer '{0}'.", machineName));
            if (string.IsNullOrEmpty(serviceName))
                throw new ArgumentException("Invalid value '' for parameter 'serviceName'.");
            RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKeyPath + "\\" + serviceName, writable);
            if (key == null)
                throw new InvalidOperationException(string.Format("Service '{0}' was not found on computer '{1}'.", serviceName, machineName));
            return key;
        }
    }
}
