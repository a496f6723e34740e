/*
 * Client-side analysis record that AnalysisViewModel wraps. Type picks the results view model, and
 * the save command writes Results as XML, Conclusion and Note. It sets IsFinished from the
 * results' HasNulls.
 */
using System;
using Dal.Enums;

namespace WinUI.Models.EntityData
{
    public sealed class AnalysisModel
    {
        public Guid Id { get; set; }

        public Guid ResearchId { get; set; }

        public ResearchModel Research { get; set; }

        public PriceListModel PriceListItem { get; set; }

        public AnalysisType Type { get; set; }

        public Guid ExecutorId { get; set; }

        public bool IsFree { get; set; }

        public bool IsFinished { get; set; }

        public bool IsPrinted { get; set; }

        public DateTime? LastTimeSent { get; set; }

        public string Note { get; set; }

        public string Conclusion { get; set; }

        /// <summary>
        /// The results view model serialized as XML.
        /// </summary>
        public string Results { get; set; }
    }
}
