// Stand-in for the maker's database helpers (EllaVanLib.DB_Utils) and event saver
// (RepositoryLib.ELM_DBSaver). No SQL Server is here: a database is a folder of plain files under
// the common application data folder, holding "product" (the id of the product it was made for)
// and "events.txt" (one stored record a line: profile, domain and the event line, tab-separated).
// The marketing text of GetReportsInfo2 is an ad service and stays empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using Microsoft.Win32;
using RepositoryLib;

namespace EllaVanLib
{
    public static class DB_Utils
    {
        public static string UncompatibleDB = string.Empty;
        public static string ScriptName = string.Empty;

        internal static string StoreFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EllaVan", "Databases"); }
        }

        /// <summary>
        /// The folder of the database that ConfigureDB made the product's, or null.
        /// </summary>
        internal static string ProductDatabaseFolder()
        {
            string current = Path.Combine(StoreFolder, "current");
            return File.Exists(current) ? Path.Combine(StoreFolder, File.ReadAllText(current).Trim()) : null;
        }

        public static void SetScriptName(string name)
        {
            ScriptName = name;
        }

        /// <summary>
        /// Creates the database for the product when it is missing and makes it the product's
        /// database.
        /// </summary>
        public static void ConfigureDB(string script, string dbName, bool silent, int productId, int mode, IWin32Window owner, bool showResult)
        {
            string folder = Path.Combine(StoreFolder, dbName);
            Directory.CreateDirectory(folder);
            string product = Path.Combine(folder, "product");
            if (!File.Exists(product))
                File.WriteAllText(product, productId.ToString());
            File.WriteAllText(Path.Combine(StoreFolder, "current"), dbName);
        }

        public static bool CheckDBVersionBeforeSaveProductChanges(string script, string dbName, int productId)
        {
            string product = Path.Combine(Path.Combine(StoreFolder, dbName), "product");
            if (!File.Exists(product))
            {
                UncompatibleDB = " the database " + dbName + " does not exist";
                return false;
            }
            if (File.ReadAllText(product).Trim() != productId.ToString())
            {
                UncompatibleDB = " the database " + dbName + " belongs to another product";
                return false;
            }
            UncompatibleDB = string.Empty;
            return true;
        }

        public static bool GetAREnabled(string db, string productCode)
        {
            return Convert.ToInt32(GetRegistryDBSetting(db, productCode, "AREnabled") ?? 0) == 1;
        }

        public static string GetDBReportManager(string db, string productCode)
        {
            return (GetRegistryDBSetting(db, productCode, "ReportManager") ?? string.Empty).ToString();
        }

        /// <summary>
        /// A value of the product's registry key, or null.
        /// </summary>
        public static object GetRegistryDBSetting(string db, string productCode, string name)
        {
            using (RegistryKey key = AD_Utils.OpenProductKey(productCode))
                return key == null ? null : key.GetValue(name);
        }

        public static RegistryKey GetWorkedRegistryKey(string productCode, string path, bool writable)
        {
            return Registry.LocalMachine.OpenSubKey(path, writable);
        }

        public static string GetReportsInfo2(bool isFullVersion, string title, string reportsTitle, string text, string productCode)
        {
            return string.Empty;
        }
    }
}

namespace RepositoryLib
{
    /// <summary>
    /// Appends the records of gzip event files to the product's database.
    /// </summary>
    public class ELM_DBSaver
    {
        static readonly Regex TimeField = new Regex("(?:^|[#\t])TI~([0-9A-Fa-f]+)#");

        public ProgressBarF pBar;
        public bool bCancel;
        public long TotalRecordsImported;

        readonly string profile;
        readonly string domain;
        readonly List<string> logPaths = new List<string>();
        DateTime from = DateTime.MinValue;
        DateTime to = DateTime.MaxValue;

        public ELM_DBSaver(string profile, string domain) : this(profile, domain, false)
        {
        }

        public ELM_DBSaver(string profile, string domain, bool resolveIP)
        {
            this.profile = profile;
            this.domain = domain;
        }

        public void AddLogPaths(List<string> paths)
        {
            logPaths.AddRange(paths);
        }

        public void ClearLogPaths()
        {
            logPaths.Clear();
        }

        /// <summary>
        /// Only records whose time lies between from and to (UTC, inclusive) are saved.
        /// </summary>
        public void SetDateFilter(DateTime from, DateTime to)
        {
            this.from = from;
            this.to = to;
        }

        static string EventsFile()
        {
            string folder = EllaVanLib.DB_Utils.ProductDatabaseFolder();
            if (folder == null || !Directory.Exists(folder))
                throw new InvalidOperationException("No database is configured for the product.");
            return Path.Combine(folder, "events.txt");
        }

        static bool TryGetTime(string line, out DateTime time)
        {
            Match match = TimeField.Match(line);
            time = match.Success ? Repository.DWORDToTime(Convert.ToUInt32(match.Groups[1].Value, 16)) : DateTime.MinValue;
            return match.Success;
        }

        public void Run()
        {
            TotalRecordsImported = 0;
            using (StreamWriter store = File.AppendText(EventsFile()))
            {
                for (int i = 0; i < logPaths.Count && !bCancel; i++)
                {
                    using (StreamReader reader = new StreamReader(new GZipInputStream(File.OpenRead(logPaths[i]))))
                    {
                        string line;
                        while (!bCancel && (line = reader.ReadLine()) != null)
                        {
                            DateTime time;
                            if (TryGetTime(line, out time) && time >= from && time <= to)
                            {
                                store.WriteLine(profile + "\t" + domain + "\t" + line);
                                TotalRecordsImported++;
                            }
                        }
                    }
                    if (pBar != null)
                        pBar.ShowProgress((i + 1) * 100 / logPaths.Count);
                }
            }
        }

        /// <summary>
        /// Removes the records older than the database's retention: the number of days in its
        /// "retention" file, a year when there is none.
        /// </summary>
        public void DeleteOldEvents()
        {
            string events = EventsFile();
            string retentionFile = Path.Combine(Path.GetDirectoryName(events), "retention");
            int days = File.Exists(retentionFile) ? int.Parse(File.ReadAllText(retentionFile).Trim()) : 365;
            if (!File.Exists(events))
                return;
            DateTime oldest = DateTime.UtcNow.AddDays(-days);
            List<string> kept = new List<string>();
            foreach (string record in File.ReadAllLines(events))
            {
                DateTime time;
                if (!TryGetTime(record, out time) || time >= oldest)
                    kept.Add(record);
            }
            File.WriteAllLines(events, kept);
        }
    }
}
