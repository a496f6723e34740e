/*
 * One analysis of a patient as the grids and the editor show it. FromModel picks the results view
 * model by the analysis type, reading it from the XML stored in the model when there is any. The
 * save command validates the results, stores them with the conclusion and note, and hands the
 * server's answer to the main window, which prints or mails a completed research.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Core.Extensions;
using Dal.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Ninject;
using Reports.ReportGenerator;
using WinUI.Communication;
using WinUI.Models.EntityData;
using WinUI.Utils;
using WinUI.ViewModel.Common;

namespace WinUI.Analyses
{
    /// <summary>
    /// Wraps an AnalysisModel for display and editing. The results editor is a separate
    /// ValidatableViewModel chosen by type, and edits to the conclusion and note stay here until
    /// saving copies them into Model.
    /// </summary>
    public sealed class AnalysisViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Maps each of the twelve AnalysisType values to a results class. The four qualitative
        /// kinds share QualitativeResultViewModel and the five free-text kinds share
        /// TextResultViewModel. The same type reads the Results XML in FromModel and writes it in
        /// SaveExecute.
        /// </summary>
        private static readonly Dictionary<AnalysisType, Type> ResultsTypes = new Dictionary<AnalysisType, Type>
        {
            { AnalysisType.Spermogramma, typeof(SpermogrammaViewModel) },
            { AnalysisType.Hiv, typeof(QualitativeResultViewModel) },
            { AnalysisType.Tpha, typeof(QualitativeResultViewModel) },
            { AnalysisType.Rw, typeof(QualitativeResultViewModel) },
            { AnalysisType.Rpr, typeof(QualitativeResultViewModel) },
            { AnalysisType.Tsh, typeof(TshViewModel) },
            { AnalysisType.Pssa, typeof(PssaViewModel) },
            { AnalysisType.Main, typeof(TextResultViewModel) },
            { AnalysisType.Additional, typeof(TextResultViewModel) },
            { AnalysisType.Urinalysis, typeof(TextResultViewModel) },
            { AnalysisType.Coprogram, typeof(TextResultViewModel) },
            { AnalysisType.General, typeof(TextResultViewModel) }
        };

        private string conclusion;

        /// <summary>
        /// Selection flag kept only in the view model; it is never copied to Model.
        /// </summary>
        private bool isChosen;

        private bool isPrinted;

        private DateTime? lastTimeSent;

        private string note;

        #endregion

        #region Constructors

        /// <summary>
        /// Copies the conclusion, note, print flag and send time from the model, so later edits
        /// notify bindings without touching Model. In this class only SaveExecute writes Conclusion
        /// and Note back.
        /// </summary>
        private AnalysisViewModel(AnalysisModel model, ValidatableViewModel resultsViewModel)
        {
            Model = model;
            ResultsViewModel = resultsViewModel;
            conclusion = model.Conclusion;
            note = model.Note;
            isPrinted = model.IsPrinted;
            lastTimeSent = model.LastTimeSent;
            SaveCommand = new RelayCommand<object>(SaveExecute);
        }

        #endregion

        #region Public Properties

        public string Conclusion
        {
            get => conclusion;
            set => Set(ref conclusion, value);
        }

        public bool IsChosen
        {
            get => isChosen;
            set => Set(ref isChosen, value);
        }

        /// <summary>
        /// Has no setter because it reads Model directly, so SaveExecute raises its change
        /// notification by hand after updating Model.IsFinished.
        /// </summary>
        public bool IsFinished => Model.IsFinished;

        public bool IsPrinted
        {
            get => isPrinted;
            set => Set(ref isPrinted, value);
        }

        public DateTime? LastTimeSent
        {
            get => lastTimeSent;
            set => Set(ref lastTimeSent, value);
        }

        public AnalysisModel Model { get; }

        /// <summary>
        /// A price list item's name wins; without one the type's description is used, so Tsh gives
        /// ТТГ.
        /// </summary>
        public string Name => Model.PriceListItem?.Name ?? Model.Type.GetDescription();

        public string Note
        {
            get => note;
            set => Set(ref note, value);
        }

        /// <summary>
        /// The results' properties that carry a [Description] label, in declaration order.
        /// </summary>
        public IEnumerable<PropertyInfo> ResultProperties =>
            ResultsViewModel.GetType().GetProperties().Where(x => x.IsDefined(typeof(DescriptionAttribute)));

        public ValidatableViewModel ResultsViewModel { get; }

        public ICommand SaveCommand { get; }

        #endregion

        #region Public Methods

        public static AnalysisViewModel FromModel(AnalysisModel model)
        {
            // The indexer throws for a Type that is not in the map. Empty or whitespace Results
            // give a fresh instance from the parameterless constructor; otherwise the XML must
            // match the serializer of that type.
            var type = ResultsTypes[model.Type];
            var results = string.IsNullOrWhiteSpace(model.Results)
                ? (ValidatableViewModel)Activator.CreateInstance(type)
                : (ValidatableViewModel)new XmlSerializer(type).Deserialize(new StringReader(model.Results));
            var analysis = new AnalysisViewModel(model, results);
            // AfterInit is called only after the constructor has run, so the results receive a
            // fully built analysis.
            results.AfterInit(analysis);
            return analysis;
        }

        /// <summary>
        /// The report text; a blank has the same labels with empty values and no conclusion.
        /// </summary>
        public string CreateReport(bool blank)
        {
            // Fetches the patient from the server on every call. The name comes from
            // PatientModel.ToString and the date is the research's creation date, so
            // Model.Research must be set.
            var patient = ServerConnector.GetPatientById(Model.Research.PatientId);
            // Each labelled property value is cast to string, so result properties must be
            // strings; a null value stays null.
            var results = ResultProperties.Select(x => new KeyValuePair<string, string>(
                x.GetCustomAttribute<DescriptionAttribute>().Description,
                blank ? string.Empty : (string)x.GetValue(ResultsViewModel)));
            // A blank still passes Note, so it clears only the values and the conclusion.
            return App.Kernel.Get<IReportGenerator>().CreateAnalysisReport(patient.ToString(), Name,
                Model.Research.CreationDate, results, blank ? string.Empty : Conclusion, Note);
        }

        /// <summary>
        /// Prints the blank whether or not the analysis is finished.
        /// </summary>
        public void CreateBlankAndPrint() => Printing.Print(Name, CreateReport(true));

        /// <summary>
        /// An unfinished analysis is not printed and stops being chosen.
        /// </summary>
        public void CreateReportAndPrint()
        {
            if (!IsFinished)
            {
                IsChosen = false;
                return;
            }
            Printing.Print(Name, CreateReport(false));
        }

        #endregion

        #region Methods

        private void SaveExecute(object window)
        {
            // ForceValidate rebuilds the suggestion of an unfinished analysis; keep what the editor shows.
            var shownConclusion = Conclusion;
            // The checks then run in order: invalid fields stop with a warning, out-of-range
            // values need a yes from the user, and ValidateBeforeSave can still cancel the save.
            var warnings = ResultsViewModel.ForceValidate();
            Conclusion = shownConclusion;
            if (!ResultsViewModel.IsValid)
            {
                PopupMessageManager.Warning("Некоторые поля заполнены неверно");
                return;
            }
            if (warnings.Any() && !PopupMessageManager.Question("Некоторые значения вне нормы. Сохранить?"))
                return;
            if (!ResultsViewModel.ValidateBeforeSave())
                return;

            // Serializes with the runtime type, which is the type FromModel uses for this analysis
            // type, so the XML reads back.
            var writer = new StringWriter();
            new XmlSerializer(ResultsViewModel.GetType()).Serialize(writer, ResultsViewModel);
            Model.Results = writer.ToString();
            Model.Conclusion = Conclusion;
            Model.Note = Note;
            // IsFinished is the negation of HasNulls, so a save with HasNulls true still stores
            // the results but leaves the analysis unfinished.
            Model.IsFinished = !ResultsViewModel.HasNulls;
            var response = ServerConnector.AddOrUpdateAnalysis(Model);
            RaisePropertyChanged(() => IsFinished);

            (window as Window)?.Close();
            // The window closes before the research is processed; a command parameter that is not
            // a Window is skipped, and processing still happens.
            App.TheMainWindow.ProcessResearch(response);
        }

        #endregion
    }
}
