/*
 * One research: ids of its patient, doctor and branch, its creation time, and whether it
 * auto-prints and auto-emails.
 */
using System;

namespace WinUI.Models.EntityData
{
    public sealed class ResearchModel
    {
        public Guid Id { get; set; }

        public Guid PatientId { get; set; }

        public Guid DoctorId { get; set; }

        public Guid AffiliateId { get; set; }

        public DateTime CreationDate { get; set; }

        public bool IsAutoPrint { get; set; }

        public bool IsAutoEmail { get; set; }
    }
}
