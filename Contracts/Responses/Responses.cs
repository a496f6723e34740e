/*
 * Server answers, one class per kind of request. Every list property starts as an empty list, so a
 * response that fills nothing still has lists rather than null.
 */
using System;
using System.Collections.Generic;
using Contracts.DataContracts;
using Contracts.DataContracts.EntityData;

namespace Contracts.Responses
{
    /// <summary>
    /// Answers a saved analysis. AnalysisIds and the auto flags are filled only once every
    /// analysis of the research is finished; until then the response is empty.
    /// </summary>
    public class AnalysisFinishedResponse
    {
        public AnalysisDto Analysis { get; set; }

        public List<Guid> AnalysisIds { get; set; } = new List<Guid>();

        public bool IsAutoEmail { get; set; }

        public bool IsAutoPrint { get; set; }

        /// <summary>
        /// True when AnalysisIds is null or has no items. A new instance is empty because its list
        /// starts empty, so a response that sets only Analysis still counts as empty.
        /// </summary>
        public bool IsEmpty => AnalysisIds == null || AnalysisIds.Count == 0;
    }

    public class GetExtractResponse
    {
        public List<ExtractItem> Items { get; set; } = new List<ExtractItem>();

        public int NewCardCount { get; set; }
    }

    public class GetExtractBooksResponse
    {
        /// <summary>
        /// Each list feeds one filter of the period extract as BookItemDto pairs of Id and Name.
        /// </summary>
        public List<BookItemDto> Affiliates { get; set; } = new List<BookItemDto>();

        public List<BookItemDto> Doctors { get; set; } = new List<BookItemDto>();

        public List<BookItemDto> Executors { get; set; } = new List<BookItemDto>();

        public List<BookItemDto> PriceListItems { get; set; } = new List<BookItemDto>();
    }

    public class SearchPatientsResponse
    {
        public List<SearchPatientsResponseItem> Items { get; set; } = new List<SearchPatientsResponseItem>();
    }

    public class SearchPatientsResponseItem
    {
        public PatientDto Patient { get; set; }

        public DateTime? LastDate { get; set; }

        public int UndoneAnalysisCount { get; set; }

        public int UnprintAnalysisCount { get; set; }

        public int UnemailAnalysisCount { get; set; }

        public int AllAnalysisCount { get; set; }
    }

    public class UserLoginResult
    {
        public bool IsAuthenticated { get; set; }

        public UserDto User { get; set; }
    }
}
