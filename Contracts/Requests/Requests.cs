/*
 * Request messages sent from the client to the server, one class per operation. They are grouped
 * by namespace into searches and reports, add-or-update of a single DTO, get-all lists, lookups by
 * id, removals by id and batch updates of editable lists. Classes without properties take no
 * parameters, and every id is a Guid, as in DtoBase.
 */
using System;

namespace Contracts.Requests
{
    public class UserLoginRequest
    {
        public string Login { get; set; }

        public string PasswordHash { get; set; }
    }

    /// <summary>
    /// Every filled field must match; names match by prefix, ignoring case.
    /// </summary>
    public class SearchPatientsRequest
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Patronymic { get; set; }

        /// <summary>
        /// Nullable, so leaving it null leaves the birth date out of the match.
        /// </summary>
        public DateTime? BirthDate { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }
    }

    /// <summary>
    /// An empty Guid leaves that filter out.
    /// </summary>
    public class GetExtractRequest
    {
        /// <summary>
        /// From and To bound the period of the extract.
        /// </summary>
        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public Guid AffiliateId { get; set; }

        public Guid ExecutorId { get; set; }

        public Guid DoctorId { get; set; }

        public Guid PriceListItemId { get; set; }
    }

    public class GetExtractBooksRequest
    {
    }

    public class GetTodayJournalRequest
    {
        public Guid AffiliateId { get; set; }
    }

    public class GetTodayPriceListRequest
    {
        /// <summary>
        /// Both ids are needed because price list items belong to an affiliate
        /// (PriceListItemDto.AffiliateId), while TodayCount is counted for one patient.
        /// </summary>
        public Guid PatientId { get; set; }

        public Guid AffiliateId { get; set; }
    }
}

namespace Contracts.Requests.AddOrUpdate
{
    using Contracts.DataContracts.EntityData;

    /// <summary>
    /// Each add-or-update request wraps exactly one DTO to be stored.
    /// </summary>
    public class AddOrUpdateAnalysisRequest
    {
        public AnalysisDto Dto { get; set; }
    }

    public class AddOrUpdatePatientRequest
    {
        public PatientDto Dto { get; set; }
    }

    public class AddOrUpdateResearchRequest
    {
        public ResearchDto Dto { get; set; }
    }
}

namespace Contracts.Requests.GetAll
{
    public class GetAllAffiliatesRequest
    {
    }

    public class GetAllDiagnosesRequest
    {
    }

    public class GetAllDoctorsRequest
    {
    }

    public class GetAllExecutorsRequest
    {
    }

    public class GetAllUsersRequest
    {
    }

    public class GetPriceListRequest
    {
    }
}

namespace Contracts.Requests.GetById
{
    /// <summary>
    /// Lookups carry only a Guid; GetAnalysesByPatientRequest keys by the patient rather than by
    /// the analysis.
    /// </summary>
    public class GetPatientRequest
    {
        public Guid Id { get; set; }
    }

    public class GetUserRequest
    {
        public Guid Id { get; set; }
    }

    public class GetAnalysesByPatientRequest
    {
        public Guid PatientId { get; set; }
    }
}

namespace Contracts.Requests.Removals
{
    /// <summary>
    /// Each removal request names one record by its Guid Id.
    /// </summary>
    public class RemoveAnalysisRequest
    {
        public Guid Id { get; set; }
    }

    public class RemoveDiagnosisRequest
    {
        public Guid Id { get; set; }
    }

    public class RemoveDoctorRequest
    {
        public Guid Id { get; set; }
    }

    public class RemovePatientRequest
    {
        public Guid Id { get; set; }
    }

    public class RemovePriceListItemRequest
    {
        public Guid Id { get; set; }
    }

    public class RemoveUserRequest
    {
        public Guid Id { get; set; }
    }
}

namespace Contracts.Requests.Updates
{
    using System.Collections.Generic;
    using Contracts.DataContracts.EntityData;

    /// <summary>
    /// The server upserts the items and answers them in the order sent, new ones with their Ids.
    /// </summary>
    public class UpdateDiagnosesRequest
    {
        public List<DiagnosisDto> Items { get; set; }
    }

    public class UpdateDoctorsRequest
    {
        /// <summary>
        /// Same batch shape as UpdateDiagnosesRequest, here for doctors; the price list and users
        /// follow below.
        /// </summary>
        public List<DoctorDto> Items { get; set; }
    }

    public class UpdatePriceListRequest
    {
        public List<PriceListItemDto> Items { get; set; }
    }

    public class UpdateUsersRequest
    {
        public List<UserDto> Items { get; set; }
    }
}
