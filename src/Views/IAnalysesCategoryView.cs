/*
 * Lets a caller add an analysis to a category tab.
 */
using WinUI.Analyses;

namespace WinUI.Views
{
    public interface IAnalysesCategoryView
    {
        void AddAnalysis(AnalysisViewModel analysis);
    }
}
