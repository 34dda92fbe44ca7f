using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text;

using EllaVanLib;

namespace LogonReporter
{
    /// <summary>
    /// Represent task configration
    /// </summary>
    public class TaskInfo
    {
        /// <summary>
        /// Represents the name of the configuration if there is no special.
        /// </summary>
        public const string DefaultProfileName = "Default";
        /// <summary>
        /// Each profile keeps this file name inside its own subfolder of SettingsFolder, so the
        /// full path is SettingsFolder\&lt;profile&gt;\settings.xml.
        /// </summary>
        private const string SettingsFileName = "settings.xml";
        
        /// <summary>
        /// Represent folder there is stored configuration files.
        /// </summary>
        public static string SettingsFolder = Path.Combine(Program.WorkFolder, "Settings");

        /// <summary>
        /// Represents profile name.
        /// </summary>
        private string _profile;
        
        /// <summary>
        /// Represents domain for caollect logons.
        /// </summary>
        private string _domain;
        
        /// <summary>
        /// Represents type of computers where we should collect logons.
        /// </summary>
        private ComputerType _computerType;

        /// <summary>
        /// Represents configuration for collection.
        /// </summary>
        private CollectConfiguration _collectConfiguration = new CollectConfiguration();
        
        /// <summary>
        /// Represents configuration for reporting.
        /// </summary>
        private CollectConfiguration _reportingConfiguration = new CollectConfiguration();
        
        /// <summary>
        /// Represents for spicify collect logons from OUs only
        /// </summary>
        private bool _fromOuOnly;
        
        /// <summary>
        /// Represents OUs list when spicify collect logons from OUs only
        /// </summary>
        private List<string> _ous = new List<string>();

        /// <summary>
        /// Represents value about whether to process from selected computers.
        /// </summary>
        private bool _isExcludedComputers;

        /// <summary>
        /// Represents value about whether to enable LightAgent for collect logons
        /// </summary>
        private bool _useAgents = true;


        /// <summary>
        /// Represents a collection of computers sids that are excluded from processing
        /// </summary>
        private List<string> _excludedComputerSIDs = new List<string>();
        
        /// <summary>
        /// Represents value about whether to enabe mail alerts to each failemail or interactive logon.
        /// </summary>
        private bool _enable = true;

        /// <summary>
        /// Represents value about whether to enable long term archiving.
        /// </summary>
        private bool _useLongArchiving;
        
        /// <summary>
        /// Represents value about long term archiving period in years.
        /// </summary>
        private int _longArchivingPeriod;
        
        /// <summary>
        /// Represents list of email to which mail alerts should be sended.
        /// </summary>
        private List<string> _emails = new List<string>();
        
        /// <summary>
        /// Represents mail server from which should be send mail alerts.
        /// </summary>
        private string _smtpServer;
       
        /// <summary>
        /// Represents mail from which should be send email alerts.
        /// </summary>
        private string _smtpFrom;
        
        /// <summary>
        /// Represents port number for connecting SMTP server.
        /// </summary>
        private int _smtpPort;
        
        /// <summary>
        /// Represents database path for saving collected logons.
        /// </summary>
        private string _repositoryPath;

        /// <summary>
        /// Represents timespan when you send report daily passed from 00:00.
        /// </summary>
        private TimeSpan _dailyReportTime;

        /// <summary>
        /// Represents value about whether we should send mail when report generated.
        /// </summary>
        private bool _sendMail;

        /// <summary>
        /// Represents list of email to which reports should be sended.
        /// </summary>
        private List<string> _reportingEmails = new List<string>();
        
        /// <summary>
        /// Represents value about whether we need to resolve address IP.
        /// </summary>
        private bool _resolveIP;

        /// <summary>
        /// Represents value about whether to enable granular audit.
        /// </summary>
        private bool _isGranularAudit;
        
        /// <summary>
        /// Creates new instance of TaskInfo class.
        /// </summary>
        public TaskInfo() { }

        #region Properties

        /// <summary>
        /// Represents profile name.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Profile
        {
            // Not serialized; Load sets it from the folder name, so renaming the folder renames
            // the profile.
            get { return _profile; }
            set { _profile = value; }
        }

        /// <summary>
        /// Represents full path to database with configuration and logons.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string FullRepositoryPath
        {
            // Each domain gets its own subfolder under the repository path, e.g. "C:\Work\db" and
            // "corp.local" give "C:\Work\db\corp.local". Throws if either part is null.
            get { return Path.Combine(_repositoryPath, _domain); }
        }

        /// <summary>
        /// Represents domain for caollect logons.
        /// </summary>
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }
       
		/// <summary>
        /// Represents type of computers where we should collect logons.
        /// </summary>
        public ComputerType ComputerType
        {
            get { return _computerType; }
            set { _computerType = value; }
        }

        /// <summary>
        /// Represents configuration for reporting.
        /// </summary>
        public CollectConfiguration ReportingConfiguration
        {
            get { return _reportingConfiguration; }
            set { _reportingConfiguration = value; }
        }

        /// <summary>
        /// Represents configuration for collection.
        /// </summary>
        public CollectConfiguration CollectConfiguration
        {
            get { return _collectConfiguration; }
            set { _collectConfiguration = value; }
        }

        /// <summary>
        /// Represents for spicify collect logons from OUs only
        /// </summary>
        public bool FromOuOnly
        {
            get { return _fromOuOnly; }
            set { _fromOuOnly = value; }
        }

        /// <summary>
        /// Resolves the dns name.
        /// </summary>
        /// <value><c>true</c> if [resolve dns name]; otherwise, <c>false</c>.</value>
        public bool ResolveIP
        {
            get
            {
                return _resolveIP;
            }
            set
            {
                _resolveIP = value;
            }
        }

        /// <summary>
        /// Represents value about whether we should send mail when report generated.
        /// </summary>
        public bool SendMail
        {
            get { return _sendMail; }
            set { _sendMail = value; }
        }
        
        /// <summary>
        /// Represents OUs list when spicify collect logons from OUs only
        /// </summary>
        public List<string> Ous
        {
            get { return _ous; }
            set { _ous = value; }
        }
        
        /// <summary>
        /// Represents list of email to which reports should be sended.
        /// </summary>
        public List<string> ReportingEmails
        {
            get { return _reportingEmails; }
            set { _reportingEmails = value; }
        }

        /// <summary>
        /// Represents value about whether to process from selected computers.
        /// </summary>
        public bool IsExcludedComputers
        {
            get { return _isExcludedComputers; }
            set { _isExcludedComputers = value; }
        }

        /// <summary>
        /// Represents a collection of computers sids that are excluded from processing
        /// </summary>
        public List<string> ExcludedComputerSIDs
        {
            // Used with IsExcludedComputers; the list is kept and saved even when that flag is
            // off.
            get { return _excludedComputerSIDs; }
            set { _excludedComputerSIDs = value; }
        }

        /// <summary>
        /// Represents value about whether to enable LightAgent for collect logons
        /// </summary>
        public bool UseAgents
        {
            get { return _useAgents; }
            set { _useAgents = value; }
        }

        /// <summary>
        /// Represents value about long term archiving period in years.
        /// </summary>
        public int LongArchivingPeriod
        {
            get { return _longArchivingPeriod; }
            set { _longArchivingPeriod = value; }
        }

        /// <summary>
        /// Represents list of email to which mail alerts should be sended.
        /// </summary>
        public List<string> Emails
        {
            get { return _emails; }
            set { _emails = value; }
        }

        /// <summary>
        /// Represents mail server from which should be send mail alerts.
        /// </summary>
        public string SmtpServer
        {
            get { return _smtpServer; }
            set { _smtpServer = value; }
        }

        /// <summary>
        /// Represents mail from which should be send email alerts.
        /// </summary>
        public string SmtpFrom
        {
            get { return _smtpFrom; }
            set { _smtpFrom = value; }
        }

        /// <summary>
        /// Represents port number for connecting SMTP server.
        /// </summary>
        public int SmtpPort
        {
            get { return _smtpPort; }
            set { _smtpPort = value; }
        }

        /// <summary>
        /// Represents database path for saving collected logons.
        /// </summary>
        public string RepositoryPath
        {
            get { return _repositoryPath; }
            set { _repositoryPath = value; }
        }
        
        /// <summary>
        /// Represents value about whether the task is enabled.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Enable
        {
            // Not serialized, so after Load it keeps its field default of true whatever was saved.
            get { return _enable; }
            set { _enable = value; }
        }

        /// <summary>
        /// Represents value about whether to enable long term archiving.
        /// </summary>
        public bool UseLongArchiving
        {
            get { return _useLongArchiving; }
            set { _useLongArchiving = value; }
        }

        /// <summary>
        /// Represents timespan when you send report daily passed from 00:00.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TimeSpan DailyReportTime
        {
            // Not serialized directly; it is saved through DailyReportTimeXml as text.
            get { return _dailyReportTime; }
            set { _dailyReportTime = value; }
        }

        /// <summary>
        /// Represents DailyReportTime as string.
        /// </summary>
        [System.Xml.Serialization.XmlElement("DailyReportTime")]
        public string DailyReportTimeXml
        {
            // Stored as text in an element named "DailyReportTime". For example, 3 hours gives
            // "03:00:00".
            get { return _dailyReportTime.ToString(); }
            // Parse throws on bad or empty text; Load catches that and falls back to the whole
            // default task.
            set { _dailyReportTime = TimeSpan.Parse(value); }
        }
        
        /// <summary>
        /// Represents value about whether to enable granular audit .
        /// </summary>
        public bool IsGranularAudit
        {
            get { return _isGranularAudit; }
            set { _isGranularAudit = value; }
        }
        
        #endregion

        #region Methods

        #region Static methods

        /// <summary>
        /// Returns default task.
        /// </summary>
        /// <returns></returns>
        public static TaskInfo GetDefault()
        {
            // USERDNSDOMAIN is only set for a domain logon. Without it the defaults use the
            // placeholder "domain.local".
            string domain = System.Environment.GetEnvironmentVariable("USERDNSDOMAIN");
            domain = string.IsNullOrEmpty(domain) ? "domain.local" : domain.ToLower();
            TaskInfo taskInfo = new TaskInfo();
            taskInfo._enable = true;
            taskInfo._profile = DefaultProfileName;
            taskInfo._domain = domain;
            // By default, logons are collected from domain controllers and servers but not
            // workstations.
            taskInfo._computerType = ComputerType.DomainController | ComputerType.Server;
            
            // The collection configuration is left at its own defaults. Only the reporting
            // configuration is tuned below.
            taskInfo._collectConfiguration = new CollectConfiguration();
            
            taskInfo._reportingConfiguration = new CollectConfiguration();
            // Reporting defaults: report password changes and resets in both outcomes, report
            // lockouts and unlocks, and report every logon and logoff type only when it fails.
            taskInfo.ReportingConfiguration.ChangePassword = AuditType.Successful | AuditType.Failure;
            taskInfo.ReportingConfiguration.LockedOut = true;
            taskInfo.ReportingConfiguration.Logoff.Batch = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logoff.CachedInteractive = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logoff.Interactive = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logoff.Network = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logoff.NetworkCleartext = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logoff.NewCredentials = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logoff.RemoteInteractive = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logoff.Service = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logoff.Unlock = AuditType.Failure;
            taskInfo.ReportingConfiguration.LogoffUserInitiated = false;
            taskInfo.ReportingConfiguration.Logon.Batch = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logon.CachedInteractive = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logon.Interactive = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logon.Network = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logon.NetworkCleartext = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logon.NewCredentials = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logon.RemoteInteractive = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logon.Service = AuditType.Failure;
            taskInfo.ReportingConfiguration.Logon.Unlock = AuditType.Failure;
            taskInfo.ReportingConfiguration.ResetPassword = AuditType.Successful | AuditType.Failure;
            taskInfo.ReportingConfiguration.Unlocked = true;
            taskInfo._useAgents = true;
            // A period of one year is set, but long archiving stays off because _useLongArchiving
            // keeps its default of false.
            taskInfo._longArchivingPeriod = 1;
            taskInfo._emails = new List<string>();
            taskInfo._emails.Add("security@" + domain);
            taskInfo._smtpFrom = "security@" + domain;
            taskInfo._smtpServer = domain;
            taskInfo._smtpPort = 25;
            taskInfo._repositoryPath = Path.Combine(Program.WorkFolder, "db");
            // Daily report time is three hours after midnight.
            taskInfo._dailyReportTime = new TimeSpan(3, 0, 0);
            taskInfo._sendMail = false;
            taskInfo._resolveIP = false;
            taskInfo._reportingEmails.Add("security@" + domain);
            taskInfo._isGranularAudit = false;
            return taskInfo;
        }

       /// <summary>
        /// used in FULLVERSION only
        /// </summary>
        /// <param name="taskInfo"></param>
        public static void LimitFullVersionFeatures(ref TaskInfo taskInfo)
        {
            // Forces archiving off and resets the period to one year, whatever was loaded.
            taskInfo._longArchivingPeriod = 1;
            taskInfo._useLongArchiving = false;
        }


        /// <summary>
        /// Loads TaskInfo from settings file by profile.
        /// </summary>
        /// <param name="profile">Profile name.</param>
        /// <returns>Instance of TaskInfo class.</returns>
        public static TaskInfo Load(string profile)
        {
            TaskInfo taskInfo;
            // The profile name becomes a folder name, so it must be a valid path segment.
            string settingsFile = Path.Combine(SettingsFolder, profile);
            settingsFile = Path.Combine(settingsFile,SettingsFileName);
            try
            {
                string text = File.ReadAllText(settingsFile);
                // Missing, unreadable or malformed files all land in the catch, so Load never
                // throws for a bad file.
                taskInfo = XmlUtility.XmlStr2Obj<TaskInfo>(text);
            }
            catch(Exception exc)
            {
                Trace.TraceWarning("Bad profile {0} - {1}. Default values used", settingsFile, exc.Message);
                Trace.TraceWarning("File settings.xml will not be re-written");
                // The defaults are only returned, not written, so the bad file stays on disk until
                // Save is called.
                taskInfo = GetDefault();
            }

            // Set after deserialization because Profile is excluded from the XML; this also
            // replaces "Default" from GetDefault.
            taskInfo._profile = profile;
            return taskInfo;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Save task properties to settings file.
        /// </summary>
        public void Save()
        {
            string text;
            string settingsFile = Path.Combine(SettingsFolder, this._profile);
            settingsFile = Path.Combine(settingsFile,SettingsFileName);
            
            try
            {
                // Only the top settings folder is created here. The per-profile subfolder is left
                // to WriteToFile.
                if (!Directory.Exists(SettingsFolder))
                {
                    Directory.CreateDirectory(SettingsFolder);
                }
               
                text = XmlUtility.Obj2XmlStr<TaskInfo>(this);

                XmlUtility.WriteToFile(text, settingsFile);
                Trace.TraceInformation(this.ToString());
            }
            catch(Exception exc)
            {
                // Failures are only traced, not thrown, so callers cannot tell whether the save
                // succeeded. Every inner exception message is logged.
                Trace.TraceWarning("Failed to write {0}", settingsFile);
                for (Exception tmp = exc; tmp != null; tmp = tmp.InnerException)
                {
                    Trace.TraceWarning(tmp.Message);
                }
            }
        }
                
        /// <summary>
        /// Represents task as string.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine("Task:");
            result.Append("	Enable = ");
            result.AppendLine(_enable.ToString());
            result.Append("	Domain = ");
            result.AppendLine(_domain);
            result.Append("	ComputerType = ");
            result.AppendLine(_computerType.ToString());
            result.Append("	FromOuOnly = ");
            result.AppendLine(_fromOuOnly.ToString());
            result.Append("	Ous = ");
            result.AppendLine(string.Join(", ", _ous.ToArray()));
            result.Append("	IsExcludedComputers = ");
            result.AppendLine(_isExcludedComputers.ToString());
            result.Append("	ExcludedComputerSIDs = ");
            result.AppendLine(string.Join(", ", _excludedComputerSIDs.ToArray()));
            result.AppendLine("	CollectConfiguration:");
            result.AppendLine(AddTabsToRight(_collectConfiguration.ToString(), 2));
            result.AppendLine("	ReportingConfiguration:");
            result.AppendLine(AddTabsToRight(this.ReportingConfiguration.ToString(), 2));
            result.Append("	RepositoryPath = ");
            result.AppendLine(_repositoryPath);
            result.Append("	UseAgents = ");
            result.AppendLine(_useAgents.ToString());
            result.Append("	UseLongArchiving = ");
            result.AppendLine(_useLongArchiving.ToString());
            result.Append("	Emails = ");
            result.AppendLine(string.Join("; ", _emails.ToArray()));
            result.Append("	SmtpServer = ");
            result.AppendLine(_smtpServer);
            result.Append("	SmtpPort = ");
            result.AppendLine(_smtpPort.ToString());
            result.Append("	DailyReportTime = ");
            result.AppendLine(_dailyReportTime.ToString());
            result.Append("	SendMail = ");
            result.AppendLine(_sendMail.ToString());
            // These lines are indented with spaces, not a tab like the lines above.
            result.Append("   ReportingEmails = ");
            result.AppendLine(string.Join("; ", _reportingEmails.ToArray()));
            result.Append("   ResolveDnsName = ");
            result.AppendLine(_resolveIP.ToString());
            result.Append("   IsGranularAudit = ");
            result.AppendLine(_isGranularAudit.ToString());
            return result.ToString();
        }

        /// <summary>
        /// Adds tabs.
        /// </summary>
        /// <param name="str">String.</param>
        /// <param name="tabCount">Tabs count.</param>
        /// <returns></returns>
        private static string AddTabsToRight(string str, int tabCount)
        {
            string tabs = string.Empty;
            while (tabCount > 0)
            {
                tabs += '\t';
                tabCount--;
            }

            // Each nested line is indented by the same tabs, and trailing blank lines are trimmed.
            // For example, "a\r\nb" with 2 gives "\t\ta\r\n\t\tb".
            return (tabs + str.Replace(Environment.NewLine, Environment.NewLine + tabs)).TrimEnd();
        }

        #endregion

        #endregion        
    }
}
