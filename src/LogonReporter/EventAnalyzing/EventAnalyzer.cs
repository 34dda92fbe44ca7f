/*
 * Decides whether an event record, given parsed or as raw text, matches any of the filters built
 * from the collect configuration. A filter must match the event ID and the event type bits, and
 * records of type 0 must also match on audit keywords. For events whose logon type sits in an
 * insertion string, that string's exact text must match as well. The first filter that passes
 * every check makes the record match.
 */
using System;
using System.Collections.Generic;
using LogonReporter.EventProcessing;


namespace LogonReporter.EventAnalyzing
{
    public class EventAnalyzer
    {
        /// <summary>
        /// Masks for keyword bits 52 and 53, checked only for records whose EventType is 0.
        /// </summary>
        const ulong AuditFailureKeyword = 0x10000000000000;
        const ulong AuditSuccessKeyword = 0x20000000000000;

        List<Filter> _filters = new List<Filter>();

        public EventAnalyzer(CollectConfiguration collectConfig)
        {
            _filters = FilterFactory.BuildFilters(collectConfig);
        }

        public bool IsRecordMatch(NLREventRecord record)
        {
            bool keywordMismatch;
            foreach (Filter filter in _filters)
            {
                // All of the record's type bits must be set in the filter's type; a record type of
                // 0 always passes here and is checked by keywords below.
                if (filter.EventID != record.EventID ||
                    ((ushort)filter.EventType & record.EventType) != record.EventType) continue;

                if (record.EventType == 0)
                {
                    keywordMismatch = true;
                    if (((filter.EventType & EventType.EVENTLOG_AUDIT_FAILURE) == EventType.EVENTLOG_AUDIT_FAILURE) && ((record.Keywords & AuditFailureKeyword) == AuditFailureKeyword))
                        keywordMismatch = false;
                    if (((filter.EventType & EventType.EVENTLOG_AUDIT_SUCCESS) == EventType.EVENTLOG_AUDIT_SUCCESS) && ((record.Keywords & AuditSuccessKeyword) == AuditSuccessKeyword))
                        keywordMismatch = false;
                    if (keywordMismatch) continue;
                }

                // pos is a 1-based insertion string index, hence Strings[pos - 1], and a negative
                // value makes the filter match at once. Example: pos 9 compares Strings[8]
                // case-sensitively with the filter string of Index 9, and a mismatch moves on to
                // the next filter.
                int pos = FilterFactory.GetLogonTypeIndex(record.EventID, record.EventType);

                if (pos > -1)
                {
                    foreach (InsertionString insertionString in filter.InsersionStrings)
                    {
                        if (pos == insertionString.Index)
                        {
                            if (record.Strings[pos - 1].Equals(insertionString.String))
                                return true;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsRecordMatch(string eventString)
        {
            NLREventRecord record = NLREventRecord.Parse(eventString);
            return IsRecordMatch(record);
        }
    }
}
