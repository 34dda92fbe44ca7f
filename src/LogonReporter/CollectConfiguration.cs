/*
 * Holds the collection settings: which logon and logoff kinds to audit, and the on/off or
 * success/failure choices for user-initiated logoffs, lockouts, unlocks and password changes and
 * resets. The constructor narrows network, batch and service logon and logoff auditing to
 * failures. ToString renders each setting as a label followed by its value.
 */
using System.Text;

namespace LogonReporter
{
    public class CollectConfiguration
    {
        public MultiAudit Logon = new MultiAudit();
        public MultiAudit Logoff = new MultiAudit();
        public bool LogoffUserInitiated = true;
        public bool LockedOut = true;
        public bool Unlocked = true;
        /// <summary>
        /// Both flags are combined, so by default password changes and resets are audited on
        /// success and on failure.
        /// </summary>
        public AuditType ChangePassword = AuditType.Successful | AuditType.Failure;
        public AuditType ResetPassword = AuditType.Successful | AuditType.Failure;

        /// <summary>
        /// Network, batch and service logons and logoffs default to failures only. Other MultiAudit
        /// members keep their own defaults.
        /// </summary>
        public CollectConfiguration()
        {
            Logon.Network = Logon.Batch = Logon.Service = AuditType.Failure;
            Logoff.Network = Logoff.Batch = Logoff.Service = AuditType.Failure;
        }

        /// <summary>
        /// Each label is appended without a line break and its value with AppendLine, so every
        /// setting takes one line. Logon and Logoff expand through MultiAudit.ToString.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(StringDecoder.LookupString(732142406));
            sb.AppendLine(Logon.ToString());
            sb.Append(StringDecoder.LookupString(732142388));
            sb.AppendLine(Logoff.ToString());
            sb.Append("LogoffUserInitiated = ");
            sb.AppendLine(LogoffUserInitiated.ToString());
            sb.Append(StringDecoder.LookupString(732142373));
            sb.AppendLine(LockedOut.ToString());
            sb.Append(StringDecoder.LookupString(732142359));
            sb.AppendLine(Unlocked.ToString());
            sb.Append(StringDecoder.LookupString(732142342));
            sb.AppendLine(ChangePassword.ToString());
            sb.Append(StringDecoder.LookupString(732142591));
            sb.AppendLine(ResetPassword.ToString());
            return sb.ToString();
        }
    }
}
