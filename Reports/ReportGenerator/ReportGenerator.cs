/*
 * Builds plain-text documents by appending lines to a StringBuilder. The analysis report has a
 * header, label and value lines, and a conclusion. The shift journal has one tab-separated line
 * per row and then the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Contracts.DataContracts;

namespace Reports.ReportGenerator
{
    public sealed class ReportGenerator : IReportGenerator
    {
        /// <summary>
        /// Writes the analysis name as the heading, then the patient and the date as dd.MM.yyyy, a
        /// blank line, one "label: value" line per result in the order given, another blank line
        /// and the conclusion.
        /// </summary>
        public string CreateAnalysisReport(string patient, string analysis, DateTime date,
            IEnumerable<KeyValuePair<string, string>> results, string conclusion, string note)
        {
            var text = new StringBuilder();
            text.AppendLine(analysis);
            text.AppendLine("Пациент: " + patient);
            text.AppendLine("Дата: " + date.ToString("dd.MM.yyyy"));
            text.AppendLine();
            foreach (var result in results)
                text.AppendLine(result.Key + ": " + result.Value);
            text.AppendLine();
            // The conclusion line is always written, even when it is empty; the note line appears
            // only when the note has visible text.
            text.AppendLine("Заключение: " + conclusion);
            if (!string.IsNullOrWhiteSpace(note))
                text.AppendLine("Примечание: " + note);
            return text.ToString();
        }

        /// <summary>
        /// One line a row in time order; free rows cost nothing in the total.
        /// </summary>
        public string CreateJournal(DateTime date, bool firstShift, IEnumerable<JournalDto> rows)
        {
            // Sorting by creation time first makes the output independent of the order of the
            // input.
            var list = rows.OrderBy(x => x.CreationDate).ToList();
            var text = new StringBuilder();
            // A true firstShift prints shift 1 and a false one prints shift 2.
            text.AppendLine("Журнал за " + date.ToString("dd.MM.yyyy") + ", " + (firstShift ? 1 : 2) + "-я смена");
            text.AppendLine();
            foreach (var row in list)
                text.AppendLine(string.Join("\t", row.CreationDate.ToString("HH:mm"), row.PatientName, row.AnalysisName,
                    row.IsFree ? "бесплатно" : row.Cost.ToString("0.00")));
            text.AppendLine();
            text.AppendLine("Всего анализов: " + list.Count);
            // For example, costs of 100, 250 (free) and 50 give 3 analyses and a total of 150.00.
            // The "0.00" format uses the current culture's decimal separator.
            text.AppendLine("Итого: " + list.Where(x => !x.IsFree).Sum(x => x.Cost).ToString("0.00"));
            return text.ToString();
        }
    }
}
