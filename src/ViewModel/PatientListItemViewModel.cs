/*
 * One row of the patient search results with the counts of its analyses.
 */
using System;
using GalaSoft.MvvmLight;
using WinUI.Models.EntityData;

namespace WinUI.ViewModel
{
    /// <summary>
    /// Only the unprinted and unemailed counts raise PropertyChanged; later assignments to the
    /// patient, date or other counts do not refresh bound views.
    /// </summary>
    public sealed class PatientListItemViewModel : ObservableObject
    {
        private int unemailAnalysisCount;

        private int unprintAnalysisCount;

        public PatientModel Patient { get; set; }

        public DateTime? LastDate { get; set; }

        public int AllAnalysisCount { get; set; }

        public int UndoneAnalysisCount { get; set; }

        public int UnprintAnalysisCount
        {
            get => unprintAnalysisCount;
            // Set raises PropertyChanged only when the new value differs from the stored one.
            set => Set(ref unprintAnalysisCount, value);
        }

        public int UnemailAnalysisCount
        {
            get => unemailAnalysisCount;
            set => Set(ref unemailAnalysisCount, value);
        }
    }
}
