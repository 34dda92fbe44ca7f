/*
 * An error from collecting a server's event log: it adds the log name to the base error and
 * formats the server, log, message and code as text.
 */
namespace LogonReporter
{
    public class CollectorError : Error
    {
        public string EventLog = string.Empty;

        public CollectorError()
        {
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() & Server.GetHashCode() & EventLog.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(StringDecoder.LookupString(732153361), Server, EventLog, Message, Code);
        }
    }
}
