/*
 * Holds fixed English texts as compile-time constants, so each value is copied into every assembly
 * that uses it, and other assemblies see a change only after they are rebuilt. Three kinds appear:
 * composite format strings with numbered placeholders, plain prefixes ending in ": " or a space
 * that other text is joined onto, and fixed names of files, a program and an exception type.
 * Formatting a string with fewer arguments than its highest placeholder index plus one throws
 * FormatException.
 */
namespace LogonReporter
{
    /// <summary>
    /// Texts of the notifier's trace lines, mails and rule files.
    /// </summary>
    public static class Strings
    {
        public const string workflow_start = "Workflow started.";
        public const string starting_to_collect_to_repository = "Starting to collect events to the repository.";
        public const string building_filters = "Building the collection filters.";
        /// <summary>
        /// Has one placeholder: formatting it with "access denied" gives "Failed to collect events:
        /// access denied".
        /// </summary>
        public const string collect_error = "Failed to collect events: {0}";
        public const string daily_report_time = "Time for the daily report.";
        public const string archive_files = "Archive files: {0}";
        public const string sending_event_reports = "Sending the event reports.";
        public const string event_reports_sent = "Event reports sent.";
        public const string deleting_old_db_events = "Deleting old events from the database.";
        public const string no_db_saver = "No database saver on this run: old events are not deleted from the database.";
        /// <summary>
        /// Unlike collect_error, this text has no placeholder and ends with ": ", so the detail
        /// must be joined onto it. Passed to a formatting call with an argument, it would silently
        /// drop that argument.
        /// </summary>
        public const string delete_old_db_events_error = "Failed to delete old events from the database: ";
        public const string workflow_finish = "Workflow finished.";
        public const string loading_to_db = "Loading events into the database: ";
        public const string loading_to_db_on = "on";
        public const string loading_to_db_off = "off";
        public const string event_loader = "EventLoader.exe";
        public const string load_to_db_error = "Failed to load events into the database: ";
        public const string records_loaded_to_db = "Records loaded into the database: {0}";
        public const string sql_exception_type = "SqlException";
        /// <summary>
        /// Begins with a space so that, joined after a message, it leaves one space between the
        /// two.
        /// </summary>
        public const string stack_trace = " Stack trace: ";
        public const string collecting_collector_errors = "Collecting the errors of the collector.";
        /// <summary>
        /// Supplies the full stop after {0} itself: "Disk full" and "low space" give "Disk full.
        /// Warning: low space".
        /// </summary>
        public const string error_and_warning = "{0}. Warning: {1}";
        public const string sentence_end = ".";
        /// <summary>
        /// Leaves the full stop to {0}, for example one added with sentence_end. "Disk full." and
        /// "low space" give the same text that error_and_warning gives for "Disk full".
        /// </summary>
        public const string sentence_and_warning = "{0} Warning: {1}";
        public const string collector_error = "Collector error: ";
        public const string warning_omitted = "The warning matches the omission list and is not reported.";
        public const string collector_errors_reported = "Collector errors reported: {0}";
        public const string removing_old_events = "Removing events older than {0}.";
        public const string remove_old_events_error = "Failed to remove old events: {0}";
        public const string nothing_to_do = "Nothing to do.";
        public const string agent_error = "Collector";
        public const string error_omitted = "The error matches the omission list and is not reported.";
        public const string DoubleComputerName = "Computer listed twice: ";
        public const string ExcludedComputers = "Excluded computers:";
        public const string ou_computers = "Computers in the selected OUs:";
        public const string shortline = "----------";
        public const string GetDomainDC_error = "Failed to get the domain controllers: {0}";
        public const string ReportFiles = "Report files:";
        public const string ProcessingErrors_message = "No new errors to report.";
        public const string chk_NoActivityReport_error = "Error report sent: {0} new errors.";
        public const string chk_NoActivityReport_noerrors = "No errors occurred since the last report.";
        public const string chk_NoActivityReport_noerrors2 = "No-errors notice sent.";
        public const string CountOfLinesProcessed = "Lines processed: {0}";
        public const string ProcessFilesError = "Failed to process the event files: {0}";
        /// <summary>
        /// Arguments fill the two placeholders in order: the first goes after "to" and the second
        /// after the colon.
        /// </summary>
        public const string EmailError = "Failed to send the email to {0}: {1}";
        /// <summary>
        /// Has a space on each side, so joining "A", this separator and "B" reads "A - B".
        /// </summary>
        public const string SubjectSep = " - ";
        public const string WrapperParagraphEnd = "</p>";
        public const string WrapperBlueTable = "<br/>";
        public const string temp = "TEMP";
        public const string xmlFile = "LogonReporterFilters.xml";
        public const string daily_state_filename = "DailyState.xml";

        /// <summary>
        /// Optional rule files beside the program: patterns of errors and warnings that are not
        /// reported, event categories that are dropped, and field rules of records that are dropped.
        /// </summary>
        public const string omit_errors_filename = "OmitErrors.txt";
        public const string remove_categories_filename = "OmitCategories.txt";
        public const string omit_events_filename = "OmitEvents.txt";
    }
}
