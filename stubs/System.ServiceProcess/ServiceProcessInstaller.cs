// Stand-in for System.ServiceProcess.ServiceProcessInstaller: holds the account that the
// ServiceInstaller below it (its Parent) registers the service with. Granting the account the
// right to log on as a service, which Windows does here, has no counterpart in the stand-in.
using System.ComponentModel;
using System.Configuration.Install;

namespace System.ServiceProcess
{
    public class ServiceProcessInstaller : ComponentInstaller
    {
        public ServiceAccount Account { get; set; } = ServiceAccount.User;
        public string Username { get; set; }
        public string Password { get; set; }

        public override void CopyFromComponent(IComponent component)
        {
        }
    }
}
