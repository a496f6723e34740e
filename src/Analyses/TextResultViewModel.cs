/*
 * A free-text result for the analyses without a fixed form.
 */
using System.ComponentModel;
using WinUI.Validation;
using WinUI.ViewModel.Common;

namespace WinUI.Analyses
{
    public sealed class TextResultViewModel : ValidatableViewModel
    {
        [Description("Результат")]
        public string Result { get; set; }

        protected override ValidationStatus Validate(string propertyName) =>
            propertyName == nameof(Result) && string.IsNullOrWhiteSpace(Result) ? ValidationStatus.NullValue : ValidationStatus.Ok;
    }
}
