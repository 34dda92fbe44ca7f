/*
 * Turns Filter objects into entries of an EventCollectorLib Filters set. Each filter becomes an
 * including filter with its fields copied, and each distinct event log name is added once as a
 * log. Then filtering is switched on and everything is committed in a single call.
 */
using System;
using System.Collections.Generic;
using EventCollectorLib;



namespace LogonReporter
{
    public static class FilterConverter
    {
        public static void ConvertFiltersToNative(IEnumerable<Filter> sourceFilters, Filters targetFilters)
        {
            List<string> logNames = new List<string>();
            foreach (Filter f in sourceFilters)
            {
                // Names are kept in the order first seen and compared as exact, case-sensitive
                // strings; a null name is also added once.
                if (!logNames.Contains(f.EventLog))
                    logNames.Add(f.EventLog);
                AddFilterToNativeGroup(f, targetFilters);
            }

            foreach (string sLog in logNames)
            {
                EventLog eventLog = targetFilters.AddLog();
                eventLog.Name = sLog;
            }
            targetFilters.UseFilter = true;
            targetFilters.Commit();
        }
        private static void AddFilterToNativeGroup(Filter sourceFilter, Filters targetFilters)
        {
            EventCollectorLib.Filter filterTarget = targetFilters.AddIncludingFilterEx(0);
            filterTarget.Computer = sourceFilter.Computer;
            filterTarget.Description = sourceFilter.Description;
            filterTarget.DisplayName = sourceFilter.Name;
            filterTarget.EventLog = sourceFilter.EventLog;
            // The ID is passed on as decimal text.
            filterTarget.EventID = sourceFilter.EventID.ToString();
            filterTarget.EventType = (uint)sourceFilter.EventType;
            filterTarget.Flags = (uint)sourceFilter.Flags;
            filterTarget.EventCategory = (uint)sourceFilter.EventCategory;
            filterTarget.EventSource = sourceFilter.Source;
            filterTarget.User = sourceFilter.User;
            filterTarget.Guid = sourceFilter.GUID.ToString();
            // Insertion strings are copied only when FILTER_USE_STRINGS is set and the list is not
            // null.
            if (IsSet(FilterFlags.FILTER_USE_STRINGS, sourceFilter.Flags) && sourceFilter.InsersionStrings!= null)
            {
                for (int i = 0; i < sourceFilter.InsersionStrings.Count; i++)
			    {
			        filterTarget.SetString((uint)sourceFilter.InsersionStrings[i].Index , sourceFilter.InsersionStrings[i].String);      
			    }
            }
      
         }

        /// <summary>
        /// True when every bit of flag is also set in value. For flag 0x4 and value 0x6, 0x4 &amp;
        /// 0x6 = 0x4, so the result is true. A flag of 0 always gives true.
        /// </summary>
        public static bool IsSet(FilterFlags flag, FilterFlags value)
        {
            return (flag & value) == flag;
        }
    }
}
