/*
 * Holds one audit setting for each of nine logon kinds, each starting as Successful combined with
 * Failure. ToString renders all nine as name=value pairs, each led by '&', in a fixed order, so
 * the text can be appended to a query string.
 */
namespace LogonReporter
{
	public class MultiAudit
	{
		#region Fields

		public AuditType Interactive = AuditType.Successful | AuditType.Failure;
		public AuditType Network = AuditType.Successful | AuditType.Failure;
		public AuditType Batch = AuditType.Successful | AuditType.Failure;
		public AuditType Service = AuditType.Successful | AuditType.Failure;
		public AuditType Unlock = AuditType.Successful | AuditType.Failure;
		public AuditType NetworkCleartext = AuditType.Successful | AuditType.Failure;
		public AuditType NewCredentials = AuditType.Successful | AuditType.Failure;
		public AuditType RemoteInteractive = AuditType.Successful | AuditType.Failure;
		public AuditType CachedInteractive = AuditType.Successful | AuditType.Failure;

		#endregion

		public override string ToString()
		{

			// The order of names here must match the order of arguments below; each {n} takes the
			// enum's own ToString text.
			return string.Format("&Interactive={0}&Network={1}&Batch={2}&Service={3}" +
				"&Unlock={4}&NetworkCleartext={5}&NewCredentials={6}&RemoteInteractive={7}&CachedInteractive={8}",
				Interactive, Network, Batch, Service, Unlock, NetworkCleartext, NewCredentials, RemoteInteractive, CachedInteractive);

		}
	}
}
