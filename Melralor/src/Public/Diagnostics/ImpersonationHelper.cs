/*
 * Wraps the Win32 RevertToSelf call to drop any thread impersonation. It also compares the
 * environment's user name with the current Windows identity.
 */
using System;
using System.Runtime.InteropServices;

namespace Melralor.Public.Diagnostics
{
    internal static class ImpersonationHelper
    {


        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool RevertToSelf();


        /// <summary>
        ///     This is for the plugins which impersonate and then 
        ///     they forget to "unimpersonate".
        /// </summary>
        public static void StripOffImpersonationCtx()
        {
            try
            {
                // Any exception from the native call is swallowed, so callers never see a failure
                // here.
                RevertToSelf();
            }
            catch (Exception)
            {
              
            }

        }




   

        public static bool IsImperonatingCurrently()
        {
            using System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();
            string procUserName = Environment.UserDomainName + "\\" + Environment.UserName;

            if (procUserName != wi.Name)
            {
                System.Windows.MessageBox.Show(String.Format("Process Owner:[{0}] != Thread owner: [{1}] ", procUserName, wi.Name));
                return true;
            }

            return false;

        }

    }
}
