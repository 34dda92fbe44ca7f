/*
 * Builds the event-log filters a collection run uses from a CollectConfiguration, and gathers
 * small helpers around collected events: a report table, a computer name and kind pair, a rewriter
 * that copies only wanted records into a new file, and name parsing and formatting for event
 * files. FilterFactory.BuildFilters walks the configuration table by table, and each table adds
 * Security-log filters keyed by event ID. GetLogonTypeIndex returns, for an event ID and type, the
 * insertion-string position holding the logon type. These are the same positions those filters
 * test, so rules can read the value back.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip;

using EllaVanLib.HTML;
using RepositoryLib;
using System.Runtime.CompilerServices;

namespace LogonReporter
{
    #region Helper Classes


    /// <summary>
    /// Has no instance state, and every call to BuildFilters creates new Filter objects, so the
    /// caller owns the returned list and may change it.
    /// </summary>
    sealed class FilterFactory
    {
        /// <summary>
        /// The result follows the table order below: logon filters by logon type, then logoff
        /// filters, then the single-flag pairs, then password change and reset. An all-zero
        /// configuration yields an empty list. GetFiltersSuccess appends its four ID-only filters
        /// for every logon type with success auditing, so enabling success for two logon types puts
        /// two copies of each of those four in the list.
        /// </summary>
        public static List<Filter> BuildFilters(CollectConfiguration config)
        {
            List<Filter> filters = new List<Filter>();

            // Table 1
            filters.AddRange(GetFilters(config.Logon.Interactive, LogonType.Interactive));
            filters.AddRange(GetFilters(config.Logon.Network, LogonType.Network));
            filters.AddRange(GetFilters(config.Logon.Batch, LogonType.Batch));
            filters.AddRange(GetFilters(config.Logon.Service, LogonType.Service));
            filters.AddRange(GetFilters(config.Logon.Unlock, LogonType.Unlock));
            filters.AddRange(GetFilters(config.Logon.NetworkCleartext, LogonType.NetworkCleartext));
            filters.AddRange(GetFilters(config.Logon.NewCredentials, LogonType.NewCredentials));
            filters.AddRange(GetFilters(config.Logon.RemoteInteractive, LogonType.RemoteInteractive));
            filters.AddRange(GetFilters(config.Logon.CachedInteractive, LogonType.CachedInteractive));

            // Table 2
            filters.AddRange(GetLogoffFilters(config.Logoff.Interactive, LogonType.Interactive));
            filters.AddRange(GetLogoffFilters(config.Logoff.Network, LogonType.Network));
            filters.AddRange(GetLogoffFilters(config.Logoff.Batch, LogonType.Batch));
            filters.AddRange(GetLogoffFilters(config.Logoff.Service, LogonType.Service));
            filters.AddRange(GetLogoffFilters(config.Logoff.Unlock, LogonType.Unlock));
            filters.AddRange(GetLogoffFilters(config.Logoff.NetworkCleartext, LogonType.NetworkCleartext));
            filters.AddRange(GetLogoffFilters(config.Logoff.NewCredentials, LogonType.NewCredentials));
            filters.AddRange(GetLogoffFilters(config.Logoff.RemoteInteractive, LogonType.RemoteInteractive));
            filters.AddRange(GetLogoffFilters(config.Logoff.CachedInteractive, LogonType.CachedInteractive));

            // Table 3
            if (config.LogoffUserInitiated)
            {
                // Each flag adds a pair of IDs, one three-digit and one four-digit, with no type
                // or string condition. Their EventType stays 0 until RemoveIncorrectEventTypes
                // sets it to audit success.
                filters.Add(GetFilter(551));
                filters.Add(GetFilter(4647));
            }

            // Table 4
            if (config.LockedOut)
            {
                filters.Add(GetFilter(644));
                filters.Add(GetFilter(4740));
            }

            // Table 5
            if (config.Unlocked)
            {
                filters.Add(GetFilter(671));
                filters.Add(GetFilter(4767));
            }

            // Table 6
            if (config.ChangePassword != 0)
            {
                // Unlike the logon tables, the configured audit type goes straight onto both
                // filters. A value with both bits set gives one filter per ID whose EventType mask
                // holds both success and failure.
                Filter filter1 = GetFilter(627);
                Filter filter2 = GetFilter(4723);
                SetEventTypeParameter(ref filter1, config.ChangePassword);
                SetEventTypeParameter(ref filter2, config.ChangePassword);
                filters.Add(filter1);
                filters.Add(filter2);
            }

            // Table 7
            if (config.ResetPassword != 0)
            {
                Filter filter1 = GetFilter(628);
                Filter filter2 = GetFilter(4724);
                SetEventTypeParameter(ref filter1, config.ResetPassword);
                SetEventTypeParameter(ref filter2, config.ResetPassword);
                filters.Add(filter1);
                filters.Add(filter2);
            }

            // Any filter with Event Type = 0 gets Event Type = Success
            RemoveIncorrectEventTypes(filters);

            return filters;
        }


        #region Helpers


        /// <summary>
        /// Create filter with specified EventID, Log Name fields and FILTER_USE_EVENT_ID | FILTER_USE_EVENTLOG
        /// </summary>
        /// <param name="eventID"></param>
        /// <returns></returns>
        private static Filter GetFilter(int eventID)
        {
            // Every filter here starts from this method, so each targets the "Security" log and
            // matches on event ID. Callers add type and string conditions on top.
            Filter filter = new Filter();
            filter.EventID = eventID;
            filter.EventLog = "Security";
            filter.Flags = FilterFlags.FILTER_USE_EVENT_ID | FilterFlags.FILTER_USE_EVENTLOG;
            return filter;
        }


        /// <summary>
        /// Adds to filter FILTER_USE_TYPE flag and appropriate Event Type(EVENTLOG_AUDIT_SUCCESS and/or EVENTLOG_AUDIT_FAILURE)
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="auditType"></param>
        private static void SetEventTypeParameter(ref Filter filter, AuditType auditType)
        {
            // The flag is set even when auditType has neither bit, which leaves EventType
            // unchanged. Bits are ORed into the existing EventType, so repeated calls accumulate.
            filter.Flags |= FilterFlags.FILTER_USE_EVENT_TYPE;
            if ((auditType & AuditType.Successful) == AuditType.Successful)
                filter.EventType |= EventType.EVENTLOG_AUDIT_SUCCESS;
            if ((auditType & AuditType.Failure) == AuditType.Failure)
                filter.EventType |= EventType.EVENTLOG_AUDIT_FAILURE;
        }


        /// <summary>
        /// A zero audit type returns an empty list. With both bits set, the success filters come
        /// first and the failure filters after them.
        /// </summary>
        private static List<Filter> GetFilters(AuditType type, LogonType logonType)
        {
            List<Filter> filters = new List<Filter>();
            if (type != 0)
            {
                if ((type & AuditType.Successful) == AuditType.Successful)
                    filters.AddRange(GetFiltersSuccess(logonType));
                if ((type & AuditType.Failure) == AuditType.Failure)
                    filters.AddRange(GetFiltersFailed(logonType));
            }
            return filters;
        }


        /// <summary>
        /// Gets filters where audit type equals "Successful Events"
        /// </summary>
        /// <param name="logonType"></param>
        /// <returns></returns>
        private static List<Filter> GetFiltersSuccess(LogonType logonType)
        {
            List<Filter> filters = new List<Filter>();

            // The condition compares the logon type's numeric value as text, not the enum member's
            // name.
            string str = ((int)logonType).ToString();

            // The string position depends on the ID: 4 for the first two and 9 for 4624. The
            // success branch of GetLogonTypeIndex returns these same positions.
            Filter filter = GetFilter(528);
            filter.InsersionStrings.Add(new InsertionString(str, 4));
            filters.Add(filter);

            filter = GetFilter(540);
            filter.InsersionStrings.Add(new InsertionString(str, 4));
            filters.Add(filter);

            filter = GetFilter(4624);
            filter.InsersionStrings.Add(new InsertionString(str, 9));
            filters.Add(filter);


            // This loop runs before the ID-only filters are appended. Those therefore keep
            // EventType 0 and carry only the event ID and log flags.
            foreach (Filter filter1 in filters)
            {
                filter1.EventType = EventType.EVENTLOG_AUDIT_SUCCESS;
                filter1.Flags |= FilterFlags.FILTER_USE_EVENT_TYPE;
                filter1.Flags |= FilterFlags.FILTER_USE_STRINGS;
            }

            // some additional filters that do not present in categories in configuration
            filters.AddRange(GetFiltersProbablySuccess());

            return filters;
        }

        /// <summary>
        /// Takes no logon type, so these four filters match their IDs whatever the logon type and
        /// carry no string or type condition.
        /// </summary>
        private static List<Filter> GetFiltersProbablySuccess()
        {
            List<Filter> filters = new List<Filter>();
            Filter filter;

            filter = GetFilter(682);
            filters.Add(filter);

            filter = GetFilter(683);
            filters.Add(filter);

            filter = GetFilter(4778);
            filters.Add(filter);

            filter = GetFilter(4779);
            filters.Add(filter);

            return filters;
        }

        /// <summary>
        /// Gets filters where audit type equals "Failed Events"
        /// </summary>
        /// <param name="logonType"></param>
        /// <returns></returns>
        private static List<Filter> GetFiltersFailed(LogonType logonType)
        {
            List<Filter> filters = new List<Filter>();

            string str = ((int)logonType).ToString();

            // Every three-digit failure ID here tests position 3, while 4625 tests 11.
            // GetLogonTypeIndex returns 3 for any failure-typed ID except 4625, which covers all
            // of these.
            Filter filter = GetFilter(529);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);

            filter = GetFilter(530);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);

            filter = GetFilter(531);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);

            filter = GetFilter(532);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);

            filter = GetFilter(533);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);

            filter = GetFilter(534);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);

            filter = GetFilter(535);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);

            filter = GetFilter(536);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);

            filter = GetFilter(537);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);

            filter = GetFilter(539);
            filter.InsersionStrings.Add(new InsertionString(str, 3));
            filters.Add(filter);


            filter = GetFilter(4625);
            filter.InsersionStrings.Add(new InsertionString(str, 11));
            filters.Add(filter);


            foreach (Filter filter1 in filters)
            {
                filter1.EventType = EventType.EVENTLOG_AUDIT_FAILURE;
                filter1.Flags |= FilterFlags.FILTER_USE_EVENT_TYPE;
                filter1.Flags |= FilterFlags.FILTER_USE_STRINGS;
            }

            return filters;
        }


        /// <summary>
        /// Only an exact Successful value yields filters; Failure or Successful|Failure returns an
        /// empty list. These filters set the strings flag but not the event-type flag, and their
        /// EventType stays 0 until RemoveIncorrectEventTypes runs.
        /// </summary>
        private static List<Filter> GetLogoffFilters(AuditType auditType, LogonType logonType)
        {
            List<Filter> filters = new List<Filter>();

            if (auditType == AuditType.Successful)
            {
                string str = ((int)logonType).ToString();

                // old
                Filter filter = GetFilter(538);
                filter.InsersionStrings.Add(new InsertionString(str, 4));
                filter.Flags |= FilterFlags.FILTER_USE_STRINGS;
                filters.Add(filter);

                // new
                filter = GetFilter(4634);
                // Position 5 here and position 4 for 538 match the success cases in
                // GetLogonTypeIndex.
                filter.InsersionStrings.Add(new InsertionString(str, 5));
                filter.Flags |= FilterFlags.FILTER_USE_STRINGS;
                filters.Add(filter);
            }
            return filters;
        }


        /// <summary>
        /// Changes the filters in place and leaves Flags alone, so a filter without
        /// FILTER_USE_EVENT_TYPE gets a success EventType but no flag for it. It runs last in
        /// BuildFilters, so it only touches filters that every earlier step left at 0.
        /// </summary>
        private static void RemoveIncorrectEventTypes(IEnumerable<Filter> filters)
        {
            // Any filter with Event Type = 0 gets Event Type = Success
            foreach (Filter filter in filters)
            {
                if (filter.EventType == 0)
                {
                    filter.EventType = EventType.EVENTLOG_AUDIT_SUCCESS;
                }
            }
        }

        #endregion // Helpers



        #region GetLogonTypeIndex (for rules)


        /// <summary>
        /// Gets the index of the insertion string that holds the logon type, or -1
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="eventType"></param>
        /// <returns></returns>
        public static int GetLogonTypeIndex(uint eventID, ushort eventType)
        {
            // These IDs return -1 before eventType is looked at. For example, (627, success) gives
            // -1 even though BuildFilters can constrain 627 by type.
            switch (eventID)
            {
                case 4724:
                case 628:
                case 551:
                case 644:
                case 4760:
                case 4647:
                case 671:
                case 627:
                case 4723:
                case 4767:
                    return -1;
            }

            // Only the audit success and audit failure types carry an index. Any other value,
            // including a mask with both bits set, returns -1.
            switch (eventType)
            {
                // For example, (4624, success) returns 9, the index GetFiltersSuccess uses. (682,
                // success) returns -1 because that filter has no string condition.
                case (ushort)EventType.EVENTLOG_AUDIT_SUCCESS:
                    switch (eventID)
                    {
                        case 528:
                        case 540:
                        case 538:
                            return 4;
                        case 4624:
                            return 9;
                        case 4634:
                            return 5;
                        default:
                            return -1;
                    }
                case (ushort)EventType.EVENTLOG_AUDIT_FAILURE:
                    // For example, (529, failure) returns 3 and (4625, failure) returns 11. Any
                    // other failure-typed ID not excluded above also gets 3.
                    if (eventID == 4625)
                        return 11;
                    else
                        return 3;

                default:
                    return -1;
            }
        }


        #endregion
    }


    /// <summary>
    /// Builds its table text once, in the constructor. Later changes to the collection do not show
    /// in GetTitle or ToString, which both return that same stored string.
    /// </summary>
    sealed class EventReport
    {
        private string summaryTable;
        private string[] columnHeaders;
        private ICollection<LogonReporter.EventProcessing.NLREventRecord> events;

        public EventReport(ICollection<LogonReporter.EventProcessing.NLREventRecord> events)
        {
            this.events = events;
            // In the order GetEventRowData fills the cells.
            columnHeaders = new string[] { "Computer", "User", "Date", "Target computer", "Logon type", "Description" };
            // Must run after events and columnHeaders are assigned, because the table is built
            // from both.
            summaryTable = getSummaryTableContent();
        }

        #region ToString


        public string GetTitle()
        {
            return summaryTable;
        }

        string[] GetEventRowData(LogonReporter.EventProcessing.NLREventRecord record)
        {
            string dateStr;
            {
                // The stored value is converted by Repository.DWORDToTime and then to local time.
                // ToString with no format uses the current culture, so the text depends on the
                // machine's settings.
                DateTime generated = Repository.DWORDToTime(record.TimeGenereted);

                // Convert logs to local time when put into reports
                DateTime localTime = generated.ToLocalTime();

                dateStr = localTime.ToString();
            }

            // The cell order must match columnHeaders. Values pass through unchanged, nulls
            // included.
            return new string[] { record.Computer, record.User, dateStr, record.TargetComputer, record.LogonLogoffType, record.Description };
        }

        private string getSummaryTableContent()
        {
            string table = String.Empty;

            // An empty collection gives String.Empty rather than a table with only headers, so an
            // empty report has an empty title and ToString.
            if (events.Count > 0)
            {
                Table tblSummary = new Table(columnHeaders);

                foreach (LogonReporter.EventProcessing.NLREventRecord rec in events)
                    tblSummary.AddRow(GetEventRowData(rec));

                table = tblSummary.ToString();
            }

            return table;
        }


        /// <summary>
        /// Equals is not overridden, so hashing stays reference-based.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return summaryTable;
        }


        #endregion
    }



    /// <summary>
    /// Name is never null or empty after construction. The constructor throws
    /// NullReferenceException in either case, and both fields are readonly.
    /// </summary>
    sealed class ComputerEntry
    {
        public readonly ComputerType Kind;
        public readonly string Name = String.Empty;

        public ComputerEntry(string name, ComputerType type)
        {
            if (String.IsNullOrEmpty(name))
                throw new NullReferenceException();

            Name = name;
            Kind = type;
        }
    }


    /// <summary>
    /// Copies an event file, writing only records that pass both the omit check and the analyzer
    /// match. With an empty omit list every record passes the omit check.
    /// </summary>
    sealed class FilteringEventRewriter : LogonReporter.EventFilesProcessing.EventRewriter
    {
        /// <summary>
        /// Both are set once in the constructor. The analyzer is built from the configuration
        /// passed in.
        /// </summary>
        private LogonReporter.EventAnalyzing.EventAnalyzer analyzer;
        private LogonReporter.EventProcessing.IEventOmiter omiter;

        public FilteringEventRewriter(CollectConfiguration configuration, LogonReporter.EventProcessing.IEventOmiter eventOmiter)
        {
            analyzer = new LogonReporter.EventAnalyzing.EventAnalyzer(configuration);
            omiter = eventOmiter;
        }

        /// <summary>
        /// The target file sits in the source directory and always takes the .ics extension. For
        /// example, a source "C:\logs\A.ics" becomes "C:\logs\A_&lt;suffix&gt;.ics".
        /// </summary>
        protected override string CreateTargetFileName(string sourceFilePath)
        {
            string directory = Path.GetDirectoryName(sourceFilePath);
            string sourceFileName = Path.GetFileNameWithoutExtension(sourceFilePath);

            // If the source path has no directory part, GetDirectoryName returns an empty string
            // and the result is just the new file name. The suffix comes from a fixed
            // StringDecoder lookup.
            string targetFileName = String.Format("{0}_{1}.ics", sourceFileName, StringDecoder.LookupString(732153539));
            return Path.Combine(directory, targetFileName);
        }

        public override void ProcessEventRecord(string eventRecordString)
        {
            // Every record is parsed, whether or not it gets written. The output is the original
            // string rather than the parsed record, so written records keep the source text
            // exactly.
            LogonReporter.EventProcessing.NLREventRecord record = LogonReporter.EventProcessing.NLREventRecord.Parse(eventRecordString);

            // The analyzer is only consulted after the omit check accepts the record, so records
            // rejected by the omit check are never analyzed.
            if (omiter.IsOmitListEmpty() || omiter.IsRecordFit(record))
            {
                if (analyzer.IsRecordMatch(record))
                    WriteEventRecord(eventRecordString);
            }
        }
    }


    /// <summary>
    /// The fields are public and writable. Apart from FilePath, the constructor fills them from the
    /// file name alone through Repository.ParseEventFileName, without reading the file.
    /// </summary>
    sealed class EventFileInfo
    {
        public string FilePath;
        public string Computer;
        public string Category;
        public System.DateTime StartTime;
        public System.DateTime EndTime;
        public uint FirstSequence;
        public uint LastSequence;


        public EventFileInfo(string filePath)
        {
            FilePath = filePath;
            // Only the name part is parsed, so the directory has no effect on the fields.
            string fileName = System.IO.Path.GetFileName(filePath);
            Repository.ParseEventFileName(fileName, out Computer, out Category, out FirstSequence,
                out StartTime, out LastSequence, out EndTime);
        }

        public static string FormatFileName(string computerName, string domain, uint firstEventID, DateTime startDate, uint lastEventID, DateTime finishDate)
        {
            // For example, ("PC1", "CORP", 10, start, 20, end) gives "ICPC1_CORP_10_s_20_e.ics",
            // where s and e are the Repository.TimeToDWORD values. The parts are not escaped, so
            // an underscore inside a name adds an extra field.
            return string.Format("IC{0}_{1}_{2}_{3}_{4}_{5}.ics", computerName, domain, firstEventID, Repository.TimeToDWORD(startDate), lastEventID, Repository.TimeToDWORD(finishDate));
        }

        /// <summary>
        /// Orders by EndTime alone, earliest first under List.Sort. Files with equal end times
        /// compare as equal, and a null entry throws.
        /// </summary>
        public sealed class EventFileTimeComparer : IComparer<EventFileInfo>
        {
            public int Compare(EventFileInfo x, EventFileInfo y)
            {
                return x.EndTime.CompareTo(y.EndTime);
            }
        }
    }


    #endregion
}
