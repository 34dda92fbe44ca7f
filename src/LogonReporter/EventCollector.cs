/*
 * Collects event logs from a list of servers in parallel and gathers one report per log and
 * server. The constructor turns the requested logs and filter into one settings object that every
 * per-server collector shares. Collect queues a ServerCollector per server on the thread pool and
 * polls until each has finished. Each collector picks agent mode from an optional Filters.txt and
 * creates a session with one task per log, resuming from the last stored event. It runs the
 * session and adds a CollectReport per task, or an error report on an exception, to a static list
 * guarded by a mutex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using EllaVanLib.Audit;
using RepositoryLib;

namespace LogonReporter
{
    public class EventCollector
    {
        /// <summary>
        /// Shared by all collections in the process and never cleared here, so reports from earlier
        /// Collect calls stay in it.
        /// </summary>
        public static List<CollectReport> m_lstReport = new List<CollectReport>();
        List<string> _servers;

        private static Mutex m_reportlistMutex = new Mutex();
        /// <summary>
        /// Worker threads add reports at the same time, so each add is made under the static mutex.
        /// </summary>
        private static void AddCollectReport(CollectReport report)
        {
            m_reportlistMutex.WaitOne();
            m_lstReport.Add(report);
            m_reportlistMutex.ReleaseMutex();
        }

        CollectorSettings _default_params = new CollectorSettings();

        public EventCollector(List<string> lstServers, string strSavePath, bool bUseAgent, EventCollectorLib.Filters Filters, bool isGranularAudit)
        {
            _servers = lstServers;
            _default_params.savePath = strSavePath;
            _default_params.useAgent = bUseAgent;
            _default_params.granularAudit = isGranularAudit;

            // Each log name is kept once, compared ignoring case; a repeated name only produces a
            // warning.
            foreach (EventCollectorLib.EventLog eventLog in Filters.EventLogs)
            {
                if (!Repository.ContainsInListIngoreCase(_default_params.eventLogNames, eventLog.Name))
                {
                    _default_params.eventLogNames.Add(eventLog.Name);
                }
                else
                {
                    Trace.TraceWarning("Log was ignored because of duplication: " + eventLog.Name);
                }
            }

            // An empty filter text is passed to every task when the filter set is not in use.
            _default_params.filterText = Filters.UseFilter ? Filters.ToString() : string.Empty;
        }

        // Launch collection on all servers
        public void Collect()
        {
            Collect(null);
        }

        /// <summary>
        /// Blocks the caller until every server's collection has finished, whether it succeeded or
        /// not.
        /// </summary>
        public void Collect(string prName)
        {
            List<ServerCollector> subs = new List<ServerCollector>();

            foreach (string server in _servers)
            {
                ServerCollector collector = new ServerCollector(server, _default_params, prName);
                subs.Add(collector);
                ThreadPool.QueueUserWorkItem(new WaitCallback(collector.StartCollection));
            }

            // Waits on the collectors in list order, checking every 50 ms; the total wait is set
            // by the slowest server, not by this order.
            for (int cnt = 0; cnt < subs.Count; ++cnt)
            {
                Thread.Sleep(50);
                while (subs[cnt].HasFinished() == false)
                {
                    Thread.Sleep(50);
                }
            }

            Trace.TraceInformation($"Collect: Session completed at {DateTime.Now.ToLongTimeString()}");
        }

        private sealed class ServerCollector
        {
            private enum AgentUsingState
            {
                DisableAgent = 0,
                EnableAgent = 1,
                Skip = 2
            }

            string _server;
            CollectorSettings _default_params;
            /// <summary>
            /// Guards m_boolSessionComplete, which the worker thread writes and the Collect thread
            /// reads.
            /// </summary>
            private Mutex m_completeSesssionMutex = new Mutex();
            bool m_boolSessionComplete;
            string _product_name;

            public ServerCollector(string server, CollectorSettings default_params, string product_name)
            {
                _server = server;
                _default_params = default_params;
                _product_name = product_name;
            }

            public bool HasFinished()
            {
                m_completeSesssionMutex.WaitOne();
                bool p = m_boolSessionComplete;
                m_completeSesssionMutex.ReleaseMutex();
                return p;
            }

            /// <summary>
            /// The flag is set only after ExecuteCollection returns. Since that method catches
            /// exceptions, failed servers also finish and Collect does not poll forever.
            /// </summary>
            internal void StartCollection(object state)
            {
                ExecuteCollection();
                m_completeSesssionMutex.WaitOne();
                m_boolSessionComplete = true;
                m_completeSesssionMutex.ReleaseMutex();
            }

            /// <summary>
            /// Starts from the configured default and lets a Filters.txt beside the executable
            /// override it per server. Lines have the form server=value, and blank lines and lines
            /// starting with # are skipped. The first line whose name equals the server ignoring
            /// case decides: disabled, enabled or auto, while any other value keeps the default.
            /// Example: "DC01=auto" returns Skip for DC01. Text around = is not trimmed, so "DC01 =
            /// auto" names a different server.
            /// </summary>
            private AgentUsingState GetAgentUsingState(string server, bool bDefaultSetting)
            {
                AgentUsingState trigger_state = bDefaultSetting ? AgentUsingState.EnableAgent : AgentUsingState.DisableAgent;

                string filter_file_name = Process.GetCurrentProcess().MainModule.FileName;
                filter_file_name = filter_file_name.Remove(filter_file_name.LastIndexOf("\\"));
                filter_file_name += "\\Filters.txt";

                if (File.Exists(filter_file_name))
                {
                    var sr = new StreamReader(filter_file_name, Encoding.Default);
                    do
                    {
                        string str = sr.ReadLine();
                        if (!string.IsNullOrEmpty(str))
                        {
                            str = str.Trim();
                            if (str.Length == 0) continue;
                            if (str[0] == '#') continue; // Ingore comment line
                            char[] ch = { '=' };
                            string[] spl = str.Split(ch);
                            if (spl.Length < 2) continue;
                            // Only the text between the first and second = is read, so a value
                            // containing another = is cut at it.
                            if (string.Compare(spl[0], server, true) != 0) continue;

                            string st = spl[1];
                            if (string.Compare(st, "disabled", true) == 0)
                            {
                                trigger_state = AgentUsingState.DisableAgent;
                                break;
                            }

                            if (string.Compare(st, "enabled", true) == 0)
                            {
                                trigger_state = AgentUsingState.EnableAgent;
                                break;
                            }

                            if (string.Compare(st, "auto", true) == 0)
                            {
                                trigger_state = AgentUsingState.Skip;
                                break;
                            }
                            break;

                        }
                    } while (!sr.EndOfStream);
                    sr.Close();
                }

                return trigger_state;
            }

            /// <summary>
            /// Checks eight subaudit options of the server's audit policy and appends a label
            /// ending in ';' for each option that is off. When any option is off, the last ';' is
            /// dropped and a pointer to the configuration guide is appended. When all are on, the
            /// result is an empty string. Failures of the policy calls are left to the caller.
            /// </summary>
            private string Get_ads_granular_audit_states(string targetServer)
            {
                StringBuilder info = new StringBuilder();
                info.Append("Current Granular Account Management Audit state: ");

                AuditPolicy policy = new AuditPolicy(targetServer, Policy.AccessMask.POLICY_VIEW_AUDIT_INFORMATION);

                if (!policy.CheckSubauditState(AuditPolicy.SubauditEventType.SAM, Policy.AuditEventOption.SuccessAuditEvents)) info.Append("user management audit: disabled;");
                if (!policy.CheckSubauditState(AuditPolicy.SubauditEventType.SAM, Policy.AuditEventOption.FailureAuditEvents)) info.Append("password management audit: disabled;");

                if (!policy.CheckSubauditState(AuditPolicy.SubauditEventType.DirectoryService, Policy.AuditEventOption.SuccessAuditEvents)) info.Append("directory service accesses: disabled;");
                if (!policy.CheckSubauditState(AuditPolicy.SubauditEventType.DirectoryService, Policy.AuditEventOption.FailureAuditEvents)) info.Append("object management audit: disabled;");

                if (!policy.CheckSubauditState(AuditPolicy.SubauditEventType.LogonEvents, Policy.AuditEventOption.SuccessAuditEvents)) info.Append("account lockout audit: disabled;");
                if (!policy.CheckSubauditState(AuditPolicy.SubauditEventType.LogonEvents, Policy.AuditEventOption.FailureAuditEvents)) info.Append("logoff audit: disabled;");

                if (!policy.CheckSubauditState(AuditPolicy.SubauditEventType.AccountLogon, Policy.AuditEventOption.SuccessAuditEvents)) info.Append("credential validation audit: disabled;");
                if (!policy.CheckSubauditState(AuditPolicy.SubauditEventType.AccountLogon, Policy.AuditEventOption.FailureAuditEvents)) info.Append("Kerberos service request audit: disabled;");

                if (info.ToString() != "Current Granular Account Management Audit state: ")
                {
                    // Removes the separator after the last entry.
                    info.Remove(info.Length - 1, 1);
                    info.Append(". Please, refer to the First-time Configuration Guide, Appendix C (Granular Monitoring of Account Management Events) to find out how to enable these audit events.");
                }
                else
                {
                    info.Remove(0, info.Length);
                }

                return info.ToString();
            }

            public void ExecuteCollection()
            {
                try
                {
                    // Each server has its own folder under the save path for stored events and new
                    // task output.
                    string serverFolder = _default_params.savePath + "\\" + _server + "\\";
                    bool granularAuditProblems = false;
                    CollectEngineLib.ICollectEngine collectorEngine = new CollectEngineLib.CollectEngineClass();
                    bool useAgent = false;

                    AgentUsingState trState = GetAgentUsingState(_server, _default_params.useAgent);
                    // Skip ends this server's collection with no session and no report, yet
                    // HasFinished still becomes true.
                    if (trState == AgentUsingState.Skip)
                    {
                        System.Diagnostics.Trace.TraceInformation($"GetEvents: Collecting from {_server} is in plan. Now to select the mode.");
                        return;
                    }
                    if (trState == AgentUsingState.EnableAgent)
                    {
                        useAgent = true;
                        System.Diagnostics.Trace.TraceInformation($"GetEvents: Collecting from {_server} using agent mode.");
                    }
                    else
                    {
                        useAgent = false;
                        System.Diagnostics.Trace.TraceInformation($"GetEvents: Collecting from {_server} using non-agent mode.");
                    }
                    CollectEngineLib.CollectSession session = collectorEngine.CreateSession(_server, useAgent);

                    List<string> taskIds = new List<string>();
                    List<string> auditsettings = new List<string>();
                    foreach (string eventLogName in _default_params.eventLogNames)
                    {
                        // Starting values passed by ref to GetLastStoredEvent, which can set them
                        // to the last stored event's index and time so the task resumes from
                        // there.
                        uint lastIndex = 0;
                        uint lastTimeWritten = 0xFFFFFFFF;
                        Repository.GetLastStoredEvent(serverFolder, _server, eventLogName, ref lastIndex, ref lastTimeWritten);
                        EventCollectorLib.ITaskConfig config = new EventCollectorLib.TaskConfigClass();
                        System.Diagnostics.Trace.TraceInformation($"Collect: Starting Collecting events from {_server}.");
                        System.Diagnostics.Trace.TraceInformation($"Collect: lastIndex={lastIndex}, lastModified={Repository.DWORDToTime(lastTimeWritten)}");
                        config.SetSavePath(serverFolder);
                        config.SetEventLog(eventLogName);
                        config.SetLastPosition(lastIndex, lastTimeWritten);
                        config.SetFilter(_default_params.filterText);
                        // The audit state is read once per log. The first failure sets
                        // granularAuditProblems for good, so that log and every later one get the
                        // fallback event types.
                        if (_default_params.granularAudit)
                        {
                            try
                            {
                                auditsettings.Add(Get_ads_granular_audit_states(_server));
                            }
                            catch { granularAuditProblems = true; }
                        }
                        // When granular audit is off or any audit state query has failed, four
                        // policy audit event type pairs are added to the task instead.
                        if ((granularAuditProblems) || !_default_params.granularAudit)
                        {
                            config.AddPolicyAuditEventTypeEx(1, 1);
                            config.AddPolicyAuditEventTypeEx(1, 2);
                            config.AddPolicyAuditEventTypeEx(8, 1);
                            config.AddPolicyAuditEventTypeEx(8, 2);
                        }
                        config.SeekLastFirstRun = false;
                        string task = config.Commit();

                        taskIds.Add(session.AddTask(task));
                    }

                    // Runs all tasks of the session under the product code, with " for Active
                    // Directory" removed and the rest trimmed.
                    session.Run(Program.ProductCode.Replace(" for Active Directory", string.Empty).Trim());

                    // Проверка результатов
                    System.Diagnostics.Trace.TraceInformation($"Collect: Session on '{_server}' finished.");
                    for (int i = 0; i < taskIds.Count; i++)
                    {
                        EventCollectorLib.ITaskResult taskResult = new EventCollectorLib.TaskResultClass();
                        taskResult.Init(session.GetTaskResult(taskIds[i]));
                        CollectReport rep = new CollectReport
                        {
                            m_strServer = _server
                        };
                        // auditsettings holds one entry per log whenever no query failed, which is
                        // the only case where it is read, so index i matches task i. Otherwise the
                        // task's own warning is reported.
                        if ((_default_params.granularAudit) && (!granularAuditProblems))
                        {
                            rep.m_strWarning = auditsettings[i];
                        }
                        else
                        {
                            rep.m_strWarning = taskResult.Warning;
                        }
                        rep.m_strEventFileName = taskResult.EventFileName;
                        rep.m_strEventLog = taskResult.EventLog;
                        rep.m_iErrorCode = taskResult.ErrorCode;
                        rep.m_strErrorText = taskResult.ErrorText;
                        rep.m_bLastEventFound = taskResult.LastEventFound;
                        AddCollectReport(rep);
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    CollectReport rep = new CollectReport
                    {
                        m_strServer = _server,
                        m_iErrorCode = -1,
                        m_strEventLog = "[ error ]",
                        m_strErrorText = ex.Message
                    };
                    AddCollectReport(rep);
                }
                catch (Exception ex)
                {
                    CollectReport rep = new CollectReport
                    {
                        m_strServer = _server,
                        m_iErrorCode = -1,
                        m_strEventLog = "[ error ]",
                        m_strErrorText = ex.Message
                    };
                    AddCollectReport(rep);
                }
            }
        }

        /// <summary>
        /// One instance is shared, unchanged, by all ServerCollectors of an EventCollector.
        /// </summary>
        private sealed class CollectorSettings
        {
            public string savePath;
            public bool useAgent;
            public string filterText;
            public bool granularAudit;
            public List<string> eventLogNames = new List<string>();
        }

        public class CollectReport
        {
            public DateTime m_tm = DateTime.Now;
            public string m_strServer = string.Empty;
            public string m_strEventLog = string.Empty;
            public string m_strWarning = string.Empty;
            /// <summary>
            /// Starts at -1, the same code the exception paths use, and a task's result overwrites
            /// it.
            /// </summary>
            public int m_iErrorCode = -1;
            public string m_strErrorText = string.Empty;
            public bool m_bLastEventFound;
            public string m_strEventFileName = string.Empty;
        }
    }
}
