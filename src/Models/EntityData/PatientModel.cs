/*
 * Client-side patient record with contact details and an optional birth date.
 */
using System;

namespace WinUI.Models.EntityData
{
    public sealed class PatientModel
    {
        public Guid Id { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Patronymic { get; set; }

        public DateTime? BirthDate { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// CreateReport prints this text as the patient; null parts render as empty text.
        /// </summary>
        public override string ToString() => $"{LastName} {FirstName} {Patronymic}";
    }
}
