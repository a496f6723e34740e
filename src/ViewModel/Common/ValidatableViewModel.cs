/*
 * Base for analysis view models that validate each property through the IDataErrorInfo indexer,
 * which WPF reads per bound property. Each read first rebuilds the suggested conclusion on the
 * attached AnalysisViewModel from SearchDiagnoses while that analysis is unfinished. It then asks
 * the subclass's Validate about the property and files the name in the matching set among errors,
 * nulls and warnings. IsValid follows the error set and HasNulls the null set, and ForceValidate
 * reads every property to refresh all sets at once. AfterInit must run to attach the model; until
 * then the conclusion step is skipped.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using WinUI.Analyses;
using WinUI.Validation;

namespace WinUI.ViewModel.Common
{
    public abstract class ValidatableViewModel : ViewModelBase, IDataErrorInfo
    {
        #region Constants

        private const string ValidationMessage = "Show Some Blood!";

        #endregion

        #region Fields

        private bool isValid;

        private AnalysisViewModel model;

        /// <summary>
        /// The three sets are keyed by property name, and the indexer keeps each name in at most
        /// one of them.
        /// </summary>
        private readonly HashSet<string> errors = new HashSet<string>();

        private readonly HashSet<string> nulls = new HashSet<string>();

        private readonly HashSet<string> warnings = new HashSet<string>();

        #endregion

        #region Public Properties

        /// <summary>
        /// No object-level error is ever reported; all messages come per property from the indexer.
        /// </summary>
        public string Error => null;

        [XmlIgnore]
        public bool HasNulls => nulls.Any();

        [XmlIgnore]
        public bool IsValid
        {
            get => isValid;
            set
            {
                isValid = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        [XmlIgnore]
        public bool IsSpermogrammaByKruger => ConcreteAnalysis?.Contains("строгие критерии") == true;

        protected string ConcreteAnalysis => model?.Model?.PriceListItem?.Name;

        #endregion

        #region Indexers

        public string this[string columnName]
        {
            get
            {
                // A null model makes the left side null, which is not equal to false, so the step
                // is skipped; finished analyses keep their stored conclusion untouched.
                if (model?.IsFinished == false)
                {
                    // An empty search clears the conclusion, so an earlier suggestion does not
                    // linger after values change back to normal.
                    var diagnoses = SearchDiagnoses();
                    if (diagnoses.Any())
                    {
                        // Duplicates are dropped before joining, e.g. ["A", "B", "A"] becomes "A.
                        // B.".
                        model.Conclusion = string.Join(". ", diagnoses.Distinct()) + ".";
                    }
                    else
                        model.Conclusion = string.Empty;
                }

                // Each status moves the name into its own set and out of the other two, so a field
                // that turns from error to warning stops blocking IsValid.
                var status = Validate(columnName);
                switch (status)
                {
                    case ValidationStatus.Error:
                        errors.Add(columnName);
                        nulls.Remove(columnName);
                        warnings.Remove(columnName);
                        break;

                    case ValidationStatus.NullValue:
                        errors.Remove(columnName);
                        nulls.Add(columnName);
                        warnings.Remove(columnName);
                        break;

                    case ValidationStatus.Warning:
                        errors.Remove(columnName);
                        nulls.Remove(columnName);
                        warnings.Add(columnName);
                        break;

                    default:
                        errors.Remove(columnName);
                        nulls.Remove(columnName);
                        warnings.Remove(columnName);
                        break;
                }

                // Only errors make the model invalid; blank fields and out-of-range warnings do
                // not.
                IsValid = !errors.Any();

                // WPF treats a null return as no error, so only Warning and Error statuses mark
                // the field.
                if (status == ValidationStatus.Warning)
                    return "Warning";
                if (status == ValidationStatus.Error)
                    return ValidationMessage;
                return null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reflection covers every public property, including ones such as IsValid that Validate
        /// has no rule for. Select is lazy, so the loop is what actually runs the indexer. The
        /// returned set is the live warnings field, not a copy.
        /// </summary>
        public HashSet<string> ForceValidate()
        {
            foreach (var _ in GetType().GetProperties().Select(prop => this[prop.Name]))
            {
                // the indexer is read only for its validation side effect
            }
            return warnings;
        }

        #endregion

        #region Protected And Internal Methods

        protected virtual List<string> SearchDiagnoses() => new List<string>();

        public virtual bool ValidateBeforeSave() => true;

        public virtual void AfterInit(AnalysisViewModel model)
        {
            this.model = model;
        }

        protected abstract ValidationStatus Validate(string propertyName);

        /// <summary>
        /// True only when every argument is exactly "-"; with no arguments All returns true.
        /// </summary>
        protected static bool AllAreDashes(params string[] properties)
        {
            return properties.All(property => property == "-");
        }

        #endregion
    }
}
