using LogonReporter;

namespace LogonReporter.EventProcessing
{
    public interface IEventOmiter
    {
        /// <summary>
        /// sign if list of rules to filter is empty
        /// </summary>
        /// <returns></returns>
        bool IsOmitListEmpty();

        /// <summary>
        /// Tells whether the record passes the omit rules.
        /// </summary>
        bool IsRecordFit(NLREventRecord record);
    }
}
