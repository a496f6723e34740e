/*
 * Spermogram results with the reference values of the lab: volume from 1.5 ml, pH 7.2 to 8.0,
 * concentration from 15 M/ml, progressive motility from 32 %, normal forms from 4 %. A dash in
 * every sperm field means no sperm was found.
 */
using System.Collections.Generic;
using System.ComponentModel;
using WinUI.Validation;
using WinUI.ViewModel.Common;

namespace WinUI.Analyses
{
    public sealed class SpermogrammaViewModel : ValidatableViewModel
    {
        #region Public Properties

        [Description("Объём, мл")]
        public string Volume { get; set; }

        [Description("pH")]
        public string Ph { get; set; }

        [Description("Концентрация, млн/мл")]
        public string Concentration { get; set; }

        [Description("Прогрессивная подвижность, %")]
        public string ProgressiveMotility { get; set; }

        [Description("Нормальные формы, %")]
        public string NormalForms { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Each check is independent, so one result can give several diagnoses, listed in check
        /// order. The thresholds 1.5, 15, 32 and 4 equal the lower bounds in Validate, so change
        /// both places together or the warnings and the diagnoses will disagree.
        /// </summary>
        protected override List<string> SearchDiagnoses()
        {
            var diagnoses = new List<string>();
            if (new AnalysisValue<double>(Volume).Less(1.5))
                diagnoses.Add("Гипоспермия");
            // When all three sperm fields are dashes this adds the no-sperm diagnosis; the numeric
            // checks below still run on the same fields.
            if (AllAreDashes(Concentration, ProgressiveMotility, NormalForms))
                diagnoses.Add("Азооспермия");
            if (new AnalysisValue<double>(Concentration).Less(15))
                diagnoses.Add("Олигозооспермия");
            if (new AnalysisValue<double>(ProgressiveMotility).Less(32))
                diagnoses.Add("Астенозооспермия");
            if (new AnalysisValue<double>(NormalForms).Less(4))
                diagnoses.Add("Тератозооспермия");
            return diagnoses;
        }

        /// <summary>
        /// pH is checked against both bounds, 7.2 and 8.0. The other four fields pass only a lower
        /// bound, and any property without a case here is Ok.
        /// </summary>
        protected override ValidationStatus Validate(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(Volume):
                    return ValidationHelper.Double(Volume, 1.5).Status;
                case nameof(Ph):
                    return ValidationHelper.Double(Ph, 7.2, 8.0).Status;
                case nameof(Concentration):
                    return ValidationHelper.Double(Concentration, 15).Status;
                case nameof(ProgressiveMotility):
                    return ValidationHelper.Double(ProgressiveMotility, 32).Status;
                case nameof(NormalForms):
                    return ValidationHelper.Double(NormalForms, 4).Status;
                default:
                    return ValidationStatus.Ok;
            }
        }

        #endregion
    }
}
