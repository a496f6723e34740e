/*
 * The grid of one tab of the main window: the open patient's analyses of the tab's types. An
 * analysis opens in the editor; removing one asks first and then refreshes the main window.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Dal.Enums;
using WinUI.Analyses;
using WinUI.Communication;
using WinUI.Utils;
using WinUI.ViewModel;
using WinUI.Windows;

namespace WinUI.Views
{
    public partial class AnalysesCategoryView : IAnalysesCategoryView
    {
        /// <summary>
        /// A filtered copy made at construction; AddAnalysis changes only this copy, and later
        /// changes to patient.Analyses do not reach it.
        /// </summary>
        private readonly ObservableCollection<AnalysisViewModel> analyses;

        /// <summary>
        /// Each subclass fixes its types; the three sets share none, so an analysis shows on at
        /// most one of these tabs.
        /// </summary>
        protected AnalysesCategoryView(PatientViewModel patient, params AnalysisType[] types)
        {
            InitializeComponent();
            analyses = new ObservableCollection<AnalysisViewModel>(patient.Analyses.Where(x => types.Contains(x.Model.Type)));
            GridAnalyses.ItemsSource = analyses;
        }

        /// <summary>
        /// Null when no row, or a row that is not an AnalysisViewModel, is selected; both click
        /// handlers return early then.
        /// </summary>
        private AnalysisViewModel SelectedAnalysis => GridAnalyses.SelectedItem as AnalysisViewModel;

        /// <summary>
        /// A new analysis goes on top, as the newest research is listed first.
        /// </summary>
        public void AddAnalysis(AnalysisViewModel analysis) => analyses.Insert(0, analysis);

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedAnalysis == null)
                return;
            // The selected analysis itself becomes the editor's DataContext, and ShowDialog blocks
            // until the editor closes.
            new EditAnalysisWindow { DataContext = SelectedAnalysis, Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            // Read once so the same object is confirmed, removed on the server and handed to the
            // main window.
            var analysis = SelectedAnalysis;
            if (analysis == null || !PopupMessageManager.Question("Вы уверены, что хотите удалить выбранный анализ?"))
                return;
            // Runs before the main window call, so if it throws, the row stays.
            ServerConnector.RemoveAnalysis(analysis.Model.Id);
            // Nothing here removes the row from this view's collection; that is left to the main
            // window call.
            App.TheMainWindow.RemoveAnalysis(analysis);
        }
    }

    public sealed class AnalysisMainView : AnalysesCategoryView
    {
        public AnalysisMainView(PatientViewModel patient)
            : base(patient, AnalysisType.Hiv, AnalysisType.Main, AnalysisType.Spermogramma)
        {
        }
    }

    public sealed class AnalysisAdditionalView : AnalysesCategoryView
    {
        public AnalysisAdditionalView(PatientViewModel patient)
            : base(patient, AnalysisType.Additional, AnalysisType.Tpha, AnalysisType.Tsh, AnalysisType.Rw, AnalysisType.General)
        {
        }
    }

    public sealed class AnalysisRareView : AnalysesCategoryView
    {
        public AnalysisRareView(PatientViewModel patient)
            : base(patient, AnalysisType.Rpr, AnalysisType.Urinalysis, AnalysisType.Coprogram, AnalysisType.Pssa)
        {
        }
    }
}
