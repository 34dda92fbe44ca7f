using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using EllaVanLib;

namespace LogonReporter.EventProcessing
{
    /// <summary>
    /// One event record, parsed from an event line: fields TAG~value# whose values are escaped
    /// with AD_Utils.EscapeString. TI is the time (hex seconds since 1970, written and generated),
    /// ID the event ID, TY the type, CA the category, SR the source, CO the computer, US the SID and
    /// Ix&lt;n&gt; the n-th insertion string; RN is the record number, KW the keywords (hex), UR
    /// the user, UN the user name, UD the user domain, DE the description and TC the target
    /// computer. Insertion strings that AdevtReducer writes after the fields as ISnn="value" are
    /// read too.
    /// </summary>
    public class NLREventRecord
    {
        static readonly Regex PaddedString = new Regex(" IS(\\d+)=\"([^\"]*)\"");

        public uint EventID;
        public ushort EventType;
        public ushort EventCategory;
        public int RecordNumber;
        public ulong Keywords;
        public uint TimeWritten;
        public uint TimeGenereted;
        public string EventSource = string.Empty;
        public string Computer = string.Empty;
        public string Sid = string.Empty;
        public string User = string.Empty;
        public string UserName = string.Empty;
        public string UserDomain = string.Empty;
        public string Description = string.Empty;
        public string LogonLogoffType = string.Empty;
        public string TargetComputer = string.Empty;
        public List<string> Strings = new List<string>();

        /// <summary>
        /// An empty line gives an empty record; a field whose number does not parse throws.
        /// </summary>
        public static NLREventRecord Parse(string line)
        {
            NLREventRecord record = new NLREventRecord();
            if (string.IsNullOrEmpty(line))
                return record;

            int fieldsEnd = line.LastIndexOf('#') + 1;
            foreach (string field in line.Substring(0, fieldsEnd).Split('#'))
            {
                int tilde = field.IndexOf('~');
                if (tilde > 0)
                    record.SetField(field.Substring(0, tilde).ToUpperInvariant(), AD_Utils.UnescapeString(field.Substring(tilde + 1)));
            }
            foreach (Match match in PaddedString.Matches(line, fieldsEnd))
                record.SetString(int.Parse(match.Groups[1].Value), AD_Utils.UnescapeString(match.Groups[2].Value));

            // The logon type is the insertion string that the filters of this event ID read.
            int pos = FilterFactory.GetLogonTypeIndex(record.EventID, record.EventType);
            if (pos > 0 && pos <= record.Strings.Count)
            {
                string type = record.Strings[pos - 1];
                int value;
                record.LogonLogoffType = int.TryParse(type, out value) && Enum.IsDefined(typeof(LogonType), value)
                    ? EnumProcessor.GetName((LogonType)value) : type;
            }
            return record;
        }

        public static List<NLREventRecord> ParseEvents(List<string> lines, bool resolveIP)
        {
            List<NLREventRecord> records = new List<NLREventRecord>(lines.Count);
            foreach (string line in lines)
            {
                NLREventRecord record = Parse(line);
                string hostName;
                if (resolveIP && AD_Utils.ResolveIP(record.TargetComputer, out hostName))
                    record.TargetComputer = hostName;
                records.Add(record);
            }
            return records;
        }

        void SetField(string tag, string value)
        {
            switch (tag)
            {
                case "TI": TimeWritten = TimeGenereted = uint.Parse(value, NumberStyles.AllowHexSpecifier); break;
                case "ID": EventID = uint.Parse(value); break;
                case "TY": EventType = ushort.Parse(value); break;
                case "CA": EventCategory = ushort.Parse(value); break;
                case "RN": RecordNumber = int.Parse(value); break;
                case "KW": Keywords = ulong.Parse(value, NumberStyles.AllowHexSpecifier); break;
                case "SR": EventSource = value; break;
                case "CO": Computer = value; break;
                case "US": Sid = value; break;
                case "UR": User = value; break;
                case "UN": UserName = value; break;
                case "UD": UserDomain = value; break;
                case "DE": Description = value; break;
                case "TC": TargetComputer = value; break;
                default:
                    if (tag.StartsWith("IX", StringComparison.Ordinal))
                        SetString(int.Parse(tag.Substring(2)), value);
                    break;
            }
        }

        /// <summary>
        /// Sets the 1-based n-th insertion string, adding empty ones before it where needed.
        /// </summary>
        void SetString(int index, string value)
        {
            if (index < 1)
                return;
            while (Strings.Count < index)
                Strings.Add(string.Empty);
            Strings[index - 1] = value;
        }
    }
}
