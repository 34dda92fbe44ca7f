/*
 * Persists, as XML, a time stamp and the list of files last processed. Load copies both fields
 * from a deserialized instance when the file exists, and Save serializes the current instance.
 * Failures in either are traced as warnings rather than thrown, so on a missing or unreadable file
 * the current values stay as they were.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NetWrixLib;
using EllaVanLib;

namespace LogonReporter
{
    public class DailyActionState
    {
        public DateTime DateTime;
        public List<string> LastAdevtFiles = new List<string>();

        public DailyActionState()
        {
        }

        public void Load(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    string xml = File.ReadAllText(path);
                    DailyActionState state = XmlUtility.XmlStr2Obj<DailyActionState>(xml);
                    // Fields are copied one by one because the loaded instance cannot replace this
                    // one.
                    LastAdevtFiles = state.LastAdevtFiles;
                    DateTime = state.DateTime;
                }
                else
                {
                    Trace.TraceWarning(StringDecoder.LookupString(732139321), Path.GetFileName(path));
                }
            }
            catch
            {
                Trace.TraceWarning(StringDecoder.LookupString(732139288), path);
            }
        }

        public void Save(string path)
        {
            try
            {
                string xml = XmlUtility.Obj2XmlStr<DailyActionState>(this);
                XmlUtility.WriteToFile(xml, path);
            }
            catch
            {
                Trace.TraceWarning(StringDecoder.LookupString(732139496), path);
            }
        }
    }
}
