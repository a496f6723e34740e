/*
 * Wraps a typed analysis value parsed from text. Blank text, a dash or text that fails to parse
 * becomes a null value for which every comparison returns false, so a missing field never trips a
 * range check. Parsing goes through Convert.ChangeType.
 */
using System;
using System.Collections.Generic;

namespace WinUI.Validation
{
    public struct AnalysisValue<T>
    {
        #region Fields

        private readonly bool isNull;

        private readonly T value;

        #endregion

        #region Constructors

        public AnalysisValue(string value)
        {
            // A dash with surrounding spaces also counts as null here.
            this.isNull = string.IsNullOrWhiteSpace(value) || value.Trim() == "-";
            if (this.isNull)
            {
                this.value = default;
                return;
            }
            try
            {
                // A format failure or a number too large for T makes the value null instead of
                // throwing.
                this.value = (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                this.value = default;
                this.isNull = true;
            }
        }

        #endregion

        #region Public Properties

        public readonly T Value => this.value;

        #endregion

        #region Public Methods

        /// <summary>
        /// Example: for 4.5, Less(5) is true and Greater(5) false; a null value answers false to
        /// both, so it is neither below nor above any bound.
        /// </summary>
        public bool Less(T otherValue)
        {
            if (this.isNull)
                return false;
            return Comparer<T>.Default.Compare(this.Value, otherValue) < 0;
        }

        public bool LessOrEq(T otherValue)
        {
            if (this.isNull)
                return false;
            return Comparer<T>.Default.Compare(this.Value, otherValue) <= 0;
        }

        public bool Greater(T otherValue)
        {
            if (this.isNull)
                return false;
            return Comparer<T>.Default.Compare(this.Value, otherValue) > 0;
        }

        public bool GreaterOrEq(T otherValue)
        {
            if (this.isNull)
                return false;
            return Comparer<T>.Default.Compare(this.Value, otherValue) >= 0;
        }

        #endregion
    }
}
