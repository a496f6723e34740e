/*
 * Checks how AnalysisViewModel.FromModel turns a stored AnalysisModel into an editable results
 * view model and a suggested conclusion. Each test builds the model through Open, which stores a
 * filled results view model as XML in Results, then calls ForceValidate. ForceValidate returns the
 * names of the fields it warns about and updates IsValid, HasNulls and, for an unfinished
 * analysis, the Conclusion. The tests cover spermograms, qualitative, reference-range and
 * free-text results, and the strict-criteria flag that depends on the item name.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Dal.Enums;
using WinUI.Analyses;
using WinUI.Models.EntityData;
using WinUI.ViewModel.Common;
using Xunit;

namespace WinUI.Tests
{
    /// <summary>
    /// Entering results: the editor reads and validates the results view model that FromModel
    /// picks for the analysis type, and shows the conclusion it suggests.
    /// </summary>
    public class AnalysisResultsTests
    {
        /// <summary>
        /// With no stored results, Results stays null and FromModel must still supply an empty
        /// results view model of the right type, which the blank-spermogram, Rw and General tests
        /// rely on.
        /// </summary>
        private static AnalysisViewModel Open(AnalysisType type, ValidatableViewModel stored = null,
            bool isFinished = false, string itemName = "Спермограмма", string conclusion = null)
        {
            string xml = null;
            if (stored != null)
            {
                var writer = new StringWriter();
                // Serializes with stored.GetType() rather than the base type, so the XML carries
                // the concrete form's fields in the shape FromModel has to read back.
                new XmlSerializer(stored.GetType()).Serialize(writer, stored);
                xml = writer.ToString();
            }
            return AnalysisViewModel.FromModel(new AnalysisModel
            {
                Type = type,
                Results = xml,
                IsFinished = isFinished,
                Conclusion = conclusion,
                PriceListItem = new PriceListModel { Name = itemName }
            });
        }

        [Fact]
        public void StoredSpermogramIsReadValidatedAndSuggestsItsDiagnoses()
        {
            var analysis = Open(AnalysisType.Spermogramma, new SpermogrammaViewModel
            {
                Volume = "1", Ph = "7", Concentration = "10", ProgressiveMotility = "40", NormalForms = "3"
            });

            // Four of the five values fall outside their bounds but still parse, so they come back
            // as warnings while the form stays valid.
            var warnings = analysis.ResultsViewModel.ForceValidate();

            Assert.Equal("10", ((SpermogrammaViewModel)analysis.ResultsViewModel).Concentration);
            Assert.True(analysis.ResultsViewModel.IsValid);
            Assert.False(analysis.ResultsViewModel.HasNulls);
            // Sorted before comparing because the order of the warnings is not part of what is
            // checked.
            Assert.Equal(new[] { "Concentration", "NormalForms", "Ph", "Volume" }, warnings.OrderBy(x => x));
            Assert.Equal("Гипоспермия. Олигозооспермия. Тератозооспермия.", analysis.Conclusion);
        }

        [Fact]
        public void DashesInEverySpermFieldSuggestAzoospermia()
        {
            var analysis = Open(AnalysisType.Spermogramma, new SpermogrammaViewModel
            {
                Volume = "3", Ph = "7", Concentration = "-", ProgressiveMotility = "-", NormalForms = "-"
            });

            // A dash parses as zero with Ok status (see ValidationTests), so the form stays valid
            // and the suggestion is the single azoospermia line.
            analysis.ResultsViewModel.ForceValidate();

            Assert.True(analysis.ResultsViewModel.IsValid);
            Assert.Equal("Азооспермия.", analysis.Conclusion);
        }

        [Fact]
        public void BlankSpermogramHasNullsAndSuggestsNothing()
        {
            // No stored XML and an old conclusion: blank fields count as nulls rather than errors,
            // and the unfinished analysis has its conclusion replaced with an empty string.
            var analysis = Open(AnalysisType.Spermogramma, conclusion: "старое");

            analysis.ResultsViewModel.ForceValidate();

            Assert.True(analysis.ResultsViewModel.HasNulls);
            Assert.True(analysis.ResultsViewModel.IsValid);
            Assert.Equal(string.Empty, analysis.Conclusion);
        }

        [Fact]
        public void FinishedAnalysisKeepsItsStoredConclusion()
        {
            // Validation runs on a partly filled form, yet a finished analysis must not have its
            // stored conclusion replaced.
            var analysis = Open(AnalysisType.Spermogramma, new SpermogrammaViewModel { Volume = "1" },
                isFinished: true, conclusion: "Норма");

            analysis.ResultsViewModel.ForceValidate();

            Assert.Equal("Норма", analysis.Conclusion);
        }

        [Fact]
        public void KrugerItemIsRecognisedByItsName()
        {
            // Only the price list item name decides the flag, and a null name must give false
            // rather than throw.
            Assert.True(Open(AnalysisType.Spermogramma, itemName: "Спермограмма (строгие критерии)").ResultsViewModel.IsSpermogrammaByKruger);
            Assert.False(Open(AnalysisType.Spermogramma).ResultsViewModel.IsSpermogrammaByKruger);
            Assert.False(Open(AnalysisType.Spermogramma, itemName: null).ResultsViewModel.IsSpermogrammaByKruger);
        }

        [Fact]
        public void QualitativeResultTakesOnlyPlusOrMinus()
        {
            // Rw results start empty and are edited in place, and each change needs a new
            // ForceValidate call before IsValid reflects it.
            var analysis = Open(AnalysisType.Rw);
            var results = (QualitativeResultViewModel)analysis.ResultsViewModel;

            results.Result = "да";
            analysis.ResultsViewModel.ForceValidate();
            Assert.False(analysis.ResultsViewModel.IsValid);

            results.Result = "+";
            analysis.ResultsViewModel.ForceValidate();
            Assert.True(analysis.ResultsViewModel.IsValid);
            Assert.False(analysis.ResultsViewModel.HasNulls);
        }

        [Fact]
        public void ReferenceRangeFollowsTheAnalysisType()
        {
            // The same value 0 gives a warning for Tsh but not for Pssa, which shows that the
            // bounds come from the analysis type.
            var tsh = Open(AnalysisType.Tsh, new TshViewModel { Result = "0" });
            var pssa = Open(AnalysisType.Pssa, new PssaViewModel { Result = "0" });

            Assert.Contains("Result", tsh.ResultsViewModel.ForceValidate());
            Assert.Empty(pssa.ResultsViewModel.ForceValidate());
        }

        [Fact]
        public void FreeTextResultIsFinishedOnceFilled()
        {
            // General analyses get a free-text form, and HasNulls stays true until Result holds
            // some text.
            var analysis = Open(AnalysisType.General);

            analysis.ResultsViewModel.ForceValidate();
            Assert.True(analysis.ResultsViewModel.HasNulls);

            ((TextResultViewModel)analysis.ResultsViewModel).Result = "Без особенностей";
            analysis.ResultsViewModel.ForceValidate();
            Assert.False(analysis.ResultsViewModel.HasNulls);
        }
    }
}
