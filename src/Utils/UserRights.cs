using Dal.Enums;

namespace WinUI.Utils
{
    /// <summary>
    /// What the logged-in user may do, by role.
    /// </summary>
    public static class UserRights
    {
        public static bool IsAdmin => App.CurrentUser?.Role == Role.Admin;

        public static bool IsSuperAdmin => App.CurrentUser?.Role == Role.SuperAdmin;

        public static bool CanSavePatients => IsAdmin || IsSuperAdmin;
    }
}
