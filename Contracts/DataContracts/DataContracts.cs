/*
 * Flat transfer shapes for the journal, today's price list and the period extract. JournalDto rows
 * feed ReportGenerator.CreateJournal, where a row with IsFree set prints a word instead of its
 * cost and adds nothing to the total.
 */
using System;
using Contracts.DataContracts.EntityData;

namespace Contracts.DataContracts
{
    public class JournalDto
    {
        public DateTime CreationDate { get; set; }

        public string PatientName { get; set; }

        public string AnalysisName { get; set; }

        public decimal Cost { get; set; }

        public bool IsFree { get; set; }
    }

    public class PriceListTodayItemDto
    {
        public PriceListItemDto PriceListItem { get; set; }

        /// <summary>
        /// How many analyses of this item the patient has today.
        /// </summary>
        public int TodayCount { get; set; }
    }

    public class ExtractItem
    {
        public string AnalysisName { get; set; }

        public decimal Cost { get; set; }

        public int Count { get; set; }

        public int FreeCount { get; set; }
    }
}
