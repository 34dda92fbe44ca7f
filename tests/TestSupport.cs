/*
 * Shared test helpers: unique temporary folders, event lines in the collector's stored field
 * format, gzip files written and read line by line, and reflection access to private fields. Two
 * further helpers are a driver that answers modal forms from a timer and a loopback SMTP server
 * that collects the mails it receives. Parallel test runs are switched off for the whole assembly
 * because tests change static state such as TaskInfo.SettingsFolder and share the settings folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LogonReporter.Tests
{
    static class TestData
    {
        public static string NewFolder()
        {
            // The N format gives 32 hex digits without hyphens, so each call makes a new folder,
            // and nothing here deletes it.
            string path = Path.Combine(Path.GetTempPath(), "logonreporter-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// An event line in the format the collector stores: TAG~value# fields, Ix&lt;n&gt; insertion strings.
        /// </summary>
        public static string Line(DateTime utc, uint id, int type, string computer, string description, params string[] strings)
        {
            StringBuilder line = new StringBuilder();
            // Every line gets category 12544 and source Security, and the time is written as the
            // hex of TimeToDWORD; values go in unescaped, so a # in one ends its field early
            // unless it is written as %23.
            line.AppendFormat("TI~{0:X}#ID~{1}#TY~{2}#CA~12544#SR~Security#CO~{3}#DE~{4}#", RepositoryLib.Repository.TimeToDWORD(utc), id, type, computer, description);
            // Insertion strings are numbered from 1, so Line(t, 4740, 8, "DC1", "d", "x") ends
            // with DE~d#Ix1~x#.
            for (int i = 0; i < strings.Length; i++)
                line.AppendFormat("Ix{0}~{1}#", i + 1, strings[i]);
            return line.ToString();
        }

        public static void WriteGzip(string path, params string[] lines)
        {
            // File.Create overwrites any earlier file, and disposing the writer finishes the gzip
            // stream; each line ends in a newline, so no empty line follows the last one when read
            // back.
            using (StreamWriter writer = new StreamWriter(new GZipOutputStream(File.Create(path))))
                foreach (string line in lines)
                    writer.WriteLine(line);
        }

        public static List<string> ReadGzip(string path)
        {
            List<string> lines = new List<string>();
            // Reads the whole file, and a file with no lines gives an empty list.
            using (StreamReader reader = new StreamReader(new GZipInputStream(File.OpenRead(path))))
                for (string line; (line = reader.ReadLine()) != null;)
                    lines.Add(line);
            return lines;
        }

        public static T Field<T>(object owner, string name)
        {
            // Looks up a non-public instance field on the runtime type; an unknown name makes
            // GetField return null so GetValue throws, and a wrong T throws on the cast.
            return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
        }
    }

    /// <summary>
    /// Answers the modal windows that a job opens on this thread: each open form whose type name
    /// is given gets its action, once. Message boxes are closed and their captions kept.
    /// </summary>
    sealed class ModalDriver : IDisposable
    {
        /// <summary>
        /// A Forms timer raises Tick on the thread that created it, and only while that thread
        /// pumps messages, as a modal dialog's loop does.
        /// </summary>
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        readonly Dictionary<string, Action<Form>> actions = new Dictionary<string, Action<Form>>();
        /// <summary>
        /// Forms that already got their action stay in this set, so a form still visible on the
        /// next tick is not answered twice.
        /// </summary>
        readonly HashSet<Form> handled = new HashSet<Form>();
        public readonly List<string> MessageBoxes = new List<string>();

        public ModalDriver()
        {
            // Message boxes are matched by this type name, and the caption is saved before Close.
            actions["MessageBoxForm"] = form => { MessageBoxes.Add(form.Text); form.Close(); };
            timer.Tick += delegate
            {
                // The open forms are copied first because an action may close a form and change
                // Application.OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    Action<Form> action;
                    // Matching is by the short type name, not the full name, and hidden forms are
                    // skipped until they show.
                    if (form.Visible && !handled.Contains(form) && actions.TryGetValue(form.GetType().Name, out action))
                    {
                        handled.Add(form);
                        action(form);
                    }
                }
            };
            timer.Start();
        }

        public ModalDriver On(string typeName, Action<Form> action)
        {
            // A later call for the same name, including MessageBoxForm, replaces the action;
            // returning this allows chained calls.
            actions[typeName] = action;
            return this;
        }

        public void Dispose()
        {
            // Disposing the timer stops further ticks.
            timer.Dispose();
        }
    }

    /// <summary>
    /// A small SMTP server on loopback that keeps the messages it receives.
    /// </summary>
    sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Messages = new List<string>();

        public SmtpSink()
        {
            // The listener starts before the thread, so Port is valid and connections queue as
            // soon as the constructor returns; the background thread does not keep the process
            // alive.
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    // Clients are served one at a time, and the next connection waits until this
                    // one quits or closes.
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        writer.WriteLine("220 localhost");
                        for (string command; (command = reader.ReadLine()) != null;)
                        {
                            // Only the first word decides the reply, in any letter case, and every
                            // other command, such as MAIL or RCPT, just gets 250.
                            string verb = command.Split(' ')[0].ToUpperInvariant();
                            if (verb == "DATA")
                            {
                                writer.WriteLine("354 go on");
                                StringBuilder message = new StringBuilder();
                                // The message runs to a line holding only a dot or to the end of
                                // the stream, and the dot line itself is not kept.
                                for (string line; (line = reader.ReadLine()) != null && line != ".";)
                                    message.AppendLine(line);
                                // Added under a lock on the list, since this runs on the serving
                                // thread.
                                lock (Messages)
                                    Messages.Add(Decode(message.ToString()));
                                writer.WriteLine("250 queued");
                            }
                            else if (verb == "QUIT")
                            {
                                writer.WriteLine("221 bye");
                                // Leaving the loop closes this client and goes back to accepting
                                // the next one.
                                break;
                            }
                            else
                                writer.WriteLine("250 ok");
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        /// <summary>
        /// The header and the body, unpacked from base64 where the header says so.
        /// </summary>
        static string Decode(string message)
        {
            // AppendLine in Serve used Environment.NewLine, so a doubled one marks the blank line
            // between header and body.
            int body = message.IndexOf(Environment.NewLine + Environment.NewLine, StringComparison.Ordinal);
            // With no blank line, or no base64 marker in the header, the text comes back
            // unchanged.
            if (body < 0 || !message.Substring(0, body).Contains("Content-Transfer-Encoding: base64"))
                return message;
            // The body part still begins with the line breaks, but Convert.FromBase64String skips
            // white space, so they and the breaks inside the body are ignored before the bytes are
            // read as UTF-8.
            return message.Substring(0, body) + Environment.NewLine + Encoding.UTF8.GetString(Convert.FromBase64String(message.Substring(body)));
        }

        public void Dispose()
        {
            // Stopping the listener makes the waiting AcceptTcpClient throw, which ends Serve.
            listener.Stop();
        }
    }
}
