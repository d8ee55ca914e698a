// Stand-in for System.ServiceProcess.ServiceStartMode: a Windows service's startup type, with the
// numbers Windows keeps as the Start value of the service's registry key.
namespace System.ServiceProcess
{
    public enum ServiceStartMode
    {
        Boot = 0,
        System = 1,
        Automatic = 2,
        Manual = 3,
        Disabled = 4
    }
}
