/*
 * A staff account: name parts, login, password hash, role and branch id.
 */
using System;
using Dal.Enums;

namespace WinUI.Models.EntityData
{
    public sealed class UserModel
    {
        public Guid Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Patronymic { get; set; }

        public string Login { get; set; }

        /// <summary>
        /// The SHA-512 hash of the password.
        /// </summary>
        public string Password { get; set; }

        public Role Role { get; set; }

        public Guid AffiliateId { get; set; }

        /// <summary>
        /// Interpolation turns a null part into an empty string, so a missing patronymic leaves a
        /// trailing space.
        /// </summary>
        public override string ToString() => $"{LastName} {FirstName} {Patronymic}";
    }
}
