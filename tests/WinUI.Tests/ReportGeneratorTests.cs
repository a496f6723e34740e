/*
 * Checks the plain text that ReportGenerator builds for a single analysis report and for a day's
 * journal, by searching it for expected fragments rather than comparing the whole text.
 */
using System;
using System.Collections.Generic;
using Contracts.DataContracts;
using Xunit;

namespace WinUI.Tests
{
    /// <summary>
    /// What is printed and mailed: analysis reports and the day's journal.
    /// </summary>
    public class ReportGeneratorTests
    {
        private readonly Reports.ReportGenerator.ReportGenerator generator = new Reports.ReportGenerator.ReportGenerator();

        [Fact]
        public void AnalysisReportListsTheResultsWithConclusionAndNote()
        {
            // The date is expected as dd.MM.yyyy, and each result pair as "name: value".
            var text = generator.CreateAnalysisReport("Иванов Иван Иванович", "Спермограмма", new DateTime(2026, 3, 5),
                new[] { new KeyValuePair<string, string>("Объём, мл", "3") }, "Гипоспермия.", "Повторить");

            Assert.Contains("Иванов Иван Иванович", text);
            Assert.Contains("05.03.2026", text);
            Assert.Contains("Объём, мл: 3", text);
            Assert.Contains("Заключение: Гипоспермия.", text);
            Assert.Contains("Примечание: Повторить", text);
        }

        [Fact]
        public void JournalListsRowsInTimeOrderAndTotalsThePaidOnes()
        {
            var today = new DateTime(2026, 3, 5);
            // The rows are given out of time order (16:00 before 15:00), so finding Сидоров before
            // Петров shows that the journal sorts by CreationDate.
            var text = generator.CreateJournal(today, false, new[]
            {
                new JournalDto { CreationDate = today.AddHours(16), PatientName = "Петров", AnalysisName = "ВИЧ", Cost = 300, IsFree = true },
                new JournalDto { CreationDate = today.AddHours(15), PatientName = "Сидоров", AnalysisName = "ТТГ", Cost = 450.5m }
            });

            Assert.Contains("2-я смена", text);
            Assert.True(text.IndexOf("Сидоров", StringComparison.Ordinal) < text.IndexOf("Петров", StringComparison.Ordinal));
            Assert.Contains("бесплатно", text);
            // The total is 450.50 alone, because the free row's 300 is left out; the expected text
            // is formatted with the current culture, just as the generator must format it.
            Assert.Contains("Итого: " + 450.5m.ToString("0.00"), text);
        }
    }
}
