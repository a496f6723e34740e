/*
 * Checks UserViewModel.IsValid. A user with all three name parts, a login of three characters, a
 * password of eight and a role passes. A login one character shorter, a password one character
 * shorter or a whitespace-only name part each fails.
 */
using Dal.Enums;
using WinUI.ViewModel.Administration;
using Xunit;

namespace WinUI.Tests
{
    /// <summary>
    /// Editing users: a row can be saved only when it is complete.
    /// </summary>
    public class UserViewModelTests
    {
        /// <summary>
        /// Each call returns a fresh valid user, so each invalid case differs from a passing one by
        /// a single field.
        /// </summary>
        private static UserViewModel User() => new UserViewModel
        {
            LastName = "Иванова",
            FirstName = "Анна",
            Patronymic = "Петровна",
            Login = "ann",
            Password = "12345678",
            Role = Role.Analyst
        };

        [Fact]
        public void CompleteUserIsValid()
        {
            Assert.True(User().IsValid());
        }

        [Fact]
        public void ShortLoginShortPasswordOrBlankNameIsInvalid()
        {
            var shortLogin = User();
            shortLogin.Login = "an";
            var shortPassword = User();
            shortPassword.Password = "1234567";
            var blankPatronymic = User();
            // A single space counts as blank, so the name check must trim before testing.
            blankPatronymic.Patronymic = " ";

            Assert.False(shortLogin.IsValid());
            Assert.False(shortPassword.IsValid());
            Assert.False(blankPatronymic.IsValid());
        }
    }
}
