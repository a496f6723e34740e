/*
 * Checks the parsing rules the results forms rest on. Blank text gives NullValue, a dash gives Ok
 * with zero, and unparsable text gives Error. A number outside the optional min and max bounds
 * gives Warning but keeps its value. AnalysisValue comparisons are false whenever no number was
 * parsed.
 */
using WinUI.Validation;
using Xunit;

namespace WinUI.Tests
{
    /// <summary>
    /// The rules every results form rests on.
    /// </summary>
    public class ValidationTests
    {
        [Fact]
        public void BlankIsNullDashIsOkAndTextIsError()
        {
            // The 1 is a lower bound. Blank and dash are judged before it, so the dash's zero is
            // Ok even though it is below 1.
            var blank = ValidationHelper.Double(" ", 1);
            Assert.Equal(ValidationStatus.NullValue, blank.Status);
            Assert.False(blank.HasValue);

            var dash = ValidationHelper.Double("-", 1);
            Assert.Equal(ValidationStatus.Ok, dash.Status);
            Assert.Equal(0, dash.Result);

            var text = ValidationHelper.Double("abc");
            Assert.Equal(ValidationStatus.Error, text.Status);
            // Unlike blank text, unparsable text has HasValue true, so "typed something wrong" can
            // be told apart from "left empty".
            Assert.True(text.HasValue);
        }

        [Fact]
        public void ValuesOutsideTheBoundsAreWarningsWithTheNumberKept()
        {
            var below = ValidationHelper.Double("3", 4, 10);
            Assert.Equal(ValidationStatus.Warning, below.Status);
            Assert.Equal(3, below.Result);

            Assert.Equal(ValidationStatus.Warning, ValidationHelper.Double("11", 4, 10).Status);
            Assert.Equal(ValidationStatus.Ok, ValidationHelper.Double("10", 4, 10).Status);
            // Bounds are inclusive by default; excludeMax or excludeMin turns the bound itself
            // into a warning, as 10 and 4 show.
            Assert.Equal(ValidationStatus.Warning, ValidationHelper.Double("10", 4, 10, excludeMax: true).Status);
            Assert.Equal(ValidationStatus.Warning, ValidationHelper.Int("4", 4, excludeMin: true).Status);
        }

        [Fact]
        public void IntRejectsFractions()
        {
            // Int does not round: 2.5 is an Error, not 2 or 3.
            Assert.Equal(ValidationStatus.Error, ValidationHelper.Int("2.5").Status);
            Assert.Equal(7, ValidationHelper.Int("7", 1, 10).Result);
        }

        [Fact]
        public void MissingAnalysisValueIsNeitherBelowNorAboveAnyBound()
        {
            Assert.True(new AnalysisValue<double>("4").Less(5));
            Assert.True(new AnalysisValue<double>("4").GreaterOrEq(4));
            // Blank, dash and text all make every comparison false, so a missing value never
            // counts as out of range on either side.
            foreach (var missing in new[] { "", " - ", "abc" })
            {
                Assert.False(new AnalysisValue<double>(missing).Less(5));
                Assert.False(new AnalysisValue<double>(missing).Greater(-5));
            }
            // A number too large for int does not parse, so it behaves as missing and is not
            // greater than 5.
            Assert.False(new AnalysisValue<int>("99999999999").Greater(5));
        }
    }
}
