/*
 * One measured value checked against the reference range of its analysis type.
 */
using System.ComponentModel;
using WinUI.Validation;
using WinUI.ViewModel.Common;

namespace WinUI.Analyses
{
    /// <summary>
    /// Subclasses supply only Min and Max. Result is the one checked field, tested by
    /// ValidationHelper.Double within those bounds, and every other property is Ok.
    /// </summary>
    public abstract class ReferenceRangeViewModel : ValidatableViewModel
    {
        [Description("Результат")]
        public string Result { get; set; }

        protected abstract double Min { get; }

        protected abstract double Max { get; }

        protected override ValidationStatus Validate(string propertyName) =>
            propertyName == nameof(Result) ? ValidationHelper.Double(Result, Min, Max).Status : ValidationStatus.Ok;
    }

    public sealed class TshViewModel : ReferenceRangeViewModel
    {
        /// <summary>
        /// For TSH, the range is 0.4 to 4.0.
        /// </summary>
        protected override double Min => 0.4;

        protected override double Max => 4.0;
    }

    public sealed class PssaViewModel : ReferenceRangeViewModel
    {
        /// <summary>
        /// The lower bound here is zero, and the upper bound is 4.0.
        /// </summary>
        protected override double Min => 0;

        protected override double Max => 4.0;
    }
}
