/*
 * Wraps the Windows logon and impersonation calls so code can run under another account's token.
 * The caller calls Logon to fill the token handle, Impersonate to switch the thread's identity to
 * it, Revert to switch back, and Dispose to close the handle.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace GARLAVEX.Platform
{
    #region ImpersonationContext Class
    public class ImpersonationContext : IDisposable
    {
        #region Public Methods

        #region LogonUser - For C#
        /// <summary>
        /// LogonUser writes the new token into the ref argument; Logon passes the _tokenHandle
        /// field so the handle is stored directly on the instance.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern bool LogonUser
        (
           string lpszUsername,
           string lpszDomain,
           string lpszPassword,
           int dwLogonType,
           int dwLogonProvider,
           ref IntPtr phToken
        );
        #endregion
        #region CloseHandle - For C#
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);
        #endregion
        #region GetLastError - For C#
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetLastError();
        #endregion

        #endregion
        #region Public Properties
        /// <summary>
        /// Token from LogonUser, or IntPtr.Zero when none is held. Dispose closes whatever handle
        /// is here.
        /// </summary>
        private IntPtr _tokenHandle;
        private WindowsImpersonationContext _impersonatedUser;
        /// <summary>
        /// The setter lets a caller supply a token obtained elsewhere, which Dispose will then
        /// close.
        /// </summary>
        public IntPtr TokenHandle {
            get { return _tokenHandle; }
            set { _tokenHandle = value; }
        }
        #endregion

        #region Constructor
        public ImpersonationContext() 
        {
            // Initialize
            _tokenHandle=IntPtr.Zero;
            _impersonatedUser=null;
        }
        #endregion
        #region Implementation
        /// <summary>
        /// Returns LogonUser's result. Any exception from the native call is also reported as
        /// false, and on failure the token handle is not used. Logon provider 0 is
        /// LOGON32_PROVIDER_DEFAULT.
        /// </summary>
        public bool Logon(string user, string domain, string password)
        {
            // Call LogonUser to obtain a handle to an access token.
            bool bResult=false;
            try {
                bResult = ImpersonationContext.LogonUser(
                    user,                   /* Username     */
                    domain,                 /* domain       */
                    password, 
                    8,                      /* decimal of 8 = LOGON32_LOGON_NETWORK_CLEARTEXT to support trusted domain users */
                    0, 
                    ref _tokenHandle);      /* Result       */
            }
            catch {
                // just return false
                bResult=false;
            }
            return bResult;
        }
        /// <summary>
        /// Requires a valid token from Logon or TokenHandle, since WindowsIdentity is built from
        /// _tokenHandle. The resulting impersonation context is kept for Revert.
        /// </summary>
        public void Impersonate()
        {
            WindowsIdentity _impersonationUserIdentity=new WindowsIdentity(_tokenHandle);
            WindowsPrincipal operatorPrincipal=new WindowsPrincipal(_impersonationUserIdentity);
            _impersonatedUser=_impersonationUserIdentity.Impersonate();
        }
        /// <summary>
        /// Must follow Impersonate: it undoes the saved context and clears it, so a second call
        /// without a new Impersonate has no context to undo.
        /// </summary>
        public void Revert()
        {
            _impersonatedUser.Undo();
            _impersonatedUser=null;
        }
        /// <summary>
        /// Closes only the token handle and does not call Revert, so an active impersonation should
        /// be reverted before disposing.
        /// </summary>
        public void Dispose()
        {
            // Close the token when the object is destroyed.
            if(_tokenHandle!= IntPtr.Zero) 
            {
                ImpersonationContext.CloseHandle(_tokenHandle);
                // Resetting to IntPtr.Zero makes repeated Dispose calls skip CloseHandle.
                _tokenHandle=IntPtr.Zero;
            }
        }
        #endregion
    }
    #endregion
}
