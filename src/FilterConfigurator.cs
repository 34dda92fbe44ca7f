/*
 * Turns a serialized XML list of filter records into a committed Filters object. The record list
 * is deserialized, the filter template is written to a temp file, and a new Filters is initialised
 * from that file. Each record then adds an including filter copied field by field through
 * Initialize, and each distinct event log is added once before Commit. The Load methods read a
 * file and pass its text to BuildFilters, and SaveFiltersToDefaultFile writes a raw string to the
 * same default path they read.
 */
using System;
using System.Collections.Generic;
using System.IO;

using EllaVanLib;
using EventCollectorLib;
using LogonReporter;

static class FilterConfigurator
{
    public static Filters BuildFilters(string aSerializedFilters)
    {
        List<LogonReporter.Filter> filters = XmlUtility.XmlStr2Obj<List<LogonReporter.Filter>>(aSerializedFilters);

        // The file name is fixed, so every call overwrites the same temp file before Init reads
        // it.
        string path = Path.Combine(Path.GetTempPath(), "LogonReporter_v2_" + "Filters.xml");
        XmlUtility.WriteToFile(ResourceStrings.GetFilterTemplate(), path);

        Filters current = new FiltersClass();
        current.Init(path);
        current.UseFilter = true;

        
        List<string> logs = new List<string>();
        EventCollectorLib.Filter currentFilter;

        foreach (LogonReporter.Filter filter in filters)
        {
            currentFilter = current.AddIncludingFilter();
            Initialize(ref currentFilter, filter);

            // This gives one log entry per distinct name, using case-sensitive equality; for
            // example "Security", "Security", "System" gives two logs.
            if(!logs.Contains( filter.EventLog))
            {
                logs.Add( filter.EventLog);
            }
        }

        foreach (string log in logs)
        {
            IECEventLog logToAdd = current.AddLog();
            logToAdd.Name = log;
        }

        // Commit runs only after all filters and logs have been added.
        current.Commit();

        return current;
    }
    public static Filters LoadFiltersFromFile(string aFullPathToFile)
    {
        string content = XmlUtility.ReadFromFile(aFullPathToFile);
        return BuildFilters(content);
    }

    public static Filters LoadDefaultFilters()
    {
        return LoadFiltersFromFile(ResourceStrings.GetDefaultFilePath());
    }
    public static void SaveFiltersToDefaultFile(string str)
    {
        string path = ResourceStrings.GetDefaultFilePath();
        XmlUtility.WriteToFile(str, path);
    }

    static void Initialize(ref EventCollectorLib.Filter aDestination, LogonReporter.Filter aDataSource)
    {
        Guid guid = aDataSource.GUID;

        
        IECFilter igF = aDestination;
        // Format "B" writes the GUID inside braces.
        igF.Guid = guid.ToString("B");

        
        igF.Computer = aDataSource.Computer;
        igF.Description = aDataSource.Description;
        igF.DisplayName = aDataSource.Name;
        igF.EventLog = aDataSource.EventLog;
        igF.EventID = aDataSource.EventID.ToString();
        igF.EventType = Convert.ToUInt32( aDataSource.EventType);
        igF.EventCategory = (uint) aDataSource.EventCategory;
        igF.Flags = (uint)aDataSource.Flags;
        igF.EventSource = aDataSource.Source;
        igF.User = aDataSource.User;

        // A null list skips the loop, and each string is stored under its own index.
        if (aDataSource.InsersionStrings!=null)
        {
            foreach(LogonReporter.InsertionString insert in aDataSource.InsersionStrings)
            {
                igF.SetString( (uint) insert.Index, insert.String);
            }
        }
    }

    /// <summary>
    /// Returns true when every bit set in anOther is also set in aSource, so anOther 0 always gives
    /// true. For example, aSource 6 and anOther 4 gives 4 &amp; 6 = 4, which is true.
    /// </summary>
    public static bool HasFlags(uint aSource, uint anOther)
    {
        return (anOther == (anOther & aSource));
    }
}
