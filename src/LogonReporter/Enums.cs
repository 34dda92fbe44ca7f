using System;

namespace LogonReporter
{
    /// <summary>
    /// Represents kinds of audited results.
    /// </summary>
    [Flags]
    public enum AuditType
    {
        /// <summary>
        /// These are flags, so Successful | Failure (3) means both outcomes are audited.
        /// </summary>
        None = 0,
        Successful = 1,
        Failure = 2,
    }

    /// <summary>
    /// Represents types of computers.
    /// </summary>
    [Flags]
    public enum ComputerType
    {
        /// <summary>
        /// These are flags and can be combined; the default task uses 3, which is domain
        /// controllers plus servers.
        /// </summary>
        None = 0,
        DomainController = 1,
        Server = 2,
        Workstation = 4,
    }

    /// <summary>
    /// Represents event log entry types.
    /// </summary>
    [Serializable]
    [Flags]
    public enum EventType
    {
        /// <summary>
        /// The values are single bits so that types can be combined in a filter mask.
        /// </summary>
        NONE = 0,
        EVENTLOG_ERROR_TYPE = 1,
        EVENTLOG_WARNING_TYPE = 2,
        EVENTLOG_INFORMATION_TYPE = 4,
        EVENTLOG_AUDIT_SUCCESS = 8,
        EVENTLOG_AUDIT_FAILURE = 16,
    }

    /// <summary>
    /// Represents which parts of a filter are used.
    /// </summary>
    [Serializable]
    [Flags]
    public enum FilterFlags
    {
        /// <summary>
        /// Each bit turns on one part of the filter; parts whose bit is clear are not used.
        /// </summary>
        NONE = 0,
        FILTER_USE_TIME_BEGIN = 1,
        FILTER_USE_TIME_END = 2,
        FILTER_USE_EVENT_ID = 4,
        FILTER_USE_EVENT_TYPE = 8,
        FILTER_USE_CATEGORY = 16,
        FILTER_USE_SOURCE = 32,
        FILTER_USE_USER = 64,
        FILTER_USE_COMPUTER = 128,
        FILTER_USE_STRINGS = 256,
        FILTER_USE_EVENTLOG = 512,
    }

    /// <summary>
    /// Represents logon types.
    /// </summary>
    public enum LogonType
    {
        /// <summary>
        /// These numbers match Windows logon type codes; 0, 1 and 6 have no member here.
        /// </summary>
        Interactive = 2,
        Network = 3,
        Batch = 4,
        Service = 5,
        Unlock = 7,
        NetworkCleartext = 8,
        NewCredentials = 9,
        RemoteInteractive = 10,
        CachedInteractive = 11,
        CachedRemoteInteractive = 12,
        CachedUnlock = 13,
    }
}
