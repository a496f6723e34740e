/*
 * Holds a parsed number with its status; HasValue is false only for NullValue, so an Error result
 * still counts as having a value.
 */
namespace WinUI.Validation
{
    public sealed class ValidationResult<TType>
    {
        #region Public Properties

        public bool HasValue => this.Status != ValidationStatus.NullValue;

        public TType Result { get; set; }

        public ValidationStatus Status { get; set; }

        #endregion
    }
}
