/*
 * Results a validation check reports: passing, no value, warning or error.
 */
namespace WinUI.Validation
{
    public enum ValidationStatus
    {
        Ok,
        NullValue,
        Warning,
        Error
    }
}
