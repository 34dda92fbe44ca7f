namespace LogonReporter
{
    /// <summary>
    /// Texts of the notifier's trace lines, mails and rule files.
    /// </summary>
    public static class Strings
    {
        public const string workflow_start = "Workflow started.";
        public const string starting_to_collect_to_repository = "Starting to collect events to the repository.";
        public const string workflow_string_1 = "Building the collection filters.";
        public const string workflow_string_3 = "Failed to collect events: {0}";
        public const string workflow_string_4 = "Time for the daily report.";
        public const string workflow_string_5 = "Archive files: {0}";
        public const string workflow_string_6 = "Sending the event reports.";
        public const string workflow_string_7 = "Event reports sent.";
        public const string workflow_string_8 = "Deleting old events from the database.";
        public const string workflow_string_9 = "No database saver on this run: old events are not deleted from the database.";
        public const string workflow_string_10 = "Failed to delete old events from the database: ";
        public const string workflow_string_11 = "Workflow finished.";
        public const string workflow_string_13 = "Loading events into the database: ";
        public const string workflow_string_13_isAR = "on";
        public const string workflow_string_13_notAR = "off";
        public const string workflow_string_15 = "EventLoader.exe";
        public const string workflow_string_16 = "Failed to load events into the database: ";
        public const string workflow_string_17 = "Records loaded into the database: {0}";
        public const string workflow_string_19 = "SqlException";
        public const string workflow_string_20 = " Stack trace: ";
        public const string workflow_string_21 = "Collecting the errors of the collector.";
        public const string workflow_string_22 = "{0}. Warning: {1}";
        public const string workflow_string_23 = ".";
        public const string workflow_string_24 = "{0} Warning: {1}";
        public const string workflow_string_25 = "Collector error: ";
        public const string workflow_string_26 = "The warning matches the omission list and is not reported.";
        public const string workflow_string_27 = "Collector errors reported: {0}";
        public const string workflow_start2 = "Removing events older than {0}.";
        public const string workflow_error1 = "Failed to remove old events: {0}";
        public const string nothing_to_do = "Nothing to do.";
        public const string agent_error = "Collector";
        public const string ErrorLine132_Skipped2 = "The error matches the omission list and is not reported.";
        public const string DoubleComputerName = "Computer listed twice: ";
        public const string ExcludedComputers = "Excluded computers:";
        public const string string1 = "Computers in the selected OUs:";
        public const string shortline = "----------";
        public const string GetDomainDC_error = "Failed to get the domain controllers: {0}";
        public const string ReportFiles = "Report files:";
        public const string ProcessingErrors_message = "No new errors to report.";
        public const string chk_NoActivityReport_error = "Error report sent: {0} new errors.";
        public const string chk_NoActivityReport_noerrors = "No errors occurred since the last report.";
        public const string chk_NoActivityReport_noerrors2 = "No-errors notice sent.";
        public const string CountOfLinesProcessed = "Lines processed: {0}";
        public const string ProcessFilesError = "Failed to process the event files: {0}";
        public const string EmailError = "Failed to send the email to {0}: {1}";
        public const string SubjectSep = " - ";
        public const string WrapperParagraphEnd = "</p>";
        public const string WrapperBlueTable = "<br/>";
        public const string temp = "TEMP";
        public const string xmlFile = "LogonReporterFilters.xml";
        public const string flagfilename = "DailyState.xml";

        /// <summary>
        /// Optional rule files beside the program: patterns of errors and warnings that are not
        /// reported, event categories that are dropped, and field rules of records that are dropped.
        /// </summary>
        public const string category_filename = "OmitErrors.txt";
        public const string remove_categories_filename = "OmitCategories.txt";
        public const string omit_events_filename = "OmitEvents.txt";
    }
}
