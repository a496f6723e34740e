/*
 * Holds one row of the period report as display strings; FromExtractItem formats the server item's
 * cost and counts with the current culture, so separators follow the user's locale.
 */
using Contracts.DataContracts;
using System.Globalization;

namespace WinUI.ViewModel.Administration
{
    public sealed class ExtractItemViewModel
    {
        #region Public Properties

        public string AnalysisName { get; set; }

        public string Cost { get; set; }

        public string Count { get; set; }

        public string FreeCount { get; set; }

        #endregion

        #region Public Methods And Operators

        /// <summary>
        /// String cells let the summary rows built elsewhere leave a column empty.
        /// </summary>
        public static ExtractItemViewModel FromExtractItem(ExtractItem item)
        {
            return new ExtractItemViewModel
            {
                AnalysisName = item.AnalysisName,
                Cost = item.Cost.ToString(CultureInfo.CurrentCulture),
                Count = item.Count.ToString(CultureInfo.CurrentCulture),
                FreeCount = item.FreeCount.ToString(CultureInfo.CurrentCulture)
            };
        }

        #endregion
    }
}
