// Stand-in for the maker's shared library EllaVanLib: the helpers the program calls, written from
// their callers. About, Updater, LicenseHelper and AuditPolicy stand in for Windows hosts and
// services that are not here (see README.md).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices.ActiveDirectory;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace EllaVanLib
{
    public static class XmlUtility
    {
        public static T XmlStr2Obj<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public static string Obj2XmlStr<T>(T obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Creates the file's folder when it is missing.
        /// </summary>
        public static void WriteToFile(string content, string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(path, content);
        }

        public static string ReadFromFile(string path)
        {
            return File.ReadAllText(path);
        }
    }

    public static class AD_Utils
    {
        /// <summary>
        /// The product's settings key under the local machine.
        /// </summary>
        internal static RegistryKey OpenProductKey(string productCode)
        {
            return Registry.LocalMachine.OpenSubKey(@"Software\EllaVan\" + productCode);
        }

        /// <summary>
        /// A full edition's installer leaves Edition = Full under the product's key; without it the
        /// program is the free edition.
        /// </summary>
        public static bool IsFullVersion(string productCode)
        {
            using (RegistryKey key = OpenProductKey(productCode))
                return key != null && string.Equals(key.GetValue("Edition") as string, "Full", StringComparison.OrdinalIgnoreCase);
        }

        public static void GetProductVersionByAssembly(Assembly assembly, out int major, out int minor)
        {
            Version version = assembly.GetName().Version;
            major = version.Major;
            minor = version.Minor;
        }

        public static string GetServer()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// Reverse lookup of an IP address; false for any other text or when no name is found (Mono
        /// then gives back the address itself, in its dotted form).
        /// </summary>
        public static bool ResolveIP(string address, out string hostName)
        {
            hostName = address;
            IPAddress ip;
            if (string.IsNullOrEmpty(address) || !IPAddress.TryParse(address, out ip))
                return false;
            try
            {
                string name = Dns.GetHostEntry(ip).HostName;
                if (string.IsNullOrEmpty(name) || name == ip.ToString())
                    return false;
                hostName = name;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Percent-encodes the characters that separate the fields of an event line ('#', '~'),
        /// line breaks, '%' itself and, with quotes set, '"'. UnescapeString reverses it.
        /// </summary>
        public static string EscapeString(string value, bool quotes)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '%' || c == '#' || c == '~' || c == '\r' || c == '\n' || (quotes && c == '"'))
                    sb.AppendFormat("%{0:X2}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public static string UnescapeString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            return Regex.Replace(value, "%([0-9A-Fa-f]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }

        /// <summary>
        /// '*' stands for any text and '?' for one character; case is ignored.
        /// </summary>
        public static bool IsInWildcards(string value, string pattern)
        {
            if (value == null || pattern == null)
                return false;
            string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        public static void GetDCList_New(string domain, List<string> dcs)
        {
            DirectoryContext context = new DirectoryContext(DirectoryContextType.Domain, domain);
            foreach (DomainController dc in Domain.GetDomain(context).DomainControllers)
                dcs.Add(dc.Name);
        }
    }

    /// <summary>
    /// Product information for the About box. The Win32 system menu is a host feature that is not
    /// here, so AppendSystemMenu adds nothing.
    /// </summary>
    public static class About
    {
        public static string title = string.Empty;
        public static string productCode = string.Empty;
        public static string version = string.Empty;
        public static string licenseHelperInfo = string.Empty;
        public static Image iconImage;
        public static bool bShowUpdSettingsBtn;
        static string productStatus = string.Empty;

        public static void SetProductInfoByAssembly()
        {
            AssemblyName name = (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName();
            title = name.Name;
            version = name.Version.ToString();
        }

        public static void SetProductTypeAndStatus(LicenseHelper helper)
        {
            productStatus = helper.IsFullVersion ? (helper.IsEval() ? "Trial edition" : "Full edition") : "Free edition";
        }

        public static void SetUrlsDefault(string shortCode)
        {
        }

        public static void SetTechSupportDefault()
        {
        }

        public static void SetCheckLicenseInfo(LicenseHelper helper)
        {
            licenseHelperInfo = helper.IsFullVersion ? "No licence" : string.Empty;
        }

        public static void AppendSystemMenu(int handle)
        {
        }

        public static void Show()
        {
            MessageBox.Show(title + Environment.NewLine + "Version " + version + Environment.NewLine + productStatus, "About " + title);
        }
    }

    /// <summary>
    /// Stands in for the maker's update service, which cannot be reached: no update information is
    /// known here.
    /// </summary>
    public class Updater
    {
        public Updater(string title, string productCode, string version, string product)
        {
        }

        public void StartUpdate(string licenseInfo, bool silent)
        {
        }

        public static string GenerateUpdateInfo(string title, string productCode, string version, string product)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// The licence check: no licence key exists here and none is made, so CheckLicense always
    /// refuses.
    /// </summary>
    public class LicenseHelper
    {
        readonly string title;
        readonly bool isMessageBox;

        public LicenseHelper(string productCode, string title, string[] shortCodes, bool isMessageBox, bool isFullVersion, int versionMajor, int versionMinor)
        {
            this.title = title;
            this.isMessageBox = isMessageBox;
            IsFullVersion = isFullVersion;
        }

        public bool IsFullVersion { get; private set; }
        public bool IsLicenseExpired { get { return false; } }
        public bool IsOldLicenseGeneration { get { return false; } }

        public bool CheckLicense()
        {
            Trace.TraceError("No licence is installed for {0}.", title);
            if (isMessageBox)
                MessageBox.Show("No licence is installed for " + title + ".", title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        public bool IsEval()
        {
            return false;
        }

        public int GetDaysLeft()
        {
            return 0;
        }

        public string GenSupportExpireInfo(string productTitle)
        {
            return string.Empty;
        }

        public static string GetOldLicenseGenerationText(bool isHtml, string product)
        {
            return "The licence of " + product + " belongs to an older generation of the product.";
        }
    }

    public static class TraceHelper
    {
        /// <summary>
        /// Traces to trace.log in the folder, which is created when missing.
        /// </summary>
        public static void InitTracing(string folder)
        {
            Directory.CreateDirectory(folder);
            Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(folder, "trace.log")));
            Trace.AutoFlush = true;
        }
    }

    /// <summary>
    /// A horizontal rule.
    /// </summary>
    public class HLine : Label
    {
        public HLine()
        {
            AutoSize = false;
            BorderStyle = BorderStyle.Fixed3D;
        }
    }
}

namespace EllaVanLib.HTML
{
    public class Table
    {
        readonly StringBuilder html = new StringBuilder();

        public Table(string[] headers)
        {
            html.Append("<table border=\"1\" cellpadding=\"3\" cellspacing=\"0\">");
            AppendRow("th", headers);
        }

        public void AddRow(string[] cells)
        {
            AppendRow("td", cells);
        }

        void AppendRow(string tag, string[] cells)
        {
            html.Append("<tr>");
            foreach (string cell in cells)
                html.Append('<').Append(tag).Append('>').Append(WebUtility.HtmlEncode(cell ?? string.Empty)).Append("</").Append(tag).Append('>');
            html.Append("</tr>");
        }

        public override string ToString()
        {
            return html + "</table>";
        }
    }
}

namespace EllaVanLib.Audit
{
    public class Policy
    {
        public enum AccessMask { POLICY_VIEW_AUDIT_INFORMATION = 2 }
        public enum AuditEventOption { SuccessAuditEvents = 1, FailureAuditEvents = 2 }
    }

    /// <summary>
    /// Stands in for the Windows audit policy of a server, which cannot be read here: every query
    /// throws, and the collector then asks for the policy audit types instead.
    /// </summary>
    public class AuditPolicy
    {
        public enum SubauditEventType { SAM, DirectoryService, LogonEvents, AccountLogon }

        readonly string server;

        public AuditPolicy(string server, Policy.AccessMask access)
        {
            this.server = server;
        }

        public bool CheckSubauditState(SubauditEventType type, Policy.AuditEventOption option)
        {
            throw new NotSupportedException("The audit policy of " + server + " cannot be read: there is no Windows audit policy here.");
        }
    }
}

namespace NetWrixLib.TaskScheduler
{
    /// <summary>
    /// Stands in for the Windows Task Scheduler job of the program, which is not here: the job
    /// counts as enabled.
    /// </summary>
    public static class CScheduledTaskMaster
    {
        public static void SetJobName(string name)
        {
        }

        public static bool Disabled
        {
            get { return false; }
        }
    }
}
