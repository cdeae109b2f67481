/*
 * Makes the calling thread use another Windows account's credentials for outbound network access
 * from construction until Dispose. It uses a NEW_CREDENTIALS logon, so the local identity stays
 * unchanged. The constructor logs on and starts impersonation; Dispose reverts it and then closes
 * the logon token.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace SellaLor.Auth.Impersonation
{
    /// <summary>
    /// Acts as the given Windows account for outbound network access (LogonUser with
    /// NEW_CREDENTIALS) until disposed.
    /// </summary>
    public class UserImpersonation : IDisposable
    {
        private const int Logon32LogonNewCredentials = 9;
        private const int Logon32ProviderWinNT50 = 3;

        private IntPtr _token;
        private WindowsImpersonationContext _context;

        public UserImpersonation(string username, string domain, string password)
        {
            // If the logon fails, the last Win32 error becomes the exception and no impersonation
            // has begun.
            if (!LogonUser(username, domain, password, Logon32LogonNewCredentials, Logon32ProviderWinNT50, out _token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            _context = WindowsIdentity.Impersonate(_token);
        }

        /// <summary>
        /// Each field is cleared after it is released, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_context != null)
            {
                // Undo restores the earlier identity before the context and the token are
                // released.
                _context.Undo();
                _context.Dispose();
                _context = null;
            }
            if (_token != IntPtr.Zero)
            {
                CloseHandle(_token);
                _token = IntPtr.Zero;
            }
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
