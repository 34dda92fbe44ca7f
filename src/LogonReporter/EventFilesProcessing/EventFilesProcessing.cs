/*
 * Rewrites event files record by record into gzip-compressed copies. EventRewriter owns the
 * output: BeginUsing opens a compressed file for one work file and ProcessEventRecord writes
 * records to it. EndUsing then closes the file and remembers its name. AdevtReducer pads the
 * insertion strings of selected logon events and drops the records its omitter rejects. After all
 * files are done, it replaces each original with its reduced copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using EllaVanLib;
using LogonReporter.EventProcessing;


namespace LogonReporter.EventFilesProcessing
{
    public class AdevtReducer : EventRewriter
    {               
        private IEventOmiter _omiter;
        private List<uint> _increaseISEventIDs;
        private List<uint> _updateUILogoffISEventIDs;
        private string _currentWorkFileName;
        private Dictionary<string, string> _movingFilesMap;

        public AdevtReducer(IEventOmiter omiter)
        {
            _omiter = omiter;
            // The event IDs whose logon type FilterFactory.GetLogonTypeIndex reads from an insertion
            // string; their strings are padded so that the analyzer's index is always there.
            _increaseISEventIDs = new List<uint> { 528, 529, 530, 531, 532, 533, 534, 535, 536, 537, 538, 539, 540, 4624, 4625, 4634 };
            // The user-initiated logoffs.
            _updateUILogoffISEventIDs = new List<uint> { 551, 4647 };
            _movingFilesMap = new Dictionary<string, string>();
        }

        protected override string CreateTargetFileName(string fileName)
        {
            return fileName + ".adevtred";
        }

        public override void BeginUsing(string workFile)
        {
            _currentWorkFileName = workFile;
            base.BeginUsing(workFile);
        }

        public override void EndUsing()
        {
            base.EndUsing();
            // A work file can be processed only once between calls to PostExecutionActions, since
            // adding the same key again throws.
            _movingFilesMap.Add(_currentWorkFileName, CreateTargetFileName(_currentWorkFileName));
        }

        // line - string from input event file(*.adevt). Some Windows event reports.
        public override void ProcessEventRecord(string line)
        {
            NLREventRecord record = NLREventRecord.Parse(line);

            // Padding happens before filtering, so the omitter sees the padded record.
            if (_increaseISEventIDs.Contains(record.EventID)) IncreaseIS(record, ref line);
            if (_updateUILogoffISEventIDs.Contains(record.EventID)) UpdateUserInitiativeLogoffIS(record, ref line);

            // filter out if needed; an empty omit list keeps every record
            if (_omiter.IsOmitListEmpty() || _omiter.IsRecordFit(record))
            {
                WriteEventRecord(line);
            }
        }

        /// <summary>
        /// Call after every EndUsing. Each original is deleted, its .adevtred copy takes its name,
        /// and then the map is cleared.
        /// </summary>
        public override void PostExecutionActions()
        {
            foreach (KeyValuePair<string, string> pair in _movingFilesMap)
            {
                File.Delete(pair.Key);
                File.Move(pair.Value, pair.Key);
            }

            _movingFilesMap.Clear();
        }

        /// <summary>
        /// Rebuilds the line: text before the first " IS0" is kept, and each insertion string is
        /// rewritten escaped as ISnn with two digits. "N/A" then fills up to 14 strings in both the
        /// line and the record. Example: 9 strings give IS01 to IS09 from the record and IS10 to
        /// IS14 as "N/A", while 14 or more get no padding. A line without " IS0" is kept whole with
        /// the strings appended. A null string list leaves both untouched.
        /// </summary>
        public static void IncreaseIS(NLREventRecord rec, ref string line)
        {
            if (rec.Strings != null)
            {
                int begin = rec.Strings.Count;
                var sb = new System.Text.StringBuilder();
                int i = line.IndexOf(" IS0");
                string val = string.Empty;
                if (i != -1)
                {
                    sb.Append(line.Substring(0, i));
                }
                else
                {
                    sb.Append(line);
                }
                for (int k = 0; k < rec.Strings.Count; k++)
                {
                    val = AD_Utils.EscapeString(rec.Strings[k], true);

                    if (k + 1 < 10)
                    {
                        sb.Append(" IS0" + Convert.ToString(k + 1) + "=\"" + val + "\"");
                    }
                    else
                    {
                        sb.Append(" IS" + Convert.ToString(k + 1) + "=\"" + val + "\"");
                    }
                }
                for (int k = begin; k < 14; k++)
                {
                    rec.Strings.Add("N/A");
                    if (k + 1 < 10)
                    {
                        sb.Append(" IS0" + Convert.ToString(k + 1) + "=\"N/A\"");
                    }
                    else
                    {
                        sb.Append(" IS" + Convert.ToString(k + 1) + "=\"N/A\"");
                    }
                }
                line = sb.ToString();
            }
        }

        /// <summary>
        /// For 551 only the line gains IS06="N/A". For any other ID, here 4647, the record's
        /// strings gain "[N/A]" and the line gains IS04="[N/A]".
        /// </summary>
        public static void UpdateUserInitiativeLogoffIS(NLREventRecord rec, ref string line)
        {
            if (rec.Strings != null)
            {
                if (rec.EventID == 551)
                {
                    line = line + " IS06=\"" + "N/A" + "\"";
                }
                else
                {
                    rec.Strings.Add("[N/A]");
                    line = line + " IS04=\"[N/A]\"";
                }
            }
        }
    }

    public abstract class EventRewriter : IDisposable
    {
        protected ICSharpCode.SharpZipLib.GZip.GZipOutputStream _gzipCompress;
        protected StreamWriter _writer;
        protected FileStream _fs;
        protected bool _isStarted;
        protected List<string> _madeFiles = new List<string>();

        #region Properties
        public List<string> MadeFiles
        {
            get
            {
                return _madeFiles;
            }
        }

        public bool IsStarted
        {
            get
            {
                return _isStarted;
            }
        }

        #endregion

        protected virtual string CreateTargetFileName(string fileName)
        {
            return fileName;
        }

        /// <summary>
        /// Requires BeginUsing to have opened the writer.
        /// </summary>
        protected void WriteEventRecord(string record)
        {
            _writer.WriteLine(record);
        }

        public virtual void PostExecutionActions()
        {
        }

        /// <summary>
        /// Opens the name from CreateTargetFileName, overwriting any existing file, and chains
        /// file, gzip stream and writer; the first line written is empty. Calling it again before
        /// EndUsing throws.
        /// </summary>
        public virtual void BeginUsing(string workFile)
        {
            if (!_isStarted)
            {
                _isStarted = true;

                workFile = CreateTargetFileName(workFile);

                _fs = new FileStream(workFile, FileMode.Create);
                _gzipCompress = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(_fs);
                _writer = new StreamWriter(_gzipCompress);

                _writer.WriteLine("");
            }
            else
            {
                throw new Exception("Reducer has not been stopped with its 'EndUsing' member");
            }
        }

        /// <summary>
        /// Closes writer, gzip stream and file in that order, so buffered text is flushed and the
        /// gzip trailer is written before the file closes. MadeFiles receives the target path.
        /// </summary>
        public virtual void EndUsing()
        {
            _madeFiles.Add(_fs.Name);
            _writer.Close();
            _gzipCompress.Close();
            _fs.Close();
            _isStarted = false;
        }

        public virtual void ProcessEventRecord(string eventRecord)
        {
            WriteEventRecord(eventRecord);
        }

        public virtual void Dispose()
        {
            if (_writer != null) _writer.Dispose();
            if (_gzipCompress != null) _gzipCompress.Dispose();
            if (_fs != null) _fs.Dispose();
        }
    }    
}
