/*
 * A qualitative result (HIV, TPHA, RW, RPR): "+" or "-".
 */
using System.ComponentModel;
using WinUI.Validation;
using WinUI.ViewModel.Common;

namespace WinUI.Analyses
{
    public sealed class QualitativeResultViewModel : ValidatableViewModel
    {
        [Description("Результат (+/-)")]
        public string Result { get; set; }

        /// <summary>
        /// Only Result is checked; every other property is Ok.
        /// </summary>
        protected override ValidationStatus Validate(string propertyName)
        {
            if (propertyName != nameof(Result))
                return ValidationStatus.Ok;
            // Empty or whitespace text counts as not filled (NullValue), which is distinct from a
            // wrong value.
            if (string.IsNullOrWhiteSpace(Result))
                return ValidationStatus.NullValue;
            // Surrounding spaces are ignored, so " + " passes while "++" is an Error.
            return Result.Trim() == "+" || Result.Trim() == "-" ? ValidationStatus.Ok : ValidationStatus.Error;
        }
    }
}
