// Stand-in for System.ServiceProcess.ServiceController, the Service Control Manager's handle on
// one Windows service. Commands change the state kept in the service's registry key (see
// ServiceRegistry) at once; no process is started. A missing service, or a command its state
// does not allow, throws InvalidOperationException as on Windows.
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceController : Component
    {
        private readonly string name;
        private readonly string machineName;

        public ServiceController(string name, string machineName)
        {
            this.name = name;
            this.machineName = machineName;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                // The status is read from the registry on every get. The library's Status is
                // cached until Refresh is called.
                using (RegistryKey key = ServiceRegistry.OpenService(name, machineName, false))
                    return GetStatus(key);
            }
        }

        public void Start()
        {
            using (RegistryKey key = ServiceRegistry.OpenService(name, machineName, true))
            {
                if (GetStatus(key) != ServiceControllerStatus.Stopped)
                    throw Refused("start", "An instance of the service is already running.");
                if (key.GetValue("Start") as int? == (int)ServiceStartMode.Disabled)
                    throw Refused("start", "The service cannot be started because it is disabled.");
                SetStatus(key, ServiceControllerStatus.Running);
            }
        }

        public void Stop()
        {
            using (RegistryKey key = ServiceRegistry.OpenService(name, machineName, true))
            {
                if (GetStatus(key) == ServiceControllerStatus.Stopped)
                    throw Refused("stop", "The service has not been started.");
                // Only this service stops. The library's Stop first stops the running services
                // that depend on it.
                SetStatus(key, ServiceControllerStatus.Stopped);
            }
        }

        public void Pause()
        {
            using (RegistryKey key = ServiceRegistry.OpenService(name, machineName, true))
            {
                // Only the state is checked. Windows also refuses a pause from a service that does
                // not accept pause and continue.
                if (GetStatus(key) != ServiceControllerStatus.Running)
                    throw Refused("pause", "The service cannot accept control messages at this time.");
                SetStatus(key, ServiceControllerStatus.Paused);
            }
        }

        public void Continue()
        {
            using (RegistryKey key = ServiceRegistry.OpenService(name, machineName, true))
            {
                if (GetStatus(key) != ServiceControllerStatus.Paused)
                    throw Refused("resume", "The service cannot accept control messages at this time.");
                SetStatus(key, ServiceControllerStatus.Running);
            }
        }

        /// <summary>Blocks until the service reports the status (at once here, as no command is pending).</summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (Status != desiredStatus)
                Thread.Sleep(250);
        }

        private static ServiceControllerStatus GetStatus(RegistryKey key)
        {
            ServiceControllerStatus status;
            return Enum.TryParse(key.GetValue(ServiceRegistry.StateValueName) as string, out status) ? status : ServiceControllerStatus.Stopped;
        }

        private static void SetStatus(RegistryKey key, ServiceControllerStatus status)
        {
            key.SetValue(ServiceRegistry.StateValueName, status.ToString());
        }

        private InvalidOperationException Refused(string command, string reason)
        {
            return new InvalidOperationException(string.Format("Cannot {0} service {1} on computer '{2}'.", command, name, machineName),
                                                 new Win32Exception(reason));
        }
    }
}
