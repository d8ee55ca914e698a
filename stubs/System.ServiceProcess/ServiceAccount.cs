// Stand-in for System.ServiceProcess.ServiceAccount: the account a Windows service logs on with.
namespace System.ServiceProcess
{
    public enum ServiceAccount
    {
        LocalService = 0,
        NetworkService = 1,
        LocalSystem = 2,
        User = 3
    }
}
