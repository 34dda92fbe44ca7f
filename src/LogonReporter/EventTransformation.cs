using System;
using System.Security.Principal;

namespace LogonReporter
{
    public static class EventTransformation
    {
        /// <summary>
        /// The account name of a SID, or the SID itself when it cannot be translated.
        /// </summary>
        public static string ResolveSid(string sid)
        {
            try
            {
                return new SecurityIdentifier(sid).Translate(typeof(NTAccount)).Value;
            }
            catch (Exception)
            {
                return sid;
            }
        }
    }
}
