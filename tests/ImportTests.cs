/*
 * Imports stored gzip event files of one profile into the database through the DBImporter dialog,
 * then reads the database's events file to check which records arrived. It first clears any
 * database left by an earlier run. It then writes files whose names and records straddle the
 * chosen day and imports three ranges: the day, a day with no file, and a day inside a file that
 * spans several. It also locks the database's product file while Configure... and a new dialog
 * run. ModalDriver records the message boxes, so each step's messages are checked in order.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RepositoryLib;
using Xunit;

namespace LogonReporter.Tests
{
    public class ImportTests
    {
        static string FileName(uint first, DateTime start, uint last, DateTime end)
        {
            // A name ends in category, first record number, start seconds, last record number and
            // end seconds, so each file's time range can be read from its name; FileName(4, 23.5
            // h, 5, 25 h) covers records 4 to 5.
            return string.Format("Logon_Event_DB_Part1_DC1_Security_{0}_{1}_{2}_{3}.gz", first, Repository.TimeToDWORD(start), last, Repository.TimeToDWORD(end));
        }

        [Fact]
        public void ImportPutsTheRecordsOfTheRangeIntoTheConfiguredDatabase()
        {
            // The database stand-in keeps its databases under the common application data folder.
            string store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EllaVan", "Databases");
            // Deleting the database folder and the file named current makes each run start from an
            // empty store.
            string database = Path.Combine(store, Program.ProductCode + "_SVRprprt");
            if (Directory.Exists(database))
                Directory.Delete(database, true);
            File.Delete(Path.Combine(store, "current"));

            string root = TestData.NewFolder();
            TaskInfo.SettingsFolder = Path.Combine(root, "Settings");
            TaskInfo profile = TaskInfo.Load("import");
            profile.RepositoryPath = root;
            profile.Domain = "corp.test";
            string year = Path.Combine(profile.FullRepositoryPath, "2026");
            Directory.CreateDirectory(year);
            DateTime day = new DateTime(2026, 3, 10);
            // day has no kind, so ToUniversalTime treats it as local midnight; the records are
            // placed around that instant so that the local day chosen in the pickers is the range.
            DateTime midnight = day.ToUniversalTime();
            // Files are chosen by the start or end time in their names; the saver then keeps the
            // records of the range.
            TestData.WriteGzip(Path.Combine(year, FileName(1, midnight.AddHours(-1), 3, midnight.AddHours(23))),
                TestData.Line(midnight.AddHours(-1), 4624, 8, "DC1", "before"),
                TestData.Line(midnight.AddHours(1), 4624, 8, "DC1", "first"),
                TestData.Line(midnight.AddHours(23), 4634, 8, "DC1", "second"));
            // This file starts half an hour before the day ends, so its first record falls inside
            // and its second, an hour after the day, falls outside.
            TestData.WriteGzip(Path.Combine(year, FileName(4, midnight.AddHours(23.5), 5, midnight.AddHours(25))),
                TestData.Line(midnight.AddHours(23.5), 4624, 8, "DC1", "third"),
                TestData.Line(midnight.AddHours(25), 4634, 8, "DC1", "after"));
            // This file lies wholly after the day and is expected to add nothing.
            TestData.WriteGzip(Path.Combine(year, FileName(6, midnight.AddHours(30), 6, midnight.AddHours(30))),
                TestData.Line(midnight.AddHours(30), 4624, 8, "DC1", "later"));

            using (ModalDriver driver = new ModalDriver())
            using (DBImporter importer = new DBImporter(profile))
            {
                Assert.True(importer.EventsFound);
                importer.Show();
                Assert.Equal(new object[] { "2026" }, TestData.Field<ComboBox>(importer, "cbYear").Items.Cast<object>());
                Button import = TestData.Field<Button>(importer, "btnSave");
                // Import stays off until Configure... has been clicked.
                Assert.False(import.Enabled);
                TestData.Field<Button>(importer, "btnConfigure").PerformClick();
                Assert.True(import.Enabled);

                TestData.Field<DateTimePicker>(importer, "dtpFrom").Value = day;
                TestData.Field<DateTimePicker>(importer, "dtpTo").Value = day;
                import.PerformClick();
                // Importing the day leaves one message box, with the program's title.
                Assert.Equal(new[] { Program.Title }, driver.MessageBoxes);

                // A range that holds no file.
                TestData.Field<DateTimePicker>(importer, "dtpFrom").Value = day.AddDays(5);
                TestData.Field<DateTimePicker>(importer, "dtpTo").Value = day.AddDays(5);
                import.PerformClick();
                // A range that holds no file adds the message that GetMessage30 gives.
                Assert.Equal(new[] { Program.Title, ResourceStrings.GetMessage30() }, driver.MessageBoxes);

                // A file that spans the whole range.
                TestData.WriteGzip(Path.Combine(year, FileName(7, midnight.AddDays(2), 7, midnight.AddDays(4))),
                    TestData.Line(midnight.AddDays(3.5), 4624, 8, "DC1", "spanned"));
                // The spanning file starts two days after the day and ends four days after it, so
                // neither end lies in the third day; it is still expected to be imported, as the
                // final assertion shows.
                TestData.Field<DateTimePicker>(importer, "dtpFrom").Value = day.AddDays(3);
                TestData.Field<DateTimePicker>(importer, "dtpTo").Value = day.AddDays(3);
                import.PerformClick();

                // While the database cannot be read, Configure... shows the error and leaves Import
                // off, and a new dialog tells its caller not to show it.
                using (File.Open(Path.Combine(database, "product"), FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    TestData.Field<Button>(importer, "btnConfigure").PerformClick();
                    Assert.False(import.Enabled);
                    using (DBImporter closed = new DBImporter(profile))
                        Assert.False(closed.EventsFound);
                }
                // The three further entries all carry the title and follow the earlier two, so
                // nothing cleared the recorded list.
                Assert.Equal(new[] { Program.Title, ResourceStrings.GetMessage30(), Program.Title, Program.Title, Program.Title }, driver.MessageBoxes);
            }

            // Each stored line is tab-separated: profile name, domain, then the record text that
            // NLREventRecord.Parse reads.
            string[] stored = File.ReadAllLines(Path.Combine(database, "events.txt"));
            // The "before", "after" and "later" records lie outside their ranges and are expected
            // to be missing; sorting keeps the check independent of the order of import.
            Assert.Equal(new[] { "first", "second", "spanned", "third" }, stored.Select(line => EventProcessing.NLREventRecord.Parse(line.Split('\t')[2]).Description).OrderBy(name => name));
            Assert.All(stored, line => Assert.StartsWith("import\tcorp.test\t", line));
        }
    }
}
