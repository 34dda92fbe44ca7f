// Stand-in for the maker's event collection engine (COM libraries EventCollectorLib and
// CollectEngineLib), in the interop shapes the program uses. Filters, task configurations and task
// results are real XML texts. The collect session stands in for the engine's reading of the Windows
// event logs of remote servers, which are not here: each task's result names its log and says that
// it could not be read. FileCompressClass packs files with gzip for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.GZip;

namespace EventCollectorLib
{
    public interface IECFilter
    {
        string Guid { get; set; }
        string Computer { get; set; }
        string Description { get; set; }
        string DisplayName { get; set; }
        string EventLog { get; set; }
        string EventID { get; set; }
        uint EventType { get; set; }
        uint EventCategory { get; set; }
        uint Flags { get; set; }
        string EventSource { get; set; }
        string User { get; set; }
        void SetString(uint index, string value);
    }

    public class Filter : IECFilter
    {
        readonly SortedDictionary<uint, string> strings = new SortedDictionary<uint, string>();

        public string Guid { get; set; }
        public string Computer { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string EventLog { get; set; }
        public string EventID { get; set; }
        public uint EventType { get; set; }
        public uint EventCategory { get; set; }
        public uint Flags { get; set; }
        public string EventSource { get; set; }
        public string User { get; set; }

        public void SetString(uint index, string value)
        {
            strings[index] = value;
        }

        internal XElement ToXml()
        {
            XElement filter = new XElement("Filter",
                new XAttribute("Guid", Guid ?? string.Empty), new XAttribute("DisplayName", DisplayName ?? string.Empty),
                new XAttribute("Description", Description ?? string.Empty), new XAttribute("EventLog", EventLog ?? string.Empty),
                new XAttribute("EventID", EventID ?? string.Empty), new XAttribute("EventType", EventType),
                new XAttribute("EventCategory", EventCategory), new XAttribute("Flags", Flags),
                new XAttribute("EventSource", EventSource ?? string.Empty), new XAttribute("User", User ?? string.Empty),
                new XAttribute("Computer", Computer ?? string.Empty));
            foreach (KeyValuePair<uint, string> item in strings)
                filter.Add(new XElement("String", new XAttribute("Index", item.Key), item.Value ?? string.Empty));
            return filter;
        }
    }

    public interface IECEventLog
    {
        string Name { get; set; }
    }

    public class EventLog : IECEventLog
    {
        public string Name { get; set; }
    }

    public interface Filters
    {
        bool UseFilter { get; set; }
        List<EventLog> EventLogs { get; }
        void Init(string templatePath);
        Filter AddIncludingFilter();
        Filter AddIncludingFilterEx(int flags);
        EventLog AddLog();
        void Commit();
    }

    /// <summary>
    /// A filter set built on the template read by Init: Commit writes the including filters and
    /// the logs into it, and ToString gives its text for the collector's tasks.
    /// </summary>
    public class FiltersClass : Filters
    {
        readonly List<Filter> including = new List<Filter>();
        readonly List<EventLog> logs = new List<EventLog>();
        XDocument document;

        public bool UseFilter { get; set; }

        public List<EventLog> EventLogs
        {
            get { return logs; }
        }

        public void Init(string templatePath)
        {
            document = XDocument.Load(templatePath);
        }

        public Filter AddIncludingFilter()
        {
            Filter filter = new Filter();
            including.Add(filter);
            return filter;
        }

        public Filter AddIncludingFilterEx(int flags)
        {
            return AddIncludingFilter();
        }

        public EventLog AddLog()
        {
            EventLog log = new EventLog();
            logs.Add(log);
            return log;
        }

        public void Commit()
        {
            XElement root = document.Root;
            root.SetAttributeValue("UseFilter", UseFilter ? 1 : 0);
            XElement includingElement = root.Element("Including");
            XElement logsElement = root.Element("Logs");
            includingElement.RemoveNodes();
            logsElement.RemoveNodes();
            foreach (Filter filter in including)
                includingElement.Add(filter.ToXml());
            foreach (EventLog log in logs)
                logsElement.Add(new XElement("Log", new XAttribute("Name", log.Name ?? string.Empty)));
        }

        public override string ToString()
        {
            return document.Root.ToString(SaveOptions.DisableFormatting);
        }
    }

    public interface ITaskConfig
    {
        bool SeekLastFirstRun { get; set; }
        void SetSavePath(string path);
        void SetEventLog(string name);
        void SetLastPosition(uint lastIndex, uint lastTimeWritten);
        void SetFilter(string filterText);
        void AddPolicyAuditEventTypeEx(int category, int option);
        string Commit();
    }

    /// <summary>
    /// Collects the settings of one collection task; Commit gives the task's text.
    /// </summary>
    public class TaskConfigClass : ITaskConfig
    {
        readonly XElement task = new XElement("Task");

        public bool SeekLastFirstRun { get; set; }

        public void SetSavePath(string path)
        {
            task.SetAttributeValue("SavePath", path);
        }

        public void SetEventLog(string name)
        {
            task.SetAttributeValue("EventLog", name);
        }

        public void SetLastPosition(uint lastIndex, uint lastTimeWritten)
        {
            task.SetAttributeValue("LastIndex", lastIndex);
            task.SetAttributeValue("LastTimeWritten", lastTimeWritten);
        }

        public void SetFilter(string filterText)
        {
            task.SetElementValue("Filter", filterText);
        }

        public void AddPolicyAuditEventTypeEx(int category, int option)
        {
            task.Add(new XElement("PolicyAudit", new XAttribute("Category", category), new XAttribute("Option", option)));
        }

        public string Commit()
        {
            task.SetAttributeValue("SeekLastFirstRun", SeekLastFirstRun ? 1 : 0);
            return task.ToString(SaveOptions.DisableFormatting);
        }
    }

    public interface ITaskResult
    {
        string Warning { get; }
        string EventFileName { get; }
        string EventLog { get; }
        int ErrorCode { get; }
        string ErrorText { get; }
        bool LastEventFound { get; }
        void Init(string result);
    }

    /// <summary>
    /// Reads the result text of a collection task.
    /// </summary>
    public class TaskResultClass : ITaskResult
    {
        public string Warning { get; private set; }
        public string EventFileName { get; private set; }
        public string EventLog { get; private set; }
        public int ErrorCode { get; private set; }
        public string ErrorText { get; private set; }
        public bool LastEventFound { get; private set; }

        public void Init(string result)
        {
            XElement element = XElement.Parse(result);
            Warning = (string)element.Attribute("Warning") ?? string.Empty;
            EventFileName = (string)element.Attribute("EventFileName") ?? string.Empty;
            EventLog = (string)element.Attribute("EventLog") ?? string.Empty;
            ErrorCode = (int?)element.Attribute("ErrorCode") ?? 0;
            ErrorText = (string)element.Attribute("ErrorText") ?? string.Empty;
            LastEventFound = (bool?)element.Attribute("LastEventFound") ?? false;
        }
    }
}

namespace CollectEngineLib
{
    public interface ICollectEngine
    {
        CollectSession CreateSession(string server, bool useAgent);
    }

    public class CollectEngineClass : ICollectEngine
    {
        public CollectSession CreateSession(string server, bool useAgent)
        {
            return new CollectSession(server);
        }
    }

    /// <summary>
    /// Stands in for a collection session on a server: there is no Windows event log to read
    /// here, so every task ends with an error that names its log.
    /// </summary>
    public class CollectSession
    {
        readonly string server;
        readonly List<string> tasks = new List<string>();

        public CollectSession(string server)
        {
            this.server = server;
        }

        public string AddTask(string task)
        {
            tasks.Add(task);
            return (tasks.Count - 1).ToString();
        }

        public void Run(string productName)
        {
        }

        public string GetTaskResult(string taskId)
        {
            string log = (string)XElement.Parse(tasks[int.Parse(taskId)]).Attribute("EventLog") ?? string.Empty;
            return new XElement("TaskResult", new XAttribute("EventLog", log), new XAttribute("ErrorCode", 1),
                new XAttribute("ErrorText", "The event log " + log + " of " + server + " could not be read: there is no Windows event log here."),
                new XAttribute("EventFileName", string.Empty), new XAttribute("LastEventFound", false)).ToString();
        }
    }

    public interface IFileCompress
    {
        void PackFile(string source, string target);
    }

    public class FileCompressClass : IFileCompress
    {
        /// <summary>
        /// Writes the source file gzip-packed to the target.
        /// </summary>
        public void PackFile(string source, string target)
        {
            using (FileStream input = File.OpenRead(source))
            using (FileStream output = File.Create(target))
                GZip.Compress(input, output, false);
        }
    }
}
