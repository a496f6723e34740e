/*
 * Parses a text field into a number and rates it against optional bounds. Blank text gives
 * NullValue, an exact "-" gives Ok with Result 0, and unparseable text gives Error. A value
 * outside the bounds gives Warning with the parsed number kept; anything else gives Ok. Double and
 * Int follow the same steps.
 */
namespace WinUI.Validation
{
    public static class ValidationHelper
    {
        #region Public Methods
                  
        /// <summary>
        /// Bounds are inclusive unless excludeMin or excludeMax is set. Example: "3.5" with max 3.5
        /// is Ok, but with excludeMax it is a Warning. Parsing uses the current culture's decimal
        /// separator.
        /// </summary>
        public static ValidationResult<double> Double(string str, double? min = null, double? max = null, bool excludeMin = false, bool excludeMax = false)
        {
            if (string.IsNullOrWhiteSpace(str))
                return new ValidationResult<double> { Status = ValidationStatus.NullValue };
            // A dash marks a value entered as absent: it is Ok, unlike a blank field.
            if (str == "-")
                return new ValidationResult<double> { Status = ValidationStatus.Ok, Result = 0 };
            if (double.TryParse(str, out var value))
            {
                int compare;
                if (min != null)
                {
                    // min is boxed, so the object overload runs; for doubles it returns exactly
                    // -1, 0 or 1, which the checks below rely on.
                    compare = value.CompareTo(min);
                    // The lower bound is checked first, so a value below min is a warning whatever
                    // max is.
                    if (compare == -1 || excludeMin && compare == 0)
                        return new ValidationResult<double> { Result = value, Status = ValidationStatus.Warning };
                }
                if (max != null)
                {
                    compare = value.CompareTo(max);
                    if (compare == 1 || excludeMax && compare == 0)
                        return new ValidationResult<double> { Result = value, Status = ValidationStatus.Warning };
                }
                return new ValidationResult<double> { Result = value, Status = ValidationStatus.Ok };
            }
            return new ValidationResult<double> { Status = ValidationStatus.Error };
        }

        /// <summary>
        /// Same rules for whole numbers; text such as "2.5" fails int.TryParse and gives Error.
        /// </summary>
        public static ValidationResult<int> Int(string str, int? min = null, int? max = null, bool excludeMin = false, bool excludeMax = false)
        {
            if (string.IsNullOrWhiteSpace(str))
                return new ValidationResult<int> { Status = ValidationStatus.NullValue };
            if (str == "-")
                return new ValidationResult<int> { Status = ValidationStatus.Ok, Result = 0 };
            if (int.TryParse(str, out var value))
            {
                int compare;
                if (min != null)
                {
                    compare = value.CompareTo(min);
                    if (compare == -1 || excludeMin && compare == 0)
                        return new ValidationResult<int> { Result = value, Status = ValidationStatus.Warning };
                }
                if (max != null)
                {
                    compare = value.CompareTo(max);
                    if (compare == 1 || excludeMax && compare == 0)
                        return new ValidationResult<int> { Result = value, Status = ValidationStatus.Warning };
                }
                return new ValidationResult<int> { Result = value, Status = ValidationStatus.Ok };
            }
            return new ValidationResult<int> { Status = ValidationStatus.Error };
        }

        #endregion
    }
}
