/*
 * Client-side doctor. IsValid demands a non-whitespace last name, first name and patronymic, so a
 * blank part fails.
 */
using System;
using Dal.Entities.Interfaces;

namespace WinUI.Models.EntityData
{
    public sealed class DoctorModel : IModelBase, IValidatable
    {
        public Guid Id { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Patronymic { get; set; }

        public bool IsValid() => !string.IsNullOrWhiteSpace(LastName) && !string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(Patronymic);

        /// <summary>
        /// Joins the three parts with spaces; a null part leaves an empty gap, giving two spaces in
        /// a row.
        /// </summary>
        public override string ToString() => $"{LastName} {FirstName} {Patronymic}";
    }
}
