/*
 * Transfer objects for the entities exchanged with the server. Every class here but BookItemDto
 * inherits its Guid Id from DtoBase. References between entities travel as Guid ids, while
 * AnalysisDto also nests its research and price list item. Enum fields use Dal.Enums, whose
 * [Description] texts give the display names.
 */
using System;
using System.Collections.Generic;
using Dal.Enums;

namespace Contracts.DataContracts.EntityData
{
    public class DtoBase
    {
        public Guid Id { get; set; }
    }

    public class AffiliateDto : DtoBase
    {
        public string Name { get; set; }
    }

    public class DoctorDto : DtoBase
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Patronymic { get; set; }
    }

    public class DiagnosisDto : DtoBase
    {
        public string Name { get; set; }
    }

    public class UserDto : DtoBase
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Patronymic { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public Role Role { get; set; }

        public Guid AffiliateId { get; set; }
    }

    public class PriceListItemDto : DtoBase
    {
        public string Name { get; set; }

        public AnalysisType AnalysisType { get; set; }

        public decimal Cost { get; set; }

        public Guid AffiliateId { get; set; }
    }

    public class PatientDto : DtoBase
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Patronymic { get; set; }

        /// <summary>
        /// Nullable, so a patient can be stored without a birth date.
        /// </summary>
        public DateTime? BirthDate { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }
    }

    public class ResearchDto : DtoBase
    {
        public Guid PatientId { get; set; }

        public Guid DoctorId { get; set; }

        /// <summary>
        /// A research ties one patient, one doctor and one affiliate together; its creation date is
        /// the date printed on analysis reports through the client's matching model.
        /// </summary>
        public Guid AffiliateId { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// AnalysisFinishedResponse carries flags of the same names once every analysis of the
        /// research is finished.
        /// </summary>
        public bool IsAutoPrint { get; set; }

        public bool IsAutoEmail { get; set; }
    }

    public class AnalysisDto : DtoBase
    {
        public Guid ResearchId { get; set; }

        /// <summary>
        /// The nested research can travel alongside ResearchId, so both may be present.
        /// </summary>
        public ResearchDto Research { get; set; }

        public PriceListItemDto PriceListItem { get; set; }

        /// <summary>
        /// On the client the matching type picks the results view model, and so the shape of the
        /// XML held in Results.
        /// </summary>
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

    /// <summary>
    /// One entry of a filter list of the period extract.
    /// </summary>
    public class BookItemDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The blank first choice: no filter.
        /// </summary>
        public static BookItemDto Empty => new BookItemDto { Id = Guid.Empty, Name = string.Empty };
    }
}
