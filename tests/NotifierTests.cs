/*
 * Exercises the notifier end to end and then its parts one by one. The end-to-end test runs the
 * built program against a temporary profile, a gzip repository folder and a loopback SMTP sink.
 * The other tests cover event line parsing, omit rules, the in-place reducer, the event analyzer
 * and the error manager. The end-to-end test changes the static TaskInfo.SettingsFolder and starts
 * a separate process, so the profile has to be saved before RunNotifier is called. The other tests
 * build their own records or lines through TestData and check the results directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EllaVanLib;
using LogonReporter.EventAnalyzing;
using LogonReporter.EventFilesProcessing;
using LogonReporter.EventProcessing;
using Xunit;

namespace LogonReporter.Tests
{
    public class NotifierTests
    {
        /// <summary>
        /// Builds insertion strings s1, s2, ... and puts value at the 1-based position index, so
        /// Strings(9, 9, "2") gives s1 to s8 followed by "2"; an index of 0 or above count throws.
        /// </summary>
        static string[] Strings(int count, int index, string value)
        {
            string[] strings = Enumerable.Range(1, count).Select(i => "s" + i).ToArray();
            strings[index - 1] = value;
            return strings;
        }

        /// <summary>
        /// Starts the program with the profile argument, as the scheduled task does.
        /// </summary>
        static void RunNotifier(string profile)
        {
            // Runs the built program through mono from the test output folder; the path is quoted
            // so spaces in it survive, and the profile name is appended directly after the
            // resource string with no separator.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogonReporter.exe") + "\" " + ResourceStrings.GetMessage03() + profile);
            start.UseShellExecute = false;
            // Waits at most 120000 ms, two minutes; only the exit is checked, not the exit code.
            using (Process process = Process.Start(start))
                Assert.True(process.WaitForExit(120000));
        }

        [Fact]
        public void DailyRunMergesTheStoredFilesAndMailsTheSelectedRecordsAndTheErrors()
        {
            string root = TestData.NewFolder();
            // A fresh GUID-based name keeps this profile apart from any earlier run's folder under
            // the shared settings folder.
            string name = "test-" + Guid.NewGuid().ToString("N");
            // SettingsFolder is static, so this assignment stays in force for the tests that run
            // after this one.
            TaskInfo.SettingsFolder = Path.Combine(Program.WorkFolder, "Settings");
            TaskInfo profile = TaskInfo.Load(name);
            profile.Domain = "corp.test";
            profile.RepositoryPath = Path.Combine(root, "db");
            profile.DailyReportTime = TimeSpan.Zero;
            profile.SendMail = true;
            profile.Emails = new List<string> { "admin@corp.test" };
            using (SmtpSink smtp = new SmtpSink())
            {
                profile.SmtpServer = "127.0.0.1";
                // The sink picked a free loopback port, so the profile takes its Port rather than
                // a fixed number.
                profile.SmtpPort = smtp.Port;
                // Save comes before the program starts, since the program is given only the
                // profile name.
                profile.Save();
                // Stored files sit in one folder per server under FullRepositoryPath, here DC1.
                string server = Path.Combine(profile.FullRepositoryPath, "DC1");
                Directory.CreateDirectory(server);
                // Two hours back, so every record time, up to t+30 min, is still earlier than now.
                DateTime t = DateTime.UtcNow.AddHours(-2);
                // The first stored file covers records 1 to 2, from t to t+10 min, with one line
                // of event 4625 and one of event 4624.
                TestData.WriteGzip(Path.Combine(server, EventFileInfo.FormatFileName("DC1", "Security", 1, t, 2, t.AddMinutes(10)) + ".txt"),
                    TestData.Line(t, 4625, 16, "DC1", "failed-logon-alice", Strings(11, 11, "2")),
                    TestData.Line(t.AddMinutes(10), 4624, 8, "DC1", "logon-bob", Strings(9, 9, "2")));
                // The second covers only record 3, named from t+20 min to t+30 min, while its
                // single line is at t+30 min.
                TestData.WriteGzip(Path.Combine(server, EventFileInfo.FormatFileName("DC1", "Security", 3, t.AddMinutes(20), 3, t.AddMinutes(30)) + ".txt"),
                    TestData.Line(t.AddMinutes(30), 4740, 8, "DC1", "lockout-carol", "carol"));

                RunNotifier(name);

                // The merged archive takes the first file's start (record 1, t) and the second
                // file's end (record 3, t+30 min), and unlike the inputs it has no .txt suffix.
                string archive = EventFileInfo.FormatFileName("DC1", "Security", 1, t, 3, t.AddMinutes(30));
                // Only the archive remains in the server folder, so both input files are gone
                // after the merge.
                Assert.Equal(new[] { archive }, Directory.GetFiles(server).Select(Path.GetFileName));
                // All 3 lines, 2 from the first file and 1 from the second, end up in the archive.
                Assert.Equal(3, TestData.ReadGzip(Path.Combine(server, archive)).Count);
                // The error mail arrives first and the report second.
                Assert.Equal(2, smtp.Messages.Count);
                Assert.Contains("No computers were found", smtp.Messages[0]);
                Assert.Contains("failed-logon-alice", smtp.Messages[1]);
                Assert.Contains("lockout-carol", smtp.Messages[1]);
                // The 4624 line with logon string "2" is left out of the report, while the 4625
                // and 4740 lines are in it.
                Assert.DoesNotContain("logon-bob", smtp.Messages[1]);

                // A second run the same day mails only new errors, and there are none.
                RunNotifier(name);
                // The sink keeps messages from both runs, so an unchanged count of 2 means the
                // second run sent nothing.
                Assert.Equal(2, smtp.Messages.Count);
            }
            // Removes the saved profile's folder from the static settings folder.
            Directory.Delete(Path.Combine(TaskInfo.SettingsFolder, name), true);
        }

        [Fact]
        public void ParseReadsTheFieldsAndBothFormsOfInsertionStrings()
        {
            // A fixed UTC time, so the round trip through the DWORD time form can be compared for
            // equality.
            DateTime t = new DateTime(2026, 3, 1, 8, 30, 0, DateTimeKind.Utc);
            // Mixes every input form: %23 in the computer field, the US and TC fields, nine Ix
            // strings ending in "10", and quoted IS strings after the fields whose values may
            // contain %22.
            string line = TestData.Line(t, 4624, 8, "DC%231", "logon", Strings(9, 9, "10")) + "US~S-1-5-18#TC~10.0.0.7#" + " IS02=\"B%22\" IS12=\"N/A\"";

            NLREventRecord record = NLREventRecord.Parse(line);

            Assert.Equal(4624u, record.EventID);
            Assert.Equal(8, record.EventType);
            // 12544 is the category that TestData.Line writes into every line.
            Assert.Equal(12544, record.EventCategory);
            Assert.Equal(t, RepositoryLib.Repository.DWORDToTime(record.TimeGenereted));
            // The line has only a TI field, and the written time comes out equal to it.
            Assert.Equal(record.TimeGenereted, record.TimeWritten);
            // %23 comes back as #, the character that otherwise ends a field.
            Assert.Equal("DC#1", record.Computer);
            Assert.Equal("S-1-5-18", record.Sid);
            Assert.Equal("10.0.0.7", record.TargetComputer);
            // IS12 stretches the list from nine strings to 12.
            Assert.Equal(12, record.Strings.Count);
            // IS02 replaces Ix2, which was s2, and %22 comes back as a quote.
            Assert.Equal("B\"", record.Strings[1]);
            Assert.Equal("N/A", record.Strings[11]);
            // Logon string "10" in position 9 of event 4624 gives RemoteInteractive.
            Assert.Equal("RemoteInteractive", record.LogonLogoffType);

            // Logon types without a member of their own in the first names, and a value that is no
            // logon type at all.
            Assert.Equal("CachedUnlock", NLREventRecord.Parse(TestData.Line(t, 4624, 8, "DC1", "d", Strings(9, 9, "13"))).LogonLogoffType);
            // For event 4625 the logon string is at position 11, and 99, which has no name, is
            // returned as its digits.
            Assert.Equal("99", NLREventRecord.Parse(TestData.Line(t, 4625, 16, "DC1", "d", Strings(11, 11, "99"))).LogonLogoffType);
            // An empty line parses to an empty string list rather than throwing.
            Assert.Empty(NLREventRecord.Parse(string.Empty).Strings);
        }

        [Fact]
        public void OmitRulesDropTheRecordsTheyNameAndNoRulesKeepAll()
        {
            string folder = TestData.NewFolder();
            string fields = Path.Combine(folder, "fields.txt");
            // Field rules are Name = pattern lines; spaces around = are allowed, # lines are
            // comments, and * and ? act as wildcards.
            File.WriteAllLines(fields, new[] { "# comment", "UserName = svc*", "Computer=WS?" });
            string categories = Path.Combine(folder, "categories.txt");
            // The category file lists one number per line below its comment.
            File.WriteAllLines(categories, new[] { "# comment", "12544" });
            NLREventRecord service = new NLREventRecord { UserName = "svc_backup", Computer = "DC1", EventCategory = 12544 };
            NLREventRecord workstation = new NLREventRecord { UserName = "alice", Computer = "ws7", EventCategory = 1 };
            // service matches svc* and category 12544, workstation matches only WS?, and person
            // matches no rule.
            NLREventRecord person = new NLREventRecord { UserName = "alice", Computer = "DC1", EventCategory = 1 };

            OmitFilter filter = new OmitFilter(fields);
            Assert.False(filter.IsOmitListEmpty());
            // IsRecordFit returns false for a record the rules omit and true for one to keep.
            Assert.False(filter.IsRecordFit(service));
            // WS? matches ws7, so the computer pattern matches regardless of letter case.
            Assert.False(filter.IsRecordFit(workstation));
            Assert.True(filter.IsRecordFit(person));

            EventOmiter omiter = new EventOmiter(categories);
            Assert.False(omiter.IsRecordFit(service));
            Assert.True(omiter.IsRecordFit(person));

            // Omiters built from a missing file load nothing and throw nothing, so the composite
            // stays empty and keeps every record.
            CompositeEventOmiter none = new CompositeEventOmiter();
            none.AddOmiter(new EventOmiter(Path.Combine(folder, "missing.txt")));
            none.AddOmiter(new OmitFilter(Path.Combine(folder, "missing.txt")));
            Assert.True(none.IsOmitListEmpty());
            Assert.True(none.IsRecordFit(service));

            none.AddOmiter(omiter);
            Assert.False(none.IsOmitListEmpty());
            // Once one member omits the service record, the composite omits it too, although its
            // other two members are empty.
            Assert.False(none.IsRecordFit(service));
            Assert.True(none.IsRecordFit(person));
        }

        [Fact]
        public void ReducerKeepsTheRecordsThatFitAndPadsTheirInsertionStrings()
        {
            string folder = TestData.NewFolder();
            DateTime t = DateTime.UtcNow;
            string file = Path.Combine(folder, "new.evt");
            // Three lines of events 4624, 4647 and 4740, with 9, 3 and 1 insertion strings; the
            // logon string of the 4624 line is "3".
            TestData.WriteGzip(file,
                TestData.Line(t, 4624, 8, "DC1", "logon", Strings(9, 9, "3")),
                TestData.Line(t, 4647, 8, "DC1", "logoff", "S-1-5-21", "bob", "CORP"),
                TestData.Line(t, 4740, 8, "DC1", "lockout", "carol"));
            // The only omiter is empty, so the reducer keeps every record.
            CompositeEventOmiter omiter = new CompositeEventOmiter();
            omiter.AddOmiter(new EventOmiter(Path.Combine(folder, "missing.txt")));

            // The reducer rewrites the file in place.
            LogFileProcessor.ProcessFilesWithNameResolution(new List<string> { file }, new List<EventRewriter> { new AdevtReducer(omiter) }, false);

            // Blank lines are dropped before parsing, since the rewritten file can end in one, as
            // the last check of this test shows.
            List<NLREventRecord> records = NLREventRecord.ParseEvents(TestData.ReadGzip(file).Where(line => line.Length > 0).ToList(), false);
            Assert.Equal(new uint[] { 4624, 4647, 4740 }, records.Select(record => record.EventID));
            // Event 4624 is padded from 9 to 14 strings with N/A, and its logon string 3 reads as
            // Network.
            Assert.Equal(14, records[0].Strings.Count);
            Assert.Equal("N/A", records[0].Strings[13]);
            Assert.Equal("Network", records[0].LogonLogoffType);
            // Event 4647 is padded too, but its filler is [N/A] in brackets.
            Assert.Equal("[N/A]", records[1].Strings[3]);
            // Event 4740 keeps its single string.
            Assert.Single(records[2].Strings);

            // A file that another process holds open is read all the same, and name resolution keeps
            // the strings that stand after the fields.
            TestData.WriteGzip(file, TestData.Line(t, 4740, 8, "DC1", "lockout") + " IS01=\"carol\"");
            // The handle opened with FileShare.Read stays open for the whole call.
            using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                LogFileProcessor.ProcessFilesWithNameResolution(new List<string> { file }, new List<EventRewriter> { new AdevtReducer(omiter) }, true);
            // The IS01 string is the only one left after the rewrite.
            Assert.Equal(new[] { "carol" }, NLREventRecord.Parse(TestData.ReadGzip(file).Last()).Strings);

            // Every line from TestData.Line has category 12544, so this rule drops them all, and
            // the rewritten file reads back as a single empty line.
            File.WriteAllText(Path.Combine(folder, "categories.txt"), "12544");
            omiter.AddOmiter(new EventOmiter(Path.Combine(folder, "categories.txt")));
            LogFileProcessor.ProcessFilesWithNameResolution(new List<string> { file }, new List<EventRewriter> { new AdevtReducer(omiter) }, false);
            Assert.Equal(new[] { string.Empty }, TestData.ReadGzip(file));
        }

        [Fact]
        public void AnalyzerSelectsRecordsByEventTypeAndLogonType()
        {
            CollectConfiguration configuration = new CollectConfiguration();
            // Only Network is audited, and only for failures; every other logon type is set to
            // None.
            configuration.Logon = new MultiAudit { Interactive = AuditType.None, Network = AuditType.Failure, Batch = AuditType.None, Service = AuditType.None,
                Unlock = AuditType.None, NetworkCleartext = AuditType.None, NewCredentials = AuditType.None, RemoteInteractive = AuditType.None, CachedInteractive = AuditType.None };
            EventAnalyzer analyzer = new EventAnalyzer(configuration);
            DateTime t = DateTime.UtcNow;

            // Event 4625 of type 16 with logon string "3" is selected.
            Assert.True(analyzer.IsRecordMatch(TestData.Line(t, 4625, 16, "DC1", "d", Strings(11, 11, "3"))));
            // Logon string "2" on the same event is not selected.
            Assert.False(analyzer.IsRecordMatch(TestData.Line(t, 4625, 16, "DC1", "d", Strings(11, 11, "2"))));
            // Event 4624 of type 8 is not selected either, although its logon string is also "3".
            Assert.False(analyzer.IsRecordMatch(TestData.Line(t, 4624, 8, "DC1", "d", Strings(9, 9, "3"))));
            // A record of type 0 carries its audit result in the keywords.
            Assert.True(analyzer.IsRecordMatch(TestData.Line(t, 4625, 0, "DC1", "d", Strings(11, 11, "3")) + "KW~10000000000000#"));
            // A different keyword value on the same type-0 record is not selected.
            Assert.False(analyzer.IsRecordMatch(TestData.Line(t, 4625, 0, "DC1", "d", Strings(11, 11, "3")) + "KW~20000000000000#"));
            // Event 4740 is selected even though no logon setting names it.
            Assert.True(analyzer.IsRecordMatch(TestData.Line(t, 4740, 8, "DC1", "d", "carol")));
        }

        [Fact]
        public void ErrorsReportedOnAnotherDayAreReportedAgain()
        {
            string path = Path.Combine(TestData.NewFolder(), "errors.xml");
            // The stored 137 is dated a year back, while the stored 140 keeps the date that Error
            // gives it by default.
            Error lastMonth = new Error(137, "no computers", "Collector") { DateTime = DateTime.Now.AddYears(-1) };
            Error today = new Error(140, "no database", "Collector");
            XmlUtility.WriteToFile(XmlUtility.Obj2XmlStr(new List<Error> { lastMonth, today }), path);

            ErrorManager manager = new ErrorManager(path, TimeSpan.Zero);
            // Differs from the stored 137 only in the letter case of its message and source.
            manager.Add(new Error(137, "No Computers", "collector"));
            manager.Add(new Error(140, "no database", "Collector"));

            // Only 137 comes back, because its stored copy is from another day, while 140 was
            // already stored today.
            Assert.Equal(new[] { 137 }, manager.GetNewErrors(true).Select(error => error.Code));
        }
    }
}
