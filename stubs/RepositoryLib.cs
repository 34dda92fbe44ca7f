// Stand-in for the maker's repository library RepositoryLib: event file names and times, gzip
// files and the progress window, written from their callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;

namespace RepositoryLib
{
    public static class Repository
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970 to UTC time.
        /// </summary>
        public static DateTime DWORDToTime(uint seconds)
        {
            return Epoch.AddSeconds(seconds);
        }

        public static uint TimeToDWORD(DateTime time)
        {
            return (uint)(time.ToUniversalTime() - Epoch).TotalSeconds;
        }

        /// <summary>
        /// Reads a name made by EventFileInfo.FormatFileName, whatever its extension: the name less
        /// its extension ends in _category_first_start_last_end, and what stands before is the
        /// computer, less a leading "IC". Any other name throws a FormatException.
        /// </summary>
        public static void ParseEventFileName(string name, out string computer, out string category, out uint first, out DateTime start, out uint last, out DateTime end)
        {
            int dot = name.IndexOf('.', name.LastIndexOf('_') + 1);
            string[] parts = (dot < 0 ? name : name.Substring(0, dot)).Split('_');
            int n = parts.Length;
            if (n < 6)
                throw new FormatException("Not an event file name: " + name);
            computer = string.Join("_", parts, 0, n - 5);
            if (computer.StartsWith("IC", StringComparison.Ordinal))
                computer = computer.Substring(2);
            category = parts[n - 5];
            first = uint.Parse(parts[n - 4]);
            start = DWORDToTime(uint.Parse(parts[n - 3]));
            last = uint.Parse(parts[n - 2]);
            end = DWORDToTime(uint.Parse(parts[n - 1]));
        }

        public static bool ContainsInListIngoreCase(List<string> list, string value)
        {
            return list.Exists(item => string.Equals(item, value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Deletes the event files in the folder that end before the given time; files whose names
        /// do not parse stay.
        /// </summary>
        public static void ManageOldEvents(string folder, DateTime before)
        {
            foreach (string file in Directory.GetFiles(folder))
            {
                string computer, category;
                uint last;
                DateTime end;
                if (TryParseEventFileName(file, out computer, out category, out last, out end) && end < before.ToUniversalTime())
                    File.Delete(file);
            }
        }

        /// <summary>
        /// Sets the last record number and time from the newest stored file of the server and log;
        /// leaves them unchanged when there is none.
        /// </summary>
        public static void GetLastStoredEvent(string folder, string server, string log, ref uint lastIndex, ref uint lastTime)
        {
            if (!Directory.Exists(folder))
                return;
            DateTime newest = DateTime.MinValue;
            foreach (string file in Directory.GetFiles(folder))
            {
                string computer, category;
                uint last;
                DateTime end;
                if (TryParseEventFileName(file, out computer, out category, out last, out end) && end > newest
                    && string.Equals(computer, server, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(category, log, StringComparison.OrdinalIgnoreCase))
                {
                    newest = end;
                    lastIndex = last;
                    lastTime = TimeToDWORD(end);
                }
            }
        }

        static bool TryParseEventFileName(string file, out string computer, out string category, out uint last, out DateTime end)
        {
            uint first;
            DateTime start;
            try
            {
                ParseEventFileName(Path.GetFileName(file), out computer, out category, out first, out start, out last, out end);
                return true;
            }
            catch (FormatException)
            {
                computer = category = null;
                last = 0;
                end = DateTime.MinValue;
                return false;
            }
        }

        public static bool IsDateBetween(DateTime date, DateTime from, DateTime to)
        {
            return date >= from && date <= to;
        }
    }

    /// <summary>
    /// A gzip file used through an unpacked temporary copy.
    /// </summary>
    public class CompressedFile
    {
        readonly string path;
        string unpacked;

        public CompressedFile(string path)
        {
            this.path = path;
        }

        public string BeginUsingWithSharpZipLib()
        {
            unpacked = Path.GetTempFileName();
            using (FileStream source = File.OpenRead(path))
            using (FileStream target = File.Create(unpacked))
                GZip.Decompress(source, target, false);
            return unpacked;
        }

        public void StopUsing()
        {
            if (unpacked != null)
                File.Delete(unpacked);
            unpacked = null;
        }
    }

    public interface ILongTask
    {
        void RunTask();
        void CancelTask();
    }

    /// <summary>
    /// Progress window: Do shows it modally while the task runs on another thread; Cancel asks the
    /// task to stop and Complete closes the window.
    /// </summary>
    public class ProgressBarF : Form
    {
        public int min;
        public int max = 100;
        public int current;
        public string title = string.Empty;
        public string currentText = string.Empty;

        readonly Label titleLabel = new Label();
        readonly Label textLabel = new Label();
        readonly ProgressBar bar = new ProgressBar();
        readonly Button cancelButton = new Button();
        ILongTask task;
        bool completed;

        public ProgressBarF() : this(false)
        {
        }

        /// <param name="showTitle">Shows the line that ShowTitle sets.</param>
        public ProgressBarF(bool showTitle)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ClientSize = new Size(320, 110);
            titleLabel.SetBounds(10, 8, 300, 16);
            titleLabel.Visible = showTitle;
            textLabel.SetBounds(10, 28, 300, 16);
            bar.SetBounds(10, 48, 300, 20);
            cancelButton.SetBounds(235, 78, 75, 23);
            cancelButton.Text = "Cancel";
            cancelButton.Click += delegate { cancelButton.Enabled = false; task.CancelTask(); };
            Controls.AddRange(new Control[] { titleLabel, textLabel, bar, cancelButton });
            Shown += delegate
            {
                if (completed)
                    Close();
                else
                    new Thread(task.RunTask) { IsBackground = true }.Start();
            };
        }

        public void Do(ILongTask longTask)
        {
            task = longTask;
            Text = title;
            textLabel.Text = currentText;
            bar.Minimum = min;
            bar.Maximum = max;
            bar.Value = Math.Max(min, Math.Min(max, current));
            ShowDialog();
        }

        public void ShowTitle(string text)
        {
            OnWindowThread(() => titleLabel.Text = text);
        }

        public void ShowProgress(int value)
        {
            OnWindowThread(() => bar.Value = Math.Max(min, Math.Min(max, value)));
        }

        public void Complete()
        {
            completed = true;
            OnWindowThread(Close);
        }

        void OnWindowThread(Action action)
        {
            if (!IsHandleCreated || IsDisposed)
                return;
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }
    }
}
