/*
 * Main sets up tracing and crash handlers, rewrites one registry setting and reads the trace
 * level. It then picks a component from the first command-line argument and loads the named task
 * profile. A failed license check ends the run before any component starts. Otherwise About data
 * is filled in, and RunApplication either opens one of three windows or runs the report job.
 * ErrorManager and licenseHelper are static state set by Main and read by the helpers, so
 * InitErrorManager must run before any error is added or mailed.
 */
namespace LogonReporter
{
	#region References
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Windows.Forms;
	using LogonReporter;
	using Microsoft.Win32;
	using NetWrixLib;
	using EllaVanLib;
	using NetWrixLib.TaskScheduler;
	using RepositoryLib;
	#endregion

	public static class Program
	{
		public const int DefaultTriggerInterval = 10;

		#region Fields
		public static ErrorManager ErrorManager;

		public static LicenseHelper licenseHelper;

		public static int ProductId = 11;
		public static string Vendor = "NetWrix";
		public static string ProductCode = "EventLogReporter";
		public static string Title = Vendor + " " + ProductCode;
		public static string[] ProductShortCode = new string[] { StringDecoder.LookupString(732146613) };
		/// <summary>
		/// Static initializers run in text order, so Vendor and ProductCode above are already set
		/// when this path is built; moved above them, Path.Combine would get null and the type
		/// would fail to load.
		/// </summary>
		public static string WorkFolder = GetGlobalWorkingPath();
		public static int TraceLevel = 0;
		public static bool IsFullVersion = AD_Utils.IsFullVersion(ProductCode);
		/// <summary>
		/// The vendor and product key prefixes that Main reads TraceLevel under.
		/// </summary>
		public static string UpdaterRegKeyUsers = StringDecoder.LookupString(732146413);
		public static string UpdaterRegKeyDefs = StringDecoder.LookupString(732146356);
		#endregion

		private static string GetGlobalWorkingPath()
		{
			String path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);

			path = Path.Combine(path, Vendor);
			path = Path.Combine(path, ProductCode);

			return path;
		}

		[STAThread]
		static void Main(string[] args)
		{
			#region Process args
			// Tracing starts first so every later step, including the failures caught below, is
			// written to the log under WorkFolder.
			TraceHelper.InitTracing(WorkFolder);

			// Two blank entries separate this run's lines from earlier runs in the same log.
			Trace.TraceInformation(String.Empty);
			Trace.TraceInformation(String.Empty);

			String argsText = String.Empty;
			foreach (String word in args)
			{
				argsText += word + " ";
			}
			Trace.TraceInformation("Program started with args = " + argsText.Trim());

			// Add the event handler for handling UI thread exceptions to the event.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

			bool IsMessageBox = false;
			TaskInfo profile = null;

			ApplicationComponent workType = ApplicationComponent.Configurator;

			try
			{
				// This runs before the trace level is read, so a level stored with bars is already
				// a plain DWord when it is parsed.
				MergeLocalSettingToVendorSettings(StringDecoder.LookupString(732146222), ProductCode);
			}
			catch (Exception ex)
			{
				Trace.TraceError("Failed to reload vendor settings. Error: {0}", ex.Message);
			}

			try
			{
				// The vendor key wins; the product key is read only when the first value is
				// missing or not a number. GetRegistryValue gives an empty string for a missing
				// key or value, which TryParse rejects. For example, a DWord 3 under the vendor
				// key comes back as "3" and sets level 3.
				if (!Int32.TryParse(GetRegistryValue(UpdaterRegKeyUsers + ProductCode, "TraceLevel"), out TraceLevel)
					&& !Int32.TryParse(GetRegistryValue(UpdaterRegKeyDefs + ProductCode, "TraceLevel"), out TraceLevel))
				{
					TraceLevel = 0;
				}

				Trace.WriteLine("Current tracing level = " + TraceLevel);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Init trace error: " + ex.ToString());
				Trace.WriteLine("Current tracing level = " + TraceLevel);
			}

			try
			{
				Trace.TraceInformation("Run with {0} version parameters.", IsFullVersion ? "full" : "free");

				// Worker and completion-port threads are both capped at the value of
				// DefaultTriggerInterval, 10. The minimum of 5 lets that many start at once
				// without the pool's gradual thread injection.
				ThreadPool.SetMaxThreads(DefaultTriggerInterval, DefaultTriggerInterval);

				// SetMinThreads to avoid delays in MT applications.
				ThreadPool.SetMinThreads(5, 5);

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				workType = GetAppWorkType(args);
				// Only the Notifier runs without message boxes; it reports problems through
				// ErrorManager and mail instead.
				IsMessageBox = ApplicationComponent.Notifier != workType;
				Trace.TraceInformation("App work type is {0} -> MessageBox = {1}", workType.ToString(), IsMessageBox);

				int productVersionMajor, productVersionMinor;
				AD_Utils.GetProductVersionByAssembly(Assembly.GetExecutingAssembly(), out productVersionMajor, out productVersionMinor);
				licenseHelper = new LicenseHelper(ProductCode, Title, ProductShortCode, IsMessageBox, IsFullVersion, productVersionMajor, productVersionMinor);

				// Falls back to the "default" profile when the first argument has no profile
				// prefix.
				string selectedTaskProfile = GetProfileArgValue(args);
				profile = TaskInfo.Load(selectedTaskProfile);
				// The scheduled task's enabled state overrides whatever the saved profile says.
				profile.Enable = GetJobEnable(Title);

				if (!IsFullVersion)
					TaskInfo.LimitFullVersionFeatures(ref profile);

				// Must precede the license check, which adds to ErrorManager and mails its new
				// errors.
				InitErrorManager(profile);

				// Only the full version is license-checked. When the check fails, only the
				// Notifier records error 151 and mails it. Either way Main returns without
				// starting a component.
				if (IsFullVersion && !licenseHelper.CheckLicense())
				{
					if (IsMessageBox == false)
					{
						string msg = licenseHelper.IsLicenseExpired ? ResourceStrings.GetMessage08() : ResourceStrings.GetMessage23();

						if (licenseHelper.IsOldLicenseGeneration)
							msg = LicenseHelper.GetOldLicenseGenerationText(true, StringDecoder.LookupString(732140374));

						Trace.TraceError(msg);
						ErrorManager.Add(new Error(151, msg, StringDecoder.LookupString(732141605)));
						SendNewErrorNotification(profile);
					}
					return;
				}

				// Must run before RunApplication, which builds the Updater from About's title,
				// product code and version.
				AboutInit();

				// Run App
				RunApplication(workType, profile);
			}
			catch (Exception ex)
			{
				string Err = ResourceStrings.GetMessage05() + ex.Message + Environment.NewLine + ex.StackTrace;
				Trace.TraceInformation(Err);

				// A Notifier failure is only traced, since no user is there to see a box.
				if (IsMessageBox)
					MessageBox.Show(Err, ResourceStrings.GetMessage22(), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			#endregion
		}

		/// <summary>
		/// A value that holds '|' is rewritten as a DWord with the bars removed. The vendor key is
		/// used if it has the value, otherwise the product key. A failure while rewriting is traced
		/// and leaves the value as it was.
		/// </summary>
		private static void MergeLocalSettingToVendorSettings(string localValueName, string productCode)
		{
			string path_vendor = UpdaterRegKeyUsers + productCode;
			string path_product = UpdaterRegKeyDefs + productCode;

			string subkeyname = path_vendor;
			string value = GetRegistryValue(path_vendor, localValueName);
			if (string.IsNullOrEmpty(value))
			{
				value = GetRegistryValue(path_product, localValueName);
				subkeyname = path_product;

			}

			if (string.IsNullOrEmpty(value))
				return;

			if (!value.Contains("|"))
				return;

			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkeyname, true))
				{
					// Example: a stored string "5|" becomes "5" and is written back as DWord 5.
					// Leftover text that is not a number throws and is traced by the catch.
					int dword = Convert.ToInt32(value.Replace("|", string.Empty).Trim());
					key.DeleteValue(localValueName);
					key.SetValue(localValueName, dword, RegistryValueKind.DWord);
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("Failed to rewrite the setting {0}: {1}", localValueName, ex);
			}
		}
		/// <summary>
		/// Reads under HKEY_LOCAL_MACHINE. A missing key or value gives an empty string, and a
		/// non-string value is turned into text, so a DWord 7 comes back as "7".
		/// </summary>
		public static string GetRegistryValue(string full_path, string ValueName)
		{
			string value = string.Empty;
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(full_path))
			if (key != null)
			{
				object rawValue = key.GetValue(ValueName);
				if (rawValue != null)
					value = rawValue.ToString();
			}

			return value;
		}

		private static void InitErrorManager(TaskInfo profile)
		{
			// The file sits at SettingsFolder, then the profile name, then a fixed file name, so
			// each profile keeps its own error state.
			string startup_time_file = Path.Combine(TaskInfo.SettingsFolder, profile.Profile);
			startup_time_file = Path.Combine(startup_time_file, StringDecoder.LookupString(732146447));

			ErrorManager = new ErrorManager(startup_time_file, profile.DailyReportTime);
		}

		private static void RunApplication(ApplicationComponent workType, TaskInfo profile)
		{
			Updater update = new Updater(
				About.title,
				About.productCode,
				About.version,
				ProductCode);

			// Every component except the Notifier starts the updater before showing its window.
			// The Notifier runs its job on this thread and then returns.
			switch (workType)
			{

				case ApplicationComponent.Configurator:
					update.StartUpdate(About.licenseHelperInfo, false);
					Application.Run(new MainDlg(profile));
					break;
				case ApplicationComponent.Notifier:
					ReportJob job = new ReportJob(profile, ErrorManager);
					job.Execute();
					break;
				case ApplicationComponent.EventViewer:
					update.StartUpdate(About.licenseHelperInfo, false);
					FormEventViewer viewer = new FormEventViewer(profile.FullRepositoryPath, profile.Profile);
					// When no events are found the window is never shown and the program just
					// ends; the importer below works the same way.
					if (viewer.EventsFound)
					{
						Application.Run(viewer);
					}
					break;
				case ApplicationComponent.DbImporter:
					update.StartUpdate(About.licenseHelperInfo, false);
					DBImporter importer = new DBImporter(profile);
					if (importer.EventsFound)
					{
						Application.Run(importer);
					}
					break;
				default:
					throw new Exception(StringDecoder.LookupString(732146682));
			}
		}

		private static void AboutInit()
		{
			About.SetProductInfoByAssembly();
			About.iconImage = ResourceStrings.GetIcon().ToBitmap();
			About.SetProductTypeAndStatus(licenseHelper);

			About.productCode = StringDecoder.LookupString(732140374) + (IsFullVersion ? StringDecoder.LookupString(732146624) : StringDecoder.LookupString(732146655));
			About.SetUrlsDefault(StringDecoder.LookupString(732146613));
			About.SetTechSupportDefault();
			About.SetCheckLicenseInfo(licenseHelper);
			About.title = Title;
			About.bShowUpdSettingsBtn = true;
		}

		private static string GetProfileArgValue(string[] args)
		{
			string value = "default";

			// The prefix match ignores case. Example: with prefix P, "Pweekly" selects profile
			// "weekly". Such an argument is none of -c, -e or -i, so GetAppWorkType also makes the
			// run a Notifier run unless it exactly equals one of those switches.
			if (args.Length == 0 || string.IsNullOrEmpty(args[0]) || !args[0].StartsWith(ResourceStrings.GetMessage03(), StringComparison.OrdinalIgnoreCase))
				return value;

			value = args[0].Substring(ResourceStrings.GetMessage03().Length);

			return value;
		}

		#region Job registration functions
		private static bool GetJobEnable(string jobName)
		{
			// Any scheduler error counts as enabled, so a lookup failure never turns the job off.
			bool result = true;
			try
			{
				CScheduledTaskMaster.SetJobName(jobName);
				result = !CScheduledTaskMaster.Disabled;
			}
			catch (Exception ex)
			{
				Trace.TraceError("Failed to GetJobEnable by Job name.Error: {0}", ex.Message);
				result = true;
			}
			return result;
		}
		#endregion

		#region Error handlers
		/// <summary>
		/// Thread exceptions handler 
		/// </summary>
		static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Trace.TraceError(StringDecoder.LookupString(732146574) + sender + Environment.NewLine + e.Exception.ToString());
		}


		/// <summary>
		/// Unhandled exception handler 
		/// </summary>
		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Trace.TraceError(StringDecoder.LookupString(732146574) + sender + Environment.NewLine + e.ExceptionObject.ToString());

			// Logs whether the runtime will terminate the process; the handler only traces and
			// does not stop termination.
			Trace.TraceInformation(e.IsTerminating.ToString());
		}
		#endregion

		#region Utility functions
		private static ApplicationComponent GetAppWorkType(string[] args)
		{
			// No arguments or -c opens the Configurator, -e the event viewer, and -i the importer.
			// Every other first argument, a profile argument included, gives the Notifier.
			// Matching ignores case.
			if (args.Length == 0 ||
				(args.Length > 0 &&
				args[0].Equals("-c", StringComparison.OrdinalIgnoreCase)))
			{
				return ApplicationComponent.Configurator;
			}
			else
			{
				if (args[0].Equals("-e", StringComparison.OrdinalIgnoreCase))
				{
					return ApplicationComponent.EventViewer;
				}
				else if (args[0].Equals("-i", StringComparison.OrdinalIgnoreCase))
				{
					return ApplicationComponent.DbImporter;
				}

			}

			return ApplicationComponent.Notifier;
		}
		#endregion End utility functions

		private static void SendNewErrorNotification(TaskInfo profile)
		{
			Error lastError;
			string body = string.Empty;
			// Each new error's message is formatted into the body. A single mail goes out only
			// when at least one error was added.
			foreach (Error error in ErrorManager.GetNewErrors())
			{
				lastError = error;
				body += String.Format(StringDecoder.LookupString(732145717),
					lastError.Message);
			}
			if (!string.IsNullOrEmpty(body))
			{
				ReportMailer mail = new ReportMailer(profile);
				mail.SendSimpleReport(body);
			}
		}
	}
}
