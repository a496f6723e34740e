/*
 * User roles; each [Description] is the display text that GetDescription returns.
 */
using System.ComponentModel;

namespace Dal.Enums
{
    public enum Role
    {
        [Description("Регистратура")]
        Registry,

        [Description("Лаборант")]
        Analyst,

        [Description("Администратор")]
        Admin,

        [Description("Суперадминистратор")]
        SuperAdmin
    }
}
