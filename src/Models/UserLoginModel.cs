/*
 * Pairs a user's id with the login name only.
 */
using System;

namespace WinUI.Models
{
    public sealed class UserLoginModel
    {
        public Guid Id { get; set; }

        public string Login { get; set; }
    }
}
