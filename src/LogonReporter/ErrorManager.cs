/*
 * Keeps the errors raised during a run and decides which of them still need reporting, remembering
 * the reported ones in an XML file between runs. The constructor loads that file and prunes
 * entries from earlier days. Add and AddRange collect the current errors. GetNewErrors returns
 * those not reported yet, appends them to the remembered list and rewrites the file. RenderErrors
 * turns any error list into an HTML fragment: plain errors become red lines and CollectorError
 * entries go into one striped table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using EllaVanLib;

namespace LogonReporter
{
    /// <summary>
    /// XmlInclude lets a List&lt;Error&gt; holding CollectorError items round-trip through the XML
    /// storage file with their subclass data.
    /// </summary>
    [XmlInclude(typeof(CollectorError))]
    public class Error
    {
        public int Code;
        public DateTime DateTime = DateTime.Now;
        public string Server = string.Empty;
        /// <summary>
        /// The message is kept out of the XML as text and is stored through MessageXml instead.
        /// </summary>
        [XmlIgnore]
        public string Message = string.Empty;

        public Error() { /* xml-serialization ctor */ }

        public Error(int code, string message, string server_name)
        {
            Code = code;
            Message = message;
            Server = server_name;
        }

        /// <summary>
        /// Stores Message as base64 of its UTF-16 bytes, so any characters in it survive the XML
        /// file; for example the text "AB" becomes the bytes 41 00 42 00.
        /// </summary>
        [XmlElement(ElementName = "Message", DataType = "base64Binary")]
        public byte[] MessageXml
        {
            get { return Encoding.Unicode.GetBytes(Message); }
            set { Message = Encoding.Unicode.GetString(value); }
        }

        /// <summary>
        /// Two errors are equal when their codes match and their message and server match ignoring
        /// case. The date is not compared, so the same error on another day counts as already
        /// reported for as long as its entry is kept.
        /// </summary>
        public override bool Equals(object obj)
        {
            var error = obj as Error;
            if (error == null) return false;
            if (Code != error.Code) return false;
            if (!Message.Equals(error.Message, StringComparison.OrdinalIgnoreCase)) return false;
            if (!Server.Equals(error.Server, StringComparison.OrdinalIgnoreCase)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Server is left out of the hash, which is allowed because equal errors still produce
            // equal hashes; the message is hashed ignoring case, as Equals compares it.
            return Code.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Message);
        }
    }

    public class ErrorManager
    {
        string _storage_file_name;
        /// <summary>
        /// Errors added during this run. The list is never cleared, so each GetNewErrors call
        /// checks all of them again.
        /// </summary>
        List<Error> _errors = new List<Error>();
        /// <summary>
        /// Errors already reported, loaded from and written back to _storage_file_name.
        /// </summary>
        List<Error> _reported_errors = new List<Error>();

        public ErrorManager(string path, TimeSpan time_to_report)
        {
            _storage_file_name = path;
            // A missing file leaves the reported list empty and skips pruning.
            if (!File.Exists(_storage_file_name)) return;
            try
            {
                string str = XmlUtility.ReadFromFile(path);
                _reported_errors = XmlUtility.XmlStr2Obj<List<Error>>(str);
            }
            catch (Exception)
            {
                // On a read or parse failure the reported list stays the empty list it started as,
                // so earlier errors will be reported again.
                Trace.TraceWarning("Error file corrupted");
            }

            // Walks backwards so that removals do not shift entries not yet visited. Example with
            // time_to_report 08:00: an entry from yesterday is kept at 07:30 and removed at 09:00.
            for (int cnt = _reported_errors.Count - 1; cnt > -1; cnt--)
            {
                // Entries from other days are dropped only once the current time of day has reached
                // time_to_report; before that they still suppress repeats.
                if (_reported_errors[cnt].DateTime.Date != DateTime.Now.Date)
                {
                    if (DateTime.Now.TimeOfDay >= time_to_report) _reported_errors.Remove(_reported_errors[cnt]);
                }
            }
        }

        static string GetFormattedMessage(string source)
        {
            string message = "<div style=\"color: Red;\">{0}</div>";
            return string.Format(message, source);
        }

        /// <summary>
        /// Plain errors each become a red div followed by &lt;br/&gt;, in input order.
        /// CollectorError items are held back and rendered afterwards as one table whose rows
        /// alternate grey and white, starting with grey. An empty list yields an empty string.
        /// </summary>
        public static string RenderErrors(List<Error> errors)
        {
                StringBuilder result = new StringBuilder();
                List<CollectorError> collector_errors = new List<CollectorError>();
                foreach (Error err in errors)
                {
                    CollectorError collector_error = err as CollectorError;
                    if (collector_error == null)
                    {
                        result.Append(GetFormattedMessage(err.Message));
                        result.Append("<br/>");
                    }
                    else
                    {
                        collector_errors.Add(collector_error);
                    }
                }

                if (collector_errors.Count > 0)
                {
                    result.Append("<div>An error occurred while processing/collecting events</div>");
                    result.Append("<br/>");
                    result.Append("<table   border=0 cellpadding=3 cellspacing=\"0\"><tr>");

                    bool isevenline = true;

                    foreach (CollectorError pr in collector_errors)
                    {
                        const string regular_cell_style = "<td style=\"";
                        const string even_line_style = "padding:0px 5px 0px 5px; font-weight:normal; color:#000000; font-family: \'Verdana\' , sans-serif; font-size:x-small; border-bottom-style: solid; border-bottom-width: 1px; border-bottom-color: #ececec; background-color:#e4e4e4";
                        const string odd_line_style = "padding:0px 5px 0px 5px; font-weight:normal; color:#000000; font-family: \'Verdana\' , sans-serif; font-size:x-small; border-bottom-style: solid; border-bottom-width: 1px; border-bottom-color: #ececec; background-color:#ffffff";
                        string tag_style = regular_cell_style + (isevenline ? even_line_style : odd_line_style) + "\">";  // <td style="padding:0px 5px 0px 5px; font-weight:normal; color:#000000; font-family: 'Verdana' , sans-serif; font-size:x-small; border-bottom-style: solid; border-bottom-width: 1px; border-bottom-color: #ececec; background-color:#ffffff">

                        result.Append("<tr>");
                        result.Append(tag_style);
                        // Takes the current culture's date text and inserts ":00" before every "am
                        // " in it.
                        result.Append(pr.DateTime.ToString().Replace("am ",":00am "));
                        result.Append("</td>");
                        result.Append(tag_style);
                        result.Append(pr.Server);
                        result.Append("</td>");
                        result.Append(tag_style);
                        result.Append( string.IsNullOrEmpty(pr.EventLog) ? "N/A" : pr.EventLog);
                        result.Append("</td>");
                        result.Append(tag_style);
                        result.Append(pr.Message);
                        result.Append("</td>");
                        result.Append("</tr>");
                        isevenline = !isevenline;
                    }
                    result.Append("</table>");
                    result.Append("\r\n");
                }
                return result.ToString();
        }

        // Add one new error
        public void Add(Error error)
        {
            _errors.Add(error);
        }

        public void AddRange(IEnumerable<Error> errors)
        {
            _errors.AddRange(errors);
        }

        public List<Error> GetNewErrors() // Removes already processeded errors
        {
            return GetNewErrors(false);
        }

        // Optionally filter fresh errors by time. for daily report
        public List<Error> GetNewErrors(bool isDaily)
        {
            // An error counts as new when no remembered error equals it. Duplicates inside _errors
            // are all returned, since the remembered list grows only after the loop.
            List<Error> new_errors = new List<Error>();
            int error_timedelta = 0;
            if (isDaily)
            {
                error_timedelta = 0;
            }
            else
            {
                // Reads ErrorTimeDelta from the per-user key first and falls back to the defaults
                // key; a value that is missing or not an integer in both leaves the delta at 0.
                if (!(int.TryParse(Program.GetRegistryValue(Program.UpdaterRegKeyUsers + Program.ProductCode, "ErrorTimeDelta"), out error_timedelta) ||
                    int.TryParse(Program.GetRegistryValue(Program.UpdaterRegKeyDefs + Program.ProductCode, "ErrorTimeDelta"), out error_timedelta)))
                    error_timedelta = 0;
            }

            foreach (Error error in _errors)
            {
                bool isReported = false;

                foreach (Error reported_error in _reported_errors)
                {
                    if (reported_error.Equals(error))
                    {
                        isReported = true;
                        break;
                    }
                }

                if (!isReported) new_errors.Add(error);
            }

            // New errors are remembered and saved before the delta check. So with a nonzero
            // ErrorTimeDelta, for example 5, they are marked reported yet an empty list is
            // returned.
            _reported_errors.AddRange(new_errors);

            string str = XmlUtility.Obj2XmlStr(_reported_errors);
            XmlUtility.WriteToFile(str, _storage_file_name);
            if (error_timedelta != 0) new_errors.Clear();

            return new_errors;
        }
    }
}
