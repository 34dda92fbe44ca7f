/*
 * Supports building a logon report from stored event data. FolderScanner lists year folders and
 * the gzip part files inside them, and GzipLogReader streams lines across a sequence of such
 * files. LogFileReportTask copies the events that fall in a date range into an EvtFile while
 * driving a progress form. EventFileRewriter writes records to a new file under the common
 * application data folder, and OmitFilter rejects records whose fields match patterns loaded from
 * a rules file. The types share no state; each gets its paths or rules from its constructor or
 * arguments.
 */
#define TRACE
using ICSharpCode.SharpZipLib.GZip;
using LogonReporter;
using EllaVanLib;
using RepositoryLib;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Trace = System.Diagnostics.Trace;

#region logon report helpers

#region folder/file helper
/// <summary>
/// this class wraps access to the program structure of catalogues and files
/// </summary>
sealed class FolderScanner
{
    private string structureRoot;
    public FolderScanner(string rootDir)
    {
        structureRoot = rootDir;
    }
    
    /// <summary>
    /// searches for years in the program structure
    /// </summary>
    public List<string> ListSubfolderNames()
    {
        // Each match is split on the directory separator and its last piece kept; a missing root
        // gives an empty list.
        List<string> res =  new List<string>();

        if (Directory.Exists(structureRoot))
        {
            string[] yearPaths = Directory.GetDirectories(structureRoot, "????", SearchOption.TopDirectoryOnly);
            foreach (string yearPath in yearPaths)
            {
                String[] splittedPath = yearPath.Split(new char[] { Path.DirectorySeparatorChar });
                if (splittedPath.Length > 1)
                    res.Add(splittedPath[splittedPath.Length - 1]);
            }
        }

        return res;
    }

    /// <summary>
    /// searches for prepared logon data files in the given year folder
    /// </summary>
    public List<string> ListFilesInSubfolder(string year)
    {
        // Returns full paths of matching part files directly inside the year folder, or an empty
        // list when the folder is missing.
        List<string> res = new List<string>();

        string yearPath = Path.Combine(structureRoot, year);
        if (Directory.Exists(yearPath))
        {
            string[] aryPaths = Directory.GetFiles(yearPath, "Logon_Event_DB_Part*.gz", SearchOption.TopDirectoryOnly);
            res.AddRange(aryPaths);
        }

        return res;
    }
}
#endregion

#region event rewriter
/// <summary>
/// Uses state held by the base EventRewriter: _isStarted rejects a second BeginUsing before
/// EndUsing, _fs and _writer hold the open target, and _madeFiles collects finished paths.
/// </summary>
sealed class EventFileRewriter : LogonReporter.EventFilesProcessing.EventRewriter
{
    protected override string CreateTargetFileName(string fileName)
    {
        // The target sits in a Logon Reporter folder under common application data, created on
        // first use. Its name is the source name without extension plus a fixed suffix, so
        // source.evt maps to source_(010).rns.
        string programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Logon Reporter";

        if (!Directory.Exists(programDataPath))
            Directory.CreateDirectory(programDataPath);

        string eventLogName = Path.GetFileNameWithoutExtension(fileName); 

        string repositoryName = string.Format("{0}_{1}.rns", eventLogName, @"(010)");
        return Path.Combine(programDataPath, repositoryName);
    }

    public override void BeginUsing(string fileName)
    {
        if (!_isStarted)
        {
            _isStarted = true;

            fileName = CreateTargetFileName(fileName);

            // FileMode.Create truncates an existing target, so rewriting the same source keeps
            // only the latest output.
            _fs = new FileStream(fileName, FileMode.Create);
            _writer = new StreamWriter(_fs);
            _writer.WriteLine(string.Empty);
        }
        else
            throw new Exception("FileProcessingStarted");
    }

    public override void EndUsing()
    {
        _madeFiles.Add(_fs.Name);

        _writer.Close();
        _fs.Close();

        // Clearing the flag lets the next BeginUsing open a new target.
        _isStarted = false;
    }

    public override void ProcessEventRecord(string eventRecord)
    {
        // The parsed record is discarded and the original line written unchanged. If Parse throws,
        // the line is not written.
        LogonReporter.EventProcessing.NLREventRecord.Parse(eventRecord);
        WriteEventRecord(eventRecord);
    }
}
#endregion

#region contains omitting rules
/// <summary>
/// Holds wildcard patterns per record field. A record fits only when no checked field matches any
/// of its patterns. A missing or unreadable rules file leaves the set empty, and then every record
/// fits.
/// </summary>
sealed class OmitFilter : LogonReporter.EventProcessing.IEventOmiter
{
    public enum FieldsEnum
    {
        Computer, EventCategory, EventID, User, EventSource, EventType, RecordNumber, Sid, UserDomain, UserName, Description, Keywords, LogonLogoffType
    }
  
    private Dictionary<FieldsEnum, StringCollection> omitedFields;

    public OmitFilter(string ruleFile) 
    {
        omitedFields = new Dictionary<FieldsEnum, StringCollection>();
        LoadOmitList(ruleFile);
    }

    public bool IsOmitListEmpty()
    {
        return omitedFields.Count == 0;
    }

    /// <summary>
    /// Indexes the dictionary directly, so it must be called only for a field that has rules;
    /// IsRecordFit guarantees this by iterating the keys.
    /// </summary>
    private bool IsValueAllowed(FieldsEnum fieldEnum, string value)
    {
        foreach (string omitedValue in omitedFields[fieldEnum])
            if (AD_Utils.IsInWildcards(value, omitedValue))
                return false;
        return true;
    }

    public bool IsRecordFit(LogonReporter.EventProcessing.NLREventRecord nlrEventRecord)
    {
        string value = string.Empty;

        foreach (FieldsEnum fieldEnum in omitedFields.Keys)
        {
            switch (fieldEnum)
            {
                case FieldsEnum.Computer:
                    value = nlrEventRecord.Computer;
                    break;
                case FieldsEnum.EventCategory:
                    value = nlrEventRecord.EventCategory.ToString();
                    break;
                case FieldsEnum.EventID:
                    value = nlrEventRecord.EventID.ToString();      
                    break;
                case FieldsEnum.EventSource:
                    value = nlrEventRecord.EventSource;
                    break;
                case FieldsEnum.EventType:
                    value = nlrEventRecord.EventType.ToString();
                    break;
                case FieldsEnum.RecordNumber:
                    value = nlrEventRecord.RecordNumber.ToString();
                    break;
                case FieldsEnum.Sid:
                    value = nlrEventRecord.Sid;
                    break;
                case FieldsEnum.UserDomain:
                    value = nlrEventRecord.UserDomain;
                    break;
                case FieldsEnum.UserName:
                    value = nlrEventRecord.UserName;
                    break;
                case FieldsEnum.User:
                    // The user name is resolved from the Sid only when missing, and is stored back
                    // on the record for later readers.
                    if (String.IsNullOrEmpty(nlrEventRecord.User) && !String.IsNullOrEmpty(nlrEventRecord.Sid))
                        nlrEventRecord.User = EventTransformation.ResolveSid(nlrEventRecord.Sid);
                    value = nlrEventRecord.User;
                    break;
                case FieldsEnum.Description:
                    value = nlrEventRecord.Description;
                    break;
                case FieldsEnum.Keywords:
                    value = nlrEventRecord.Keywords.ToString();
                    break;
                case FieldsEnum.LogonLogoffType:
                    value = nlrEventRecord.LogonLogoffType;
                    break;
            }

            if (!IsValueAllowed(fieldEnum, value))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Lines starting with # are skipped, and a line must contain a word followed by =. The first
    /// enum name matching the line start, ignoring case, takes the trimmed text after = up to any #
    /// as one more pattern. For example, "eventid = 42 # note" adds "42" to EventID. Because = must
    /// follow the name directly or after spaces, "UserDomain=x" is not taken as User. Errors are
    /// logged, and the rules read so far are kept.
    /// </summary>
    private void LoadOmitList(string ruleFile)
    {
        if (String.IsNullOrEmpty(ruleFile) || !File.Exists(ruleFile))
            return;

        try
        {
            string[] omitRulesStrs = File.ReadAllLines(ruleFile);

            foreach (string omitRuleStr in omitRulesStrs)
            {
                if (omitRuleStr.StartsWith(@"#"))
                    continue;

                Match matchResult = Regex.Match(omitRuleStr, @"(?<!\\)\w+\s*=", RegexOptions.IgnoreCase);
                if (matchResult.Success)
                {
                    foreach (FieldsEnum field in Enum.GetValues(typeof(OmitFilter.FieldsEnum)))
                    {
                        matchResult = Regex.Match(omitRuleStr, @"^(" + field.ToString() + @")\s*=([^#]+)", RegexOptions.IgnoreCase);
                        if (matchResult.Success)
                        {
                            if (matchResult.Groups == null || matchResult.Groups.Count < 2)
                                break; 
                            
                            // Group 2 holds the pattern after "=".
                            string value = matchResult.Groups[2].Value.Trim();
                            
                            if (!omitedFields.ContainsKey(field)) 
                                omitedFields[field] = new StringCollection();
                            omitedFields[field].Add(value);
                            break;
                        }
                    }
                }
            }
        }

        catch (Exception ex)
        {
            Trace.TraceInformation("Error omit file use, file name {0} \n {1} ", ruleFile, ex.Message);
        }
    }
}
#endregion

#region parent class for event file iterating
/// <summary>
/// Presents several gzip files as one stream of non-empty lines, opening them in sequence order.
/// Each full path is read once, because finished paths are listed in filePathsDone. Dispose closes
/// the last file opened.
/// </summary>
sealed class GzipLogReader : IDisposable
{
    private IEnumerable<string> filePaths;
    private List<string> filePathsDone = new List<string>();
    private FileStream fileStream;
    private GZipInputStream gzInputStream;
    private StreamReader fileReader;
    private bool eofFlag;
    private bool firstRowIteration = true;

    public GzipLogReader(IEnumerable<string> fileToIterate)
    {
        filePaths = fileToIterate;
    }

    private bool NoFilesLeft()
    {
        return string.IsNullOrEmpty(PeekNextFile());
    }

    private string TakeNextFile()
    {
        string ret = PeekNextFile();
        if (!string.IsNullOrEmpty(ret))
            filePathsDone.Add(ret);
        return ret;
    }

    /// <summary>
    /// Returns full path of the next file not read yet
    /// </summary>
    private string PeekNextFile()
    {
        // Re-enumerates filePaths on every call, so the sequence must yield the same items each
        // time it is enumerated.
        foreach (string filePath in filePaths)
        {
            if (filePathsDone.Contains(filePath)) /*skips file with this full path name */
                continue;

            return filePath;
        }

        return string.Empty;
    }

    public bool IsEndReached()
    {
        return eofFlag;
    }

    /// <summary>
    /// Reads file data 
    /// </summary>
    public List<string> ReadLines(uint recordsCount)
    {
        // Each pass either opens a file or reads one line. The first call opens the first file,
        // and an exhausted file is replaced by the next one while any remain. eofFlag turns true
        // when the current file ends with none left, which ends the call and makes IsEndReached
        // true. Empty lines are dropped and not counted. With recordsCount 0, a first call only
        // opens the first file and returns an empty list.
        List<string> lines = new List<string>();
        do
        {
            if (firstRowIteration || (fileReader.EndOfStream && !NoFilesLeft()))
            {
                firstRowIteration = false;

                string nextFile = TakeNextFile();

                if (fileReader != null)
                    fileReader.Close();

                fileStream = new FileStream(nextFile, FileMode.Open);
                gzInputStream = new GZipInputStream(fileStream);
                fileReader = new StreamReader(gzInputStream);
            }
            else
            {
                string line = fileReader.ReadLine();
                eofFlag = fileReader.EndOfStream && NoFilesLeft();

                if (!String.IsNullOrEmpty(line))
                    lines.Add(line);
            }
        }
        while (!eofFlag && lines.Count < recordsCount);

        return lines;
    }

    public void Dispose()
    {
        if (fileReader != null)
            fileReader.Close();
        if (gzInputStream != null)
            gzInputStream.Close();
        if (fileStream != null)
            fileStream.Close();
    }
}
#endregion

#region report creation class 
/// <summary>
/// RunWithProgress hands itself to the progress form's Do. RunTask and CancelTask record the
/// outcome in error, cancelled and skipped, which RunWithProgress reads after Do returns.
/// </summary>
sealed class LogFileReportTask : ILongTask
{
    private List<EventFileInfo> eventFiles;
    private string outputFile;
    private DateTime startDt;
    private DateTime endDt;
    private ProgressBarF progressBarControl;
    private bool cancelled;
    private bool skipped;
    private string error;

    public LogFileReportTask(List<EventFileInfo> eventFiles, string outputFile, DateTime startDt, DateTime endDt)
    {
        this.eventFiles = eventFiles;
        this.outputFile = outputFile;
        this.startDt = startDt;
        this.endDt = endDt;
    }
    
    public bool RunWithProgress()
    {
        progressBarControl = new ProgressBarF(true);
        progressBarControl.min = 0;
        progressBarControl.max = 100;
        progressBarControl.current = 0;

        progressBarControl.title = ResourceStrings.GetMessage34();
        progressBarControl.currentText = ResourceStrings.GetMessage28();

        progressBarControl.Do(this);

        // Checked in order: error over cancellation, cancellation over an empty result. Exactly
        // one message is shown, and true means events were written without error or cancel.
        if (!String.IsNullOrEmpty(error))
        {
            MessageBox.Show(error, Program.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
        if (cancelled)
        {
            MessageBox.Show(ResourceStrings.GetMessage25(), Program.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
        if (skipped)
        {
            MessageBox.Show(string.Format(ResourceStrings.GetMessage26(), "."), Program.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        MessageBox.Show(ResourceStrings.GetMessage27(), Program.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        return true;
    }

    void ILongTask.CancelTask()
    {
        cancelled = true;
    }

    void ILongTask.RunTask()
    {
        try
        {
            // Starts true and is cleared by the first event written, so a run finding nothing in
            // range reports skipped.
            skipped = true;

            using (EvtFile evtFile = new EvtFile(outputFile, startDt, endDt))
            {
                for (int i = 0; i < eventFiles.Count; i++)
                {
                    EventFileInfo eventFile = eventFiles[i];
                    progressBarControl.ShowTitle(string.Format("{0} / {1}", i + 1, eventFiles.Count));

                    // Uses a file whose start or end lies in the range, or that spans it, with all
                    // bounds inclusive. For the range 10 to 20, a file covering 5 to 25 passes the
                    // third test; one covering 5 to 8 fails all three.
                    if ((eventFile.StartTime >= startDt && eventFile.StartTime <= endDt)
                        || (eventFile.EndTime >= startDt && eventFile.EndTime <= endDt)
                        || (eventFile.StartTime <= startDt && eventFile.EndTime >= endDt))
                    {
                        CompressedFile logonDataFile = new CompressedFile(eventFile.FilePath);
                        // Unpacks to a processed file whose path is returned. StopUsing in the
                        // finally releases it even if reading throws.
                        string processedFileName = logonDataFile.BeginUsingWithSharpZipLib();

                        long fileLen = new FileInfo(processedFileName).Length;
                        long processedDataLen = 0;

                        StreamReader sr = new StreamReader(processedFileName);
                        try
                        {
                            while (!sr.EndOfStream && !cancelled)
                            {
                                string eventData = sr.ReadLine();
                                // Each event is filtered again by its own time, since an
                                // overlapping file can hold events outside the range.
                                DateTime eventDt = Repository.DWORDToTime(LogonReporter.EventProcessing.NLREventRecord.Parse(eventData).TimeGenereted);
                                if (eventDt >= startDt && eventDt <= endDt)
                                {
                                    evtFile.AddLogRecord(eventData);
                                    skipped = false;
                                }

                                // Each line counts its bytes in the file's encoding plus one for its
                                // line end, so the value stays within 100.
                                processedDataLen += sr.CurrentEncoding.GetByteCount(eventData) + 1;
                                // For example, a 1000-byte file after 250 counted bytes shows 25
                                // percent.
                                int percent = (int)(100 * processedDataLen / fileLen);

                                progressBarControl.ShowProgress(percent);
                            }
                        }
                        finally
                        {
                            sr.Close();
                            logonDataFile.StopUsing();
                        }
                    }

                    // Cancellation is checked between lines and between files; the output is still
                    // disposed with whatever was added.
                    if (cancelled)
                        break;
                }
            }
        }

        catch (Exception ex)
        {
            // Only the message is kept for display, while the full exception goes to the trace;
            // Complete below runs either way.
            error = ex.Message;
            Trace.TraceError("Error saving event list to log file:{0}", ex);
        }

        progressBarControl.Complete();
    }
}
#endregion

#endregion
