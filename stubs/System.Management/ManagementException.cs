// Stand-in for System.Management (WMI) on machines without it: the error WMI reports (invalid
// namespace, object or method not found, invalid query, timed out).
namespace System.Management
{
    public class ManagementException : SystemException
    {
        internal ManagementException(string message)
            : base(message)
        {
        }
    }
}
