/*
 * Runs one collection and reporting cycle. Execute clears "*.ev*" files from the repository,
 * builds the native collector filters and a list of target computers, runs EventCollector, and
 * turns its reports into errors. It then rewrites the new event files, may load them into a
 * database, and prunes old events. The first run on a new day at or after the configured report
 * time also archives files, mails reports and deletes old database events. Other runs only mail
 * new errors. The step methods share state through fields and through the static
 * EventCollector.m_lstReport, so the order of calls in Execute matters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;
using System.Reflection;
using System.IO;
using System.Data.SqlClient;
using EllaVanLib;
using LogonReporter;
using RepositoryLib;
using LogonReporter.EventProcessing;
using LogonReporter.EventFilesProcessing;


	internal sealed class ReportJob {
		private TaskInfo m_Task;
		private ErrorManager m_ErrorManager;
		/// <summary>
		/// Stays null unless ProcessELMLogs creates it. Execute checks for null before deleting old
		/// database events.
		/// </summary>
		private ELM_DBSaver m_ELMDBSaver;
		/// <summary>
		/// Set to true only by PrepareCleanAdevtEnvironment, when the registry value useLocalTime
		/// is 1. ProcessELMLogs reads it to decide between starting the external loader and loading
		/// files itself.
		/// </summary>
		private bool m_hasLoader;
		/// <summary>
		/// Files written by the FilteringEventRewriter in ProcessAdevtCleanedFiles and read back by
		/// SendEventReports. It stays empty unless the daily branch ran with SendMail set.
		/// </summary>
		private List<string> m_ReportFiles = new List<string>();
		/// <summary>
		/// Paths deleted in Execute's finally block, whether or not the run succeeded.
		/// </summary>
		private List<string> m_TempLR = new List<string>();

		public ReportJob(TaskInfo task, ErrorManager errorManager)
		{
			this.m_Task = task;
			this.m_ErrorManager = errorManager;
		}
		
		/// <summary>
		/// Deletes every file under rootPath and its subdirectories that matches "*.ev*". A missing
		/// root does nothing. A file that can't be deleted is traced and skipped, and a failure
		/// while listing files is traced instead of thrown.
		/// </summary>
		private void EmptyRepository(string rootPath) {
			try {
				if (!Directory.Exists(rootPath)) {
					return;
				}
				string[] files = Directory.GetFiles(rootPath, "*.ev*", SearchOption.AllDirectories);
				foreach (string file in files) {
					try {
						File.Delete(file);
					} catch (Exception ex) {
						Trace.TraceError("Error on deleting " + file + ": " + ex.Message);
					}
				}
			} catch (Exception ex2) {
				Trace.WriteLine(ex2.ToString());
			}
		}
		
		public void Execute()
		{
			Trace.WriteLine(Strings.workflow_start);             
			this.EmptyRepository(this.m_Task.FullRepositoryPath);
			Trace.WriteLine(Strings.starting_to_collect_to_repository);
			EventCollectorLib.Filters filters = null;
			try {
				Trace.TraceInformation(Strings.building_filters);                
				// The filters are built before the computer list, so a failure here ends Execute
				// before any collection runs.
				filters = this._initFilter();
				// Narrows the computers in stages: by computer type, then to the configured OUs,
				// then without the excluded ones, and finally with repeated names removed.
				List<string> list = ComputerLookup.FilterComputersByType(this.m_Task.Domain, this.m_Task.ComputerType);
				if (this.m_Task.FromOuOnly) {
					list = this.GetComputersFromSpecificOU(list);
				}
				if (this.m_Task.IsExcludedComputers) {
					list = this.FilterExcludedComputers(list);
				}
				list = _CleanupDoubles(list);
				string path = string.Empty;
				Assembly  entryAssembly = Assembly.GetEntryAssembly();
				if (entryAssembly != null) {
					path = Path.GetDirectoryName(entryAssembly.Location);
					path = Path.Combine(path, Strings.omit_errors_filename);
				}
				Omission omission = new Omission(path);
				// An empty list skips collection but not the steps that follow it, so rewriting,
				// database loading and pruning still run.
				if (list.Count > 0) {
					try {
						// CollectErrorsFromCollector only runs when Collect returns normally. An
						// exception is traced, and it is recorded as error 136 unless its text
						// matches the omission list.
						EventCollector collector = new EventCollector(list,this.m_Task.FullRepositoryPath,this.m_Task.UseAgents,filters,this.m_Task.IsGranularAudit);
						collector.Collect();
						this.CollectErrorsFromCollector();
					} catch(Exception ex) {
						string msg = string.Format(Strings.collect_error, ex);
						Trace.TraceError(msg);
						bool isOmitted = omission.IsOmitErrOrWarning(msg);
						if (isOmitted) {
							Trace.TraceInformation(Strings.error_omitted);                
						} else {
							this.m_ErrorManager.Add(new Error(136, msg, Strings.agent_error));                            
						}
					}
                    
				} else {
					string msg = ResourceStrings.GetMessage01();
					Trace.TraceError(msg);
					this.m_ErrorManager.Add(new Error(137, msg, Strings.agent_error)); 
				}
				// ReduceNewAdevtFiles must run before ProcessELMLogs, because it sets m_hasLoader,
				// which ProcessELMLogs reads.
				this.ReduceNewAdevtFiles();
				this.ProcessELMLogs();
				this.ManageOldEvents();
                DailyActionState dailyState= new DailyActionState();
				var statePath = Path.Combine(TaskInfo.SettingsFolder, m_Task.Profile);
				statePath = Path.Combine(statePath, Strings.daily_state_filename);
                dailyState.Load(statePath);
				// The year test covers a year change. For example, a stored day 365 and a current
				// day 1 of the next year fails the day test but passes the year test.
				var isDayChanged = DateTime.Now.DayOfYear > dailyState.DateTime.DayOfYear ||
				                   DateTime.Now.Year > dailyState.DateTime.Year;
				// With a report time of 08:00, the first run of a new day at 07:30 takes the else
				// branch and the run at 08:10 reports.
				bool isTimeToReport = isDayChanged && DateTime.Now.TimeOfDay >= m_Task.DailyReportTime;
				if (isTimeToReport) {
					Trace.TraceInformation(Strings.daily_report_time);
	                dailyState.DateTime = DateTime.Now;
	                // The new date is saved before any archiving or mailing, so if a later step
	                // throws, runs later that day still won't report again.
	                dailyState.Save(statePath);
	                var archiveResultArray = SmallDumpsArchiver.Archive(m_Task.FullRepositoryPath, dailyState.LastAdevtFiles);
	                Trace.TraceInformation(Strings.archive_files,archiveResultArray.Count);
	                
	                // The files from this archive run replace, server by server, the files stored
	                // from earlier runs. The list is then saved again.
	                dailyState.LastAdevtFiles = CombineFilepathsList(archiveResultArray, dailyState.LastAdevtFiles);
	                dailyState.Save(statePath);
	                // Fills m_ReportFiles, so it must run before SendEventReports.
	                ProcessAdevtCleanedFiles(archiveResultArray);
	                // Sends a mail whether or not SendMail is set: either the new errors or a
	                // no-errors message.
	                ProcessingNewErrors();
	                if (m_Task.SendMail) {
	                    if (Program.TraceLevel > 0)
	                        Trace.TraceInformation(Strings.sending_event_reports);
	                    SendEventReports();    
	                    if (Program.TraceLevel > 0)
	                        Trace.TraceInformation(Strings.event_reports_sent);
	                }
	           
		        // A failure while deleting old database events is only traced.
		        try {
				   if (m_ELMDBSaver != null) {
					  Trace.WriteLine(Strings.deleting_old_db_events);
					  m_ELMDBSaver.DeleteOldEvents(); 
 				   }   else {
				      Trace.WriteLine(Strings.no_db_saver);   
				   }
	            } catch (Exception ex) {
	                  Trace.WriteLine(Strings.delete_old_db_events_error + ex);
                 	}
              
	           } else {
	              // On runs that don't report, a mail goes out only when there are new errors.
	              ProcessingErrors(); 
	           }
               Trace.TraceInformation(Strings.workflow_finish);
			} finally {				
				// Deletes the temporary report files even when a step above threw. Delete failures
				// are ignored.
				foreach (string toDelete in m_TempLR) {
				        try { File.Delete(toDelete); }
                        catch { }
				}
			}
            			
		}

        /// <summary>
        /// Groups both lists by the computer named in each file name. A server's whole list from
        /// newFiles replaces its old list. For example, old {S1: a1, S2: b1} and new {S1: a2, a3}
        /// give a2, a3 and b1.
        /// </summary>
        private List<string> CombineFilepathsList(List<string> newFiles, List<string> oldFiles) {
            var result = new List<string>();
                var newLastReceivedAdevts = CreateServerFilenamesDictionary(newFiles);
                var oldLastReceivedAdevts = CreateServerFilenamesDictionary(oldFiles);
                foreach (var server in newLastReceivedAdevts.Keys)
                    oldLastReceivedAdevts[server] = newLastReceivedAdevts[server];
                foreach (var server in oldLastReceivedAdevts.Keys)
                   foreach (var filename in oldLastReceivedAdevts[server])
                        result.Add(filename);               
                return result;
            
        }
        /// <summary>
        /// Keys are the Computer parsed by EventFileInfo from the file name alone. Values keep the
        /// full paths, and keys use the default case-sensitive string comparison.
        /// </summary>
        private Dictionary<string,List<string>> CreateServerFilenamesDictionary(List<string> adevtList) {
            var result = new Dictionary<string, List<string>>();
            foreach (var file in adevtList) {
                var fileName = Path.GetFileName(file);
                var fileNameParser = new EventFileInfo(fileName);
                var serverName = fileNameParser.Computer;
                if (!result.ContainsKey(serverName))
                    result[serverName] = new List<string>();
                result[serverName].Add(file);
            }
            return result;
        }
       
        /// <summary>
        /// Returns the members of setToExcept that have no match in exceptions under the given
        /// comparer. This is O(n*m), and duplicates in setToExcept are kept.
        /// </summary>
        private static List<T> CreateRangeExcept<T>(IEnumerable<T> setToExcept, IEnumerable<T> exceptions, IEqualityComparer<T> comparer) {
            var result = new List<T>();
            foreach (var member in setToExcept) {
                var isFound = false;
                foreach (var exception in exceptions) {
                    if (comparer.Equals(member, exception)) {
                        isFound = true;
                        break;
                    }
                }
                if (!isFound)
                   result.Add(member);
            }
            return result;
        }
	
		/// <summary>
		/// Keeps the first occurrence of each name in input order and traces a warning for each
		/// later repeat, using the Repository helper's check.
		/// </summary>
		private static List<string> _CleanupDoubles(List<string> lstIn)
		{
			List<string> list = new List<string>();
			foreach (string computer in lstIn) {
               if (!RepositoryLib.Repository.ContainsInListIngoreCase(list, computer)) {
                  list.Add(computer);
               } else {
                  Trace.TraceWarning(Strings.DoubleComputerName + computer);
                }
            }
            return list;
		}
		
		/// <summary>
		/// Returns the members of computerList, in their order, that also appear among the names
		/// from the task's OUs. List.Contains compares with default case-sensitive equality, and no
		/// OUs gives an empty result.
		/// </summary>
		private List<string> GetComputersFromSpecificOU(IEnumerable<string> computerList) {
			var computersFromAllOus = new List<string>();
			foreach (var ou in m_Task.Ous) {
				computersFromAllOus.AddRange(ComputerLookup.GetComputerNamesInOu(ou));
			}
			Trace.WriteLine(Strings.ou_computers);
			foreach (var computer in computersFromAllOus)
				Trace.WriteLine(computer);
			Trace.WriteLine(Strings.shortline);
			var list = new List<string>(computerList);
			return list.FindAll((c => computersFromAllOus.Contains(c)));
		}
		
		/// <summary>
		/// Excluded computers are stored as SIDs. Each SID is resolved in the task's domain, SIDs
		/// that resolve to null or empty names are dropped, and the remaining names are removed
		/// ignoring case.
		/// </summary>
		private List<string> FilterExcludedComputers(IEnumerable<string> computerList) {
			var excludedComputers = GetExcludedComputersList(m_Task.ExcludedComputerSIDs, m_Task.Domain);
			Trace.WriteLine(Strings.ExcludedComputers);
			foreach (var ex in excludedComputers)
				Trace.WriteLine(ex);
			Trace.WriteLine(Strings.shortline);
			return CreateRangeExcept(computerList, excludedComputers, StringComparer.OrdinalIgnoreCase);
		}
		
		private List<string> GetExcludedComputersList(IEnumerable<string> list, string domain)
		{
			List<string> computerNames = new List<string>();
			foreach (string sid in list) {
				string computerName = ComputerLookup.FindComputerName(sid, domain);
				if (!string.IsNullOrEmpty(computerName)) {
					computerNames.Add(computerName);
				}
			}
			return computerNames;
		}

		private void SendEventReports() {
			try {
				// Default number of report lines per mail when the database or registry setting is
				// absent.
				uint linesPerMail = 200;
				object setting = DB_Utils.GetRegistryDBSetting(null, Program.ProductCode, StringDecoder.LookupString(732154998));
				if (setting != null) {
					uint.TryParse(setting.ToString(), out linesPerMail);
				}
				if (Program.TraceLevel > 0) {
					Trace.TraceInformation(StringDecoder.LookupString(732154987) + linesPerMail);
				}
				// Reads the report files in chunks of linesPerMail lines, parses each chunk into
				// events and sends one mail per chunk. Failures are traced but not added to the
				// error manager.
				using (var reader = new GzipLogReader(m_ReportFiles)) {
					var mailer = new ReportMailer(m_Task);
					while (!reader.IsEndReached()) {
						List<string> lines = reader.ReadLines(linesPerMail);
						List<NLREventRecord> events = NLREventRecord.ParseEvents(lines, m_Task.ResolveIP);
						if (Program.TraceLevel > 0) {
							Trace.TraceInformation(events.Count + StringDecoder.LookupString(732154956));
							var recipients = new StringBuilder();
							foreach (string email in m_Task.Emails) {
								recipients.Append(email + StringDecoder.LookupString(732146255));
							}
							Trace.TraceInformation(recipients.ToString());
						}
						var report = new EventReport(events);
						string subject = Program.Title + StringDecoder.LookupString(732154918) + m_Task.Domain;
						mailer.SendDetailedReport(report.ToString(), subject);
					}
				}
			} catch (Exception ex) {
				Trace.TraceError(StringDecoder.LookupString(732154886), ex.ToString());
			}
		}

		private void ProcessingNewErrors() {
            // Unlike ProcessingErrors, this passes true to GetNewErrors and always mails, using a
            // fixed no-errors message when the list is empty.
            var newErrors = m_ErrorManager.GetNewErrors(true);
            if (newErrors.Count > 0) {
                var spMail = new ReportMailer(m_Task);
                var message =   ErrorManager.RenderErrors(newErrors);               
                spMail.SendReportWithSubject(message);
                Trace.TraceInformation(Strings.chk_NoActivityReport_error, newErrors.Count);  
            } else  {
                var spMail = new ReportMailer(m_Task);
                var message= Strings.chk_NoActivityReport_noerrors;
                spMail.SendReportWithSubject(message);
                Trace.TraceInformation(Strings.chk_NoActivityReport_noerrors2);   
                
            }
		}

		private void ProcessingErrors() {
            var newErrors = m_ErrorManager.GetNewErrors();
            if (newErrors.Count > 0) {
                var spMail = new ReportMailer(m_Task);
                var message =   ErrorManager.RenderErrors(newErrors);               
                spMail.SendReportWithSubject(message);
                Trace.TraceInformation(Strings.chk_NoActivityReport_error, newErrors.Count);                                                
            }   else    {
                Trace.TraceInformation(Strings.ProcessingErrors_message);                	
            }     
		}

		private void ProcessELMLogs() {
            // Database loading happens only when the registry flag is on and the program is the
            // full version.
            var isIT147 = DB_Utils.GetAREnabled(StringDecoder.LookupString(732138839),  Program.ProductCode);
            var isAR = isIT147 && Program.IsFullVersion;                                                                        
            Trace.TraceInformation(Strings.loading_to_db
                             + (isAR?Strings.loading_to_db_on:Strings.loading_to_db_off));
			if (isAR) {
				// With the loader flag set, the loader process is started and not waited for. The
				// saver is created without running it, so the daily branch can still delete old
				// events.
				if (m_hasLoader) {
					var process = new Process();
					var startInfo = new ProcessStartInfo(Strings.event_loader);
                    process.StartInfo = startInfo;
                    process.Start();
                    m_ELMDBSaver = new ELM_DBSaver(m_Task.Profile, m_Task.Domain, m_Task.ResolveIP);
				} else {
					var files = new List<string>();
					// Only collector reports with error code 0 and an event file name count. Their
					// paths are built as repository, then server, then file, as in
					// GetNewAdevtFiles.
					foreach (var rep in EventCollector.m_lstReport) {
						if (rep.m_iErrorCode != 0) continue;                        
						if (string.IsNullOrEmpty(rep.m_strEventFileName)) continue;                        
						var listedFile = Path.Combine(m_Task.FullRepositoryPath, rep.m_strServer);
						listedFile = Path.Combine(listedFile, rep.m_strEventFileName);
						files.Add(listedFile);
						Trace.TraceInformation(StringDecoder.LookupString(732155138) + listedFile);                        
					}
					try {
						m_ELMDBSaver = new ELM_DBSaver(m_Task.Profile, m_Task.Domain, m_Task.ResolveIP);
						m_ELMDBSaver.AddLogPaths(files);
						m_ELMDBSaver.Run();
						Trace.TraceInformation(Strings.records_loaded_to_db,m_ELMDBSaver.TotalRecordsImported);
					}
					catch (Exception ex)	{
						var msg = Strings.load_to_db_error + ex.Message;
						Trace.TraceError(msg +Strings.stack_trace+ ex.StackTrace);
						// SQL error number 1105 is recorded under its own code with a fixed
						// message. Any other failure is recorded as error 140 with the exception
						// text.
						if (ex.GetType().Name == Strings.sql_exception_type &&
						    ((SqlException) ex).Number == 1105) {
							m_ErrorManager.Add(new Error(1105, ResourceStrings.GetMessage60(), Strings.agent_error));						    
						} else {
						    m_ErrorManager.Add(new Error(140, msg, Strings.agent_error));
						}
					}
				}
			}
		}

		private void CollectErrorsFromCollector()
		{
			Trace.TraceInformation(Strings.collecting_collector_errors);
			int reportedCount = 0;
			string path = string.Empty;
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly != null) {
				path = Path.GetDirectoryName(entryAssembly.Location);
				path = Path.Combine(path, Strings.omit_errors_filename);
			}
			Omission omission = new Omission(path);
			// Reads the static report list filled by Collect, and normalizes null texts to empty
			// in place on each report.
			foreach (EventCollector.CollectReport report in EventCollector.m_lstReport) {
				// Handles reports whose code is not -1 or that carry error text.
				if (report.m_iErrorCode != -1 || !string.IsNullOrEmpty(report.m_strErrorText)) {
					if (report.m_strErrorText == null) {
						report.m_strErrorText = string.Empty;
					}
					if (report.m_strWarning == null) {
						report.m_strWarning = string.Empty;
					}
					string strErrorText = report.m_strErrorText.Trim();
					string strWarning = report.m_strWarning.Trim();
					// Error text with a code of 0 is only informational.
					bool isInformational = !string.IsNullOrEmpty(strErrorText) && report.m_iErrorCode == 0;
					bool hasNoWarning = string.IsNullOrEmpty(strWarning);
					// If both texts are empty after trimming, the code is reset to 0 and no error
					// is added.
					if (string.IsNullOrEmpty(strErrorText) && string.IsNullOrEmpty(strWarning)) {
						report.m_iErrorCode = 0;
					} else if (report.m_iErrorCode != 0 && !string.IsNullOrEmpty(report.m_strErrorText) || !string.IsNullOrEmpty(report.m_strWarning)) {
						CollectorError item = new CollectorError();
						item.Server = report.m_strServer;
						item.EventLog = report.m_strEventLog;
						// Example: code 5, error "Failed." and a warning give the combined format,
						// using the sentence variant because the error text ends with
						// sentence_end. Code 0, error "Done" and a warning "Low disk" give just
						// "Low disk".
						if (!isInformational && !hasNoWarning) {
							string format = Strings.error_and_warning;
							if (strErrorText.EndsWith(Strings.sentence_end)) {
								format = Strings.sentence_and_warning;
							}                            
							item.Message = string.Format(format, strErrorText, strWarning);
						} else if (isInformational && !hasNoWarning) {
							item.Message = strWarning;
						} else if (!isInformational) { 
                            if (hasNoWarning) {
                                item.Message = strErrorText;
                            }
						}
						item.Code = report.m_iErrorCode;
						item.DateTime = report.m_tm;
						Trace.TraceError(Strings.collector_error + item.ToString());
						// Either the warning or the error text matching the omission list is
						// enough to drop the entry. Only the entries that are kept are counted in
						// reportedCount.
						bool isOmitted = omission.IsOmitErrOrWarning(report.m_strWarning);
						if (isOmitted) {
							Trace.TraceInformation(Strings.warning_omitted);
                        } else {
                        	isOmitted = omission.IsOmitErrOrWarning(report.m_strErrorText);
                        	if (isOmitted) {
                        		Trace.TraceInformation(Strings.error_omitted);
                        	} else {
        						this.m_ErrorManager.Add(item);
        						reportedCount++;
                        	}
						}
					}
				}
			}
			Trace.TraceInformation(Strings.collector_errors_reported, reportedCount);
		}
		
		private EventCollectorLib.Filters _initFilter() {
			// The filter XML is written to the folder in the user-level TEMP variable, or to the
			// process temp path when that variable is unset. The native filters are initialized
			// from that file before the task's configured filters are converted into them.
			string filterPath = System.Environment.GetEnvironmentVariable(
                    Strings.temp,
                    EnvironmentVariableTarget.User) ?? Path.GetTempPath();
            filterPath = Path.Combine(filterPath, Strings.xmlFile);
            XmlUtility.WriteToFile(ResourceStrings.GetMessage63(), filterPath);			
			EventCollectorLib.Filters nativeFilters = new EventCollectorLib.FiltersClass();
			nativeFilters.Init(filterPath);
			var filters = FilterFactory.BuildFilters(m_Task.CollectConfiguration); 
            FilterConverter.ConvertFiltersToNative(filters, nativeFilters);
	        return nativeFilters;
		}
        
        private List<string> GetDomainDCs(ComputerType computerType) {
            var dcs =  new List<string>();
            try {
                AD_Utils.GetDCList_New(m_Task.Domain, dcs);
            } catch (Exception exc) {
                var msg = string.Format(Strings.GetDomainDC_error,exc.Message);
                Trace.TraceError(msg + Environment.NewLine + exc.StackTrace);
				m_ErrorManager.Add(new Error(138,msg,Strings.agent_error));
            }
            
            // Keeps only the host label of each name, so "dc1.corp.local" becomes "dc1". If the
            // lookup failed, error 138 is recorded and whatever names were found are still
            // returned.
            for (var i = 0; i < dcs.Count; ++i)	{
                    dcs[i] = dcs[i].Split('.')[0];
            }
            return dcs;
        }

		private void ManageOldEvents()
		{
			// The cutoff is one month back, or LongArchivingPeriod months back with long archiving
			// on. For example, a period of 6 moves it six months back. Each top-level folder of
			// the repository is pruned separately.
			int months = m_Task.UseLongArchiving ? m_Task.LongArchivingPeriod : 1;
			DateTime dateTime = DateTime.Now.AddMonths(-months);
			Trace.TraceInformation(Strings.removing_old_events, dateTime); 		
			try {
				if (Directory.Exists(m_Task.FullRepositoryPath)) {
					string[] directories = Directory.GetDirectories(m_Task.FullRepositoryPath);
					if (directories.Length > 0) {
						foreach (string dir in directories) {
							RepositoryLib.Repository.ManageOldEvents(dir, dateTime);
						}
					} else {
						Trace.TraceInformation(Strings.nothing_to_do);
					}
				} else {
					Trace.TraceInformation(Strings.nothing_to_do);
				}
			} catch (Exception ex) {
				Trace.TraceError(string.Format(Strings.remove_old_events_error, ex));
			}
		}
        
        private List<string> GetNewAdevtFiles() {
            var resultFiles = new List<string>(); 
            string server = null;
            foreach (var report in EventCollector.m_lstReport) {
                // Same selection as in ProcessELMLogs: only reports with code 0 and a file name
                // count.
                if (report.m_iErrorCode != 0) continue;                        
                if (string.IsNullOrEmpty(report.m_strEventFileName)) continue;                        
                server = Path.Combine(m_Task.FullRepositoryPath, report.m_strServer);
                var logPath = Path.Combine(server, report.m_strEventFileName);resultFiles.Add(logPath);                                       
            }	
            return resultFiles;
        }

		private void ReduceNewAdevtFiles() {
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			// Without an entry assembly, nothing is rewritten and m_hasLoader stays false.
			if (entryAssembly == null) return; 
			string path = Path.GetDirectoryName(entryAssembly.Location);					
			string categoriesPath = Path.Combine(path, Strings.remove_categories_filename);
			string eventsPath = Path.Combine(path, Strings.omit_events_filename);
			
			var omitter = new CompositeEventOmiter();
			   omitter.AddOmiter(new EventOmiter(categoriesPath));
			    omitter.AddOmiter(new OmitFilter(eventsPath));
			   var processingFiles = GetNewAdevtFiles();
			var rewriters = new List<EventRewriter>();
			// AdevtReducer is always the first rewriter. PrepareCleanAdevtEnvironment may add
			// EventFileRewriter after it, and then the new files are processed with name
			// resolution as the task sets it.
			rewriters.Add(new AdevtReducer(omitter));			
			PrepareCleanAdevtEnvironment(rewriters);			
          
            LogFileProcessor.ProcessFilesWithNameResolution(processingFiles,rewriters, m_Task.ResolveIP);

		}	
        
        
        private void PrepareCleanAdevtEnvironment(List<EventRewriter> rewriters) {
            const string regPath = "Software\\EllaVan\\LogonReporter";
            using (var key =  DB_Utils.GetWorkedRegistryKey(Program.ProductCode,regPath,false))
            if (key != null) {
	             // A missing useLocalTime value is created as 0 at the key's full name. Only a
	             // value that parses as 1 adds EventFileRewriter and sets m_hasLoader.
	             if (key.GetValue("useLocalTime") == null)
	                	Registry.SetValue(key.Name,"useLocalTime", 0);
		
		            int useLocalTime;
               	if (int.TryParse(key.GetValue("useLocalTime", string.Empty).ToString(), out useLocalTime) && useLocalTime == 1) {
        	            rewriters.Add(new EventFileRewriter());
        	            m_hasLoader = true;	            	
	            } 
            }
            
        }
        private void ProcessAdevtCleanedFiles(List<string> handlingFiles) {
                  Trace.WriteLine(handlingFiles.Count);
            		Assembly entryAssembly = Assembly.GetEntryAssembly();
			
			// Runs only with an entry assembly and SendMail set. Otherwise m_ReportFiles stays
			// empty and SendEventReports has nothing to read.
			if ((entryAssembly != null) && m_Task.SendMail) {
				string path = Path.GetDirectoryName(entryAssembly.Location);					
				string categoriesPath = Path.Combine(path, Strings.remove_categories_filename);
				string eventsPath = Path.Combine(path, Strings.omit_events_filename);
				
				
				var omitter = new CompositeEventOmiter();
			   omitter.AddOmiter(new EventOmiter(categoriesPath));
			    omitter.AddOmiter(new OmitFilter(eventsPath));
			    var rewriters = new List<EventRewriter>();			  
			    var tempFileCreator = new FilteringEventRewriter(m_Task.ReportingConfiguration,omitter);			    
					rewriters.Add(tempFileCreator);
					
					// Removes null or empty entries from the caller's list in place.
					handlingFiles.RemoveAll(delegate(string file){return string.IsNullOrEmpty(file);});
					LogFileProcessor.ProcessFilesWithNameResolution(handlingFiles,rewriters, m_Task.ResolveIP);
					// The files made by the FilteringEventRewriter become the report files and are
					// also queued for deletion when Execute ends.
					this.m_ReportFiles = tempFileCreator.MadeFiles;
					this.m_TempLR.AddRange(m_ReportFiles);
                      Trace.WriteLine(Strings.ReportFiles);
                      foreach (var file in m_ReportFiles) {
                        Trace.WriteLine(file);
                      }
                  Trace.WriteLine(StringDecoder.LookupString(732152794));
				}				
		    
		}
        
	}
