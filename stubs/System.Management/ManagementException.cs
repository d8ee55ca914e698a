// Stand-in for System.Management (WMI) on machines without it: the error WMI reports (invalid
// namespace, object or method not found, invalid query, timed out).
namespace System.Management
{
    public class ManagementException : SystemException
    {
        internal ManagementException(string message)
            : this(message, ManagementStatus.Failed)
        {
        }

        internal ManagementException(string message, ManagementStatus errorCode)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public ManagementStatus ErrorCode { get; private set; }
    }

    public enum ManagementStatus
    {
        Failed = unchecked((int)0x80041001),
        Timedout = 0x40004
    }
}
