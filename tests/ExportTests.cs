/*
 * Exports a stored gzip event file through LogFileReportTask to a binary event log file and reads
 * that file back. ReadEvt walks the file's fixed header, then each record by its own length,
 * taking the number, the times, the event ID, the SID length and the strings. The test stores
 * three records around one day, exports only that day, and checks numbering, times, strings and
 * SIDs. It then checks that closing an EvtFile and disposing it keeps what Close wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RepositoryLib;
using Xunit;

namespace LogonReporter.Tests
{
    public class ExportTests
    {
        sealed class EvtRecord
        {
            public uint Number, TimeGenerated, TimeWritten, EventID, SidLength;
            public List<string> Strings = new List<string>();
        }

        /// <summary>
        /// Reads the records of an event log file after checking its header.
        /// </summary>
        static List<EvtRecord> ReadEvt(string path)
        {
            List<EvtRecord> records = new List<EvtRecord>();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                // The header is read as twelve 32-bit values. The first must be 0x30, its own
                // length in bytes, and the second is the value each record repeats in its second
                // field.
                uint[] header = Enumerable.Range(0, 12).Select(i => reader.ReadUInt32()).ToArray();
                Assert.Equal(new uint[] { 0x30, 0x654C664C }, header.Take(2));
                // Record numbers start at 1 and header[6] is one past the last, so a file of two
                // records has header[6] = 3 and the loop reads records 1 and 2.
                for (uint next = 1; next < header[6]; next++)
                {
                    long start = reader.BaseStream.Position;
                    uint length = reader.ReadUInt32();
                    Assert.Equal(header[1], reader.ReadUInt32());
                    EvtRecord record = new EvtRecord { Number = reader.ReadUInt32(), TimeGenerated = reader.ReadUInt32(), TimeWritten = reader.ReadUInt32(), EventID = reader.ReadUInt32() };
                    // Skips the 16-bit event type; the next 16-bit value is the count of strings.
                    reader.ReadUInt16();
                    ushort count = reader.ReadUInt16();
                    // The string offset sits at byte 36 of the record and the SID length right
                    // after it, so the reader jumps there and skips the fields in between.
                    reader.BaseStream.Position = start + 36;
                    uint stringOffset = reader.ReadUInt32();
                    record.SidLength = reader.ReadUInt32();
                    reader.BaseStream.Position = start + stringOffset;
                    for (int i = 0; i < count; i++)
                    {
                        StringBuilder text = new StringBuilder();
                        // Each string is read as 16-bit characters up to a terminating zero.
                        for (char c; (c = (char)reader.ReadUInt16()) != '\0';)
                            text.Append(c);
                        record.Strings.Add(text.ToString());
                    }
                    // Jumping by the record's own length skips the SID, the data and any padding,
                    // so none of them needs parsing.
                    reader.BaseStream.Position = start + length;
                    records.Add(record);
                }
            }
            return records;
        }

        [Fact]
        public void ExportWritesTheRecordsOfTheRangeWithTheirOwnTimesAndStrings()
        {
            string repository = TestData.NewFolder();
            string year = Path.Combine(repository, "2026");
            Directory.CreateDirectory(year);
            DateTime day = new DateTime(2026, 3, 10, 0, 0, 0, DateTimeKind.Utc);
            string[] logonStrings = Enumerable.Range(1, 9).Select(i => "logon" + i).ToArray();
            string[] logoffStrings = { "S-1-5-21-1", "alice", "CORP", "0x3e7", "3" };
            // The name spans from the day before to 17 hours into the day, and the file holds one
            // record before the range and two inside it. The user part appended to the second line
            // gives that record a SID, checked below as a nonzero SidLength; the logoff record has
            // none.
            TestData.WriteGzip(Path.Combine(year, string.Format("Logon_Event_DB_Part1_DC1_Security_1_{0}_3_{1}.gz", Repository.TimeToDWORD(day.AddDays(-1)), Repository.TimeToDWORD(day.AddHours(17)))),
                TestData.Line(day.AddDays(-1), 4624, 8, "DC1", "before", logonStrings),
                TestData.Line(day.AddHours(9), 4624, 8, "DC1", "logon", logonStrings) + "US~S-1-5-18#",
                TestData.Line(day.AddHours(17), 4634, 8, "DC1", "logoff", logoffStrings));
            FolderScanner scanner = new FolderScanner(repository);
            string output = Path.Combine(repository, "export.evt");

            bool created;
            using (ModalDriver driver = new ModalDriver())
            {
                Assert.Equal(new[] { "2026" }, scanner.ListSubfolderNames());
                List<EventFileInfo> files = scanner.ListFilesInSubfolder("2026").ConvertAll(path => new EventFileInfo(path));
                // The range runs from the day's first second to its last, so the record a day
                // earlier is left out.
                created = new LogFileReportTask(files, output, day, day.AddDays(1).AddSeconds(-1)).RunWithProgress();
                // Exactly one message box is expected during the export.
                Assert.Single(driver.MessageBoxes);
            }

            Assert.True(created);
            List<EvtRecord> records = ReadEvt(output);
            // Exported records are numbered from 1 in the output, not by their positions in the
            // stored file.
            Assert.Equal(new uint[] { 1, 2 }, records.Select(record => record.Number));
            Assert.Equal(new uint[] { 4624, 4634 }, records.Select(record => record.EventID));
            Assert.Equal(new[] { day.AddHours(9), day.AddHours(17) }, records.Select(record => Repository.DWORDToTime(record.TimeGenerated)));
            // Each stored line carries a single time, so both times of a record are expected to be
            // equal.
            Assert.Equal(records.Select(record => record.TimeGenerated), records.Select(record => record.TimeWritten));
            Assert.Equal(logonStrings, records[0].Strings);
            Assert.Equal(logoffStrings, records[1].Strings);
            Assert.NotEqual(0u, records[0].SidLength);
            Assert.Equal(0u, records[1].SidLength);

            // Close, then Dispose as a using block does: the file stays as Close wrote it.
            string closed = Path.Combine(repository, "closed.evt");
            using (EvtFile file = new EvtFile(closed, day, day.AddDays(1)))
            {
                file.AddLogRecord(TestData.Line(day, 4624, 8, "DC1", "logon"));
                file.Close();
            }
            Assert.Single(ReadEvt(closed));
        }
    }
}
