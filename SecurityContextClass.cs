/*
 * Logs a user on through the Win32 LogonUser call and returns a WindowsIdentity built on the
 * resulting token. The caller impersonates with that identity and later passes the impersonation
 * context to StopImpersonation, which undoes it and closes the handle. The token is kept in one
 * static field, so only the handle from the latest ImpersonateUser call gets closed.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace TeltaTia
{
    class SecurityContextClass
    {
        // obtains user token
        [DllImport("advapi32.dll", EntryPoint = "LogonUser")]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain,
            string lpszPassword, int dwLogonType, int dwLogonProvider,
            ref IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern bool CloseHandle(IntPtr handle);

        private const int LOGON32_LOGON_NETWORK = 3;
        private const int LOGON32_PROVIDER_DEFAULT = 0;
        static IntPtr token;

        internal static WindowsIdentity ImpersonateUser(String Username, String Password)
        {
            
            // Forwards to the three-argument overload with an empty domain string.
            return ImpersonateUser(Username, Password, "");
        }
        internal static WindowsIdentity ImpersonateUser(String Username, String Password, String Domain)
        {
            token = (new IntPtr(0));
            token = System.IntPtr.Zero;

            // On failure the Win32 error code is put into the message of an ApplicationException;
            // on success the handle stays in the static field until StopImpersonation.
            bool logonSucceeded = LogonUser(Username, Domain, Password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, ref token);

            if (logonSucceeded == false)
            {
                int errorCode = Marshal.GetLastWin32Error();
                string strError = String.Format("LogonUser failed with error code : {0}", errorCode);
                throw new System.ApplicationException(strError, null);
            }
            WindowsIdentity identity = new WindowsIdentity(token);
            return identity;
        }

        internal static void StopImpersonation(WindowsImpersonationContext impersonatedUser)
        {
            impersonatedUser.Undo();
            CloseHandle(token);
        }


    }
}
