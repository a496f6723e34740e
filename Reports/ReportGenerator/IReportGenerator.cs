using System;
using System.Collections.Generic;
using Contracts.DataContracts;

namespace Reports.ReportGenerator
{
    /// <summary>
    /// Builds the printed and e-mailed documents as plain text.
    /// </summary>
    public interface IReportGenerator
    {
        /// <summary>
        /// Results are label/value pairs in display order. A blank is this report with empty
        /// values.
        /// </summary>
        string CreateAnalysisReport(string patient, string analysis, DateTime date,
            IEnumerable<KeyValuePair<string, string>> results, string conclusion, string note);

        string CreateJournal(DateTime date, bool firstShift, IEnumerable<JournalDto> rows);
    }
}
