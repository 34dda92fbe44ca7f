/*
 * Writes event records into a binary log file made of three parts: a header of twelve 32-bit
 * values, one variable-length record per AddLogRecord call, and a ten-value trailing block.
 * AddLogRecord opens the file on first use and parses the tagged text into the shared record field
 * through SaveEvent. It then writes that record with WriteRecord and updates the counters kept in
 * headerData and finalData. Those counters are final only after the last record, so Close appends
 * the trailing block and then rewrites the header in place.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;
using NetWrixLib;
using EllaVanLib;

namespace LogonReporter
{
    public class EvtFile : IDisposable
    {
        FileStream fs = null;
        BinaryWriter bw = null;

        DateTime From;
        DateTime To;
        /// <summary>
        /// True from CreateFile until Close. It tells AddLogRecord whether it must open the file
        /// first, and tells Close whether there is anything to finish.
        /// </summary>
        Boolean fileCreated = false;

        uint recordNumber = 1;

        string strFileName = string.Empty;     

        /// <summary>
        /// Written once when the file is created and again by Close. Entry 5 starts at 0x30, the 48
        /// bytes these twelve values take, and grows by each record's length, so it ends as the
        /// offset just past the last record. Entry 8 grows by the same amounts, entry 6 holds the
        /// next record number, and entry 7 becomes 1 with the first record.
        /// </summary>
        uint[] headerData = { 0x30,0x654C664C,0x1,0x1,0x30,0x30,0xFFFFFFFF,
        0xFFFFFFFF,0x58,0x0,0x0,0x30};

        /// <summary>
        /// Trailing block written by Close. AddLogRecord keeps entry 7 at the next record number
        /// and sets entry 8 to 1 with the first record.
        /// </summary>
        uint[] finalData = { 0x28, 0x11111111, 0x22222222, 0x33333333, 0x44444444, 0x30 ,0x30,0xFFFFFFFF,0xffffffff,0x28 };

        /// <summary>
        /// Byte count of the fixed fields that WriteRecord writes before the source name; the SID
        /// and string offsets are counted from it.
        /// </summary>
        uint fixedRecordSize = 0x38;

        /// <summary>
        /// The record of the last SaveEvent call, read by WriteRecord. Each call starts a new one.
        /// </summary>
        LogonReporter.EventProcessing.NLREventRecord record = new LogonReporter.EventProcessing.NLREventRecord();


        /// <summary>
        /// A null or empty name throws ArgumentNullException. No file is opened until the first
        /// record is added.
        /// </summary>
        public EvtFile(string fileName, DateTime from, DateTime to)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException();
            

            strFileName = fileName;
            From = from;
            To = to;
        }
        public uint CurrentRecordNumber
        {
            set { recordNumber = value; }

            get {return recordNumber; }
        }

        private void CreateFile()
        {
            // FileMode.Create replaces any existing file of that name.
            fs = new FileStream(strFileName, FileMode.Create);
            bw = new BinaryWriter(fs, Encoding.Unicode);

            foreach (uint i in headerData)
            {
                bw.Write(i);
            }
            fileCreated = true;
        }

        /// <summary>
        /// If no record was ever added, no file exists and nothing happens.
        /// </summary>
        public void Close()
        {
            if (!fileCreated)
                return;

            foreach (uint i in finalData)
            {
                bw.Write(i);
            }

            // The trailing block must be written before this seek. The first copy of the header
            // held only the starting counters and is overwritten here.
            bw.Seek(0, SeekOrigin.Begin);

            foreach (uint i in headerData)
            {
                bw.Write(i);
            }

            bw.Close();
            fs.Close();
            // A later Close, as from Dispose, finds nothing left to write.
            fileCreated = false;
        }

        /// <summary>
        /// Each field ends with '#' and starts with a two-letter tag, compared without regard to
        /// case. Its value is the text after the field's last '~', run through
        /// AD_Utils.UnescapeString. So "ID~100#" sets EventID to 100. A field without '~' takes the
        /// whole field as its value, and text after the last '#' is ignored.
        /// </summary>
        private bool SaveEvent(string strRecord)
        {
            int Nstart = 0, Nend = 0;
            bool source = false,time = false, eventCode = false;
            bool eventID = false, eventType = false, category = false;
            bool eventSource = false, eventComputer = false, ESID = false;
            record = new LogonReporter.EventProcessing.NLREventRecord();

            for (int i = 0; i < strRecord.Length; i++)
            {
                if (strRecord[i] == '~')
                    Nend = i + 1;

                else if (strRecord[i] == '#')
                {
                    string val = AD_Utils.UnescapeString(strRecord.Substring(Nend, i - Nend));

                    // Each tag except Ix is used only the first time it appears; a repeat then
                    // fails the Ix test and is dropped. EN and EC are recognised, but their values
                    // are not stored.
                    if (!source && String.Compare("EN", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        source = true;
                    }
                    else if (!time && String.Compare("TI", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        // Read as hexadecimal; text that doesn't parse leaves the value at 0. Both
                        // time fields get this same value.
                        UInt32.TryParse(val, NumberStyles.AllowHexSpecifier, null, out record.TimeWritten);
                        record.TimeGenereted = record.TimeWritten;
                        time = true;
                    }
                    else if (!eventCode && String.Compare("EC", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        eventCode = true;
                    }
                    else if (!eventID && String.Compare("ID", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        // Text that isn't a fitting number throws here, leaving AddLogRecord
                        // before this record is written.
                        record.EventID = Convert.ToUInt32(val);
                        eventID = true;
                    }
                    else if (!eventType && String.Compare("TY", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        record.EventType = Convert.ToUInt16(val);
                        eventType = true;
                    }
                    else if (!category && String.Compare("CA", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        record.EventCategory = Convert.ToUInt16(val);
                        category = true;
                    }
                    else if (!eventSource && String.Compare("SR", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        record.EventSource = val;
                        eventSource = true;
                    }
                    else if (!eventComputer && String.Compare("CO", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        record.Computer = val;
                        eventComputer = true;
                    }
                    else if (!ESID && String.Compare("US", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        record.Sid = val;
                        ESID = true;
                    }

                    else if (String.Compare("Ix", 0, strRecord, Nstart, 2, true) == 0)
                    {
                        // The digits between the tag and the '~' give a 1-based position. In
                        // "Ix2~abc#", Nend is 4, so Substring(2, 1) gives "2". An empty list is
                        // padded to two empty entries, and entry 1 becomes "abc". Positions below
                        // 1 are ignored.
                        int index = Convert.ToInt32(strRecord.Substring(Nstart + 2, Nend - Nstart - 3));

                        if (index > 0)
                        {
                            if (index > record.Strings.Count)
                            {
                                for (int j = record.Strings.Count; j < index; j++)
                                {
                                    record.Strings.Add(string.Empty);
                                }
                            }
                            record.Strings[index-1] = val;
                        }
                    }

                    // Resetting Nend makes a field without '~' start its value at its tag.
                    Nstart = i + 1;
                    Nend = Nstart;
                }
            }            

            return true;
        }

        public void AddLogRecord(string strRecord)
        {
            if (!fileCreated)
                CreateFile();

            if (!SaveEvent(strRecord))
                return;

            // Counter values up to Int32.MaxValue are stored unchanged.
            record.RecordNumber = (Int32)(recordNumber > Int32.MaxValue ? (ulong)(-(long)(UInt32.MaxValue - (ulong)record.RecordNumber)) : recordNumber);

            if (recordNumber == 1)
            {                
                headerData[7] = 1;
                finalData[8] = 1;
            }

            uint recordWritten = WriteRecord();

            headerData[8] += recordWritten;
            headerData[5] += recordWritten;

            recordNumber++;
            headerData[6] = recordNumber;
            finalData[7] = recordNumber;
            
        }

        /// <summary>
        /// The characters go out in the writer's UTF-16 encoding, followed by a two-byte zero. That
        /// makes (Length + 1) * 2 bytes, the size WriteRecord reserves for each string.
        /// </summary>
        private void WriteString(string s)
        {
            char[] str = s.ToCharArray();
            bw.Write(str, 0, str.Length);
            bw.Write(Convert.ToUInt16(0));
        }

        private uint WriteRecord()
        {
            byte[] sid = null;

            uint sourceNameLength = (uint)(record.EventSource.Length + 1) * 2;
            uint compNameLength = (uint)(record.Computer.Length + 1) * 2;

            uint sidLength = 0;
            uint sidOffset = fixedRecordSize + sourceNameLength + compNameLength;

            // A SID string that SecurityIdentifier rejects is dropped: sidLength stays 0, no SID
            // bytes are written, and the strings start at sidOffset.
            if (record.Sid.Length > 0)
            {
                try
                {
                    System.Security.Principal.SecurityIdentifier nsid =
                        new System.Security.Principal.SecurityIdentifier(record.Sid);
                    sid = new byte[nsid.BinaryLength];
                    nsid.GetBinaryForm(sid, 0);

                    sidLength = (uint)nsid.BinaryLength;

                }
                catch (Exception)
                {
                }
            }

            uint stringOffset = sidOffset + sidLength;

            uint stringsLenth = 0;
            if (record.Strings.Count > 0)
            {
                foreach (string s in record.Strings)
                {
                    stringsLenth +=(uint)(s.Length + 1) * 2 ;
                }
            }

            uint recordLength = fixedRecordSize + sourceNameLength + compNameLength + sidLength + stringsLenth;

            // check alignment
            uint paddingSize = 4 - recordLength % 4;
            // A 57-byte record gets 4 - 57 % 4 = 3 padding bytes, reaching 60. The closing copy of
            // the length adds 4 more, giving 64. The total always stays a multiple of 4.
            recordLength += paddingSize;
            recordLength += 4;

            //header             
            bw.Write(recordLength);
            bw.Write(headerData[1]);
            bw.Write(record.RecordNumber);
            bw.Write(record.TimeGenereted); // timeGenerated
            bw.Write(record.TimeWritten);  // timeWritten
            bw.Write(record.EventID);  // eventId
            bw.Write(record.EventType);  // eventType
            bw.Write(Convert.ToUInt16(record.Strings.Count));  // Count of ins strings
            bw.Write(record.EventCategory);  // eventCategory
            bw.Write(Convert.ToUInt16(0));  // reservedFlags
            bw.Write(Convert.ToUInt32(0));  // closingRecordNumber
            bw.Write(stringOffset);
            bw.Write(sidLength); // sizeOfSid
            bw.Write(sidOffset);
            bw.Write(Convert.ToUInt32(0));  // dataLength
            bw.Write(Convert.ToUInt32(0));

            WriteString(record.EventSource);
            WriteString(record.Computer);

            if (sid != null)
                bw.Write(sid);

            foreach (string s in record.Strings)
            {
                WriteString(s);
            }

            if (paddingSize > 0)
            {
                for (int i = 0; i < paddingSize; i++)
                {
                    bw.Write(Convert.ToByte(0));
                }
            }
           
            // Repeating the length after the padding closes the record with the same value that
            // opened it.
            bw.Write(recordLength);

            return recordLength;
        }

        #region IDisposable Members

        /// <summary>
        /// Close clears fileCreated, so Dispose after an explicit Close does nothing.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        #endregion
    }
}
