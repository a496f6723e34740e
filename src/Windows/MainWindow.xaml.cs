/*
 * Drives the main workspace, where a user searches for, creates or edits a patient and then adds,
 * prints, emails and saves that patient's analyses through ServerConnector. Every search, grid
 * selection, clear or admin return replaces patientViewModel, and UpdateDataContexts then reloads
 * its analyses from the server and rebuilds the three category tab views and the adding form
 * around it. New analyses are saved first and then routed to a tab through analysesTabsMap.
 * Printing and emailing act on analyses flagged IsChosen, and SaveChosenAnalyses must run
 * afterwards, because it clears those flags and writes each model back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Contracts.Responses;
using Core.Extensions;
using Dal.Enums;
using WinUI.Analyses;
using WinUI.Communication;
using WinUI.Models.EntityData;
using WinUI.Utils;
using WinUI.ViewModel;
using WinUI.ViewModel.Administration;
using WinUI.Views;

namespace WinUI.Windows
{
    public partial class MainWindow
    {
        /// <summary>
        /// Routes each analysis type to the tab whose view lists it, and several types share one
        /// tab. A type missing here throws KeyNotFoundException when BtnAddAnalyses_Click adds an
        /// analysis of that type.
        /// </summary>
        private readonly Dictionary<AnalysisType, TabItem> analysesTabsMap;

        /// <summary>
        /// Backs the adding form in GroupAnalyses; it is rebuilt for the current patient after
        /// every add and in UpdateDataContexts, which drops any chosen analyses and date.
        /// </summary>
        private AnalysisAddingViewModel analysisAddingViewModel;
        /// <summary>
        /// The patient on screen; it is replaced rather than edited, so views built from an older
        /// instance stay stale until UpdateDataContexts rebuilds them.
        /// </summary>
        private PatientViewModel patientViewModel;

        public MainWindow()
        {
            InitializeComponent();
            patientViewModel = new PatientViewModel();
            // The map holds the TabItem objects rather than their content, so it stays valid after
            // UpdateDataContexts swaps new views into those tabs.
            analysesTabsMap = new Dictionary<AnalysisType, TabItem>
            {
                { AnalysisType.Hiv, AnalysesMain },
                { AnalysisType.Main, AnalysesMain },
                { AnalysisType.Spermogramma, AnalysesMain },
                { AnalysisType.Additional, AnalysesAdditional },
                { AnalysisType.Tpha, AnalysesAdditional },
                { AnalysisType.Tsh, AnalysesAdditional },
                { AnalysisType.Rw, AnalysesAdditional },
                { AnalysisType.General, AnalysesAdditional },
                { AnalysisType.Rpr, AnalysesRare },
                { AnalysisType.Urinalysis, AnalysesRare },
                { AnalysisType.Coprogram, AnalysesRare },
                { AnalysisType.Pssa, AnalysesRare }
            };
        }

        /// <summary>
        /// Handles a finished-analysis notice: marks the listed analyses of the current patient as
        /// chosen, optionally emails and prints them, then saves and unchecks them. Ids that match
        /// none of patientViewModel.Analyses are skipped.
        /// </summary>
        public void ProcessResearch(AnalysisFinishedResponse response)
        {
            if (response.IsEmpty)
            {
                return;
            }
            foreach (AnalysisViewModel analysis in patientViewModel.Analyses.Where(x => response.AnalysisIds.Contains(x.Model.Id)))
            {
                analysis.IsChosen = true;
            }
            if (response.IsAutoEmail)
            {
                // false marks the send as automatic, so SendEmailExecute leaves out analyses whose
                // model is free.
                SendEmailExecute(false);
                PopupMessageManager.Info("Сработала автоматическая отправка результатов анализов");
            }
            if (response.IsAutoPrint)
            {
                PrintExecute();
            }
            // Comes last so that the email and print steps still see the chosen flags before they
            // are cleared.
            SaveChosenAnalyses();
        }

        /// <summary>
        /// The given model is not used; rerunning the search reloads the analyses from the server
        /// when exactly one patient matches.
        /// </summary>
        public void RemoveAnalysis(AnalysisViewModel model)
        {
            BtnSearch_Click(null, null);
        }

        /// <summary>
        /// Only spermogramma analyses are handled. If the Kruger criteria were used, a fixed note
        /// is copied onto both the view model and the model and saved before a blank form is
        /// printed. Other types pass through untouched.
        /// </summary>
        private static void ProcessSpermogramma(AnalysisViewModel model)
        {
            if (model.Model.Type == AnalysisType.Spermogramma)
            {
                if (model.ResultsViewModel.IsSpermogrammaByKruger)
                {
                    model.Note = "Морфология сперматозоидов просчитана по строгим критериям Крюгера.";
                    model.Model.Note = model.Note;
                    ServerConnector.AddOrUpdateAnalysis(model.Model);
                }
                model.CreateBlankAndPrint();
            }
        }

        private void BtnAddAnalyses_Click(object sender, RoutedEventArgs e)
        {
            // The research is saved first, and CreateAnalysisModel then copies researchModel.Id
            // into each chosen analysis.
            var researchModel = analysisAddingViewModel.ToModel();
            researchModel.PatientId = patientViewModel.Id;

            ServerConnector.AddOrUpdateResearch(researchModel);

            foreach (var analysis in analysisAddingViewModel.GetChosenAnalyses())
            {
                var analysisViewModel = CreateAnalysisModel(analysis, researchModel);

                ProcessSpermogramma(analysisViewModel);

                patientViewModel.Analyses.Add(analysisViewModel);
                ((IAnalysesCategoryView)analysesTabsMap[analysisViewModel.Model.Type].Content).AddAnalysis(analysisViewModel);
            }
            
            // A fresh form clears the choices for the next entry, and the picker is hidden to
            // match its empty date.
            analysisAddingViewModel = new AnalysisAddingViewModel(patientViewModel);
            GroupAnalyses.DataContext = analysisAddingViewModel;

            AnalysisDatePicker.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Ctrl+D, while the analyses group is visible, toggles a date picker. Showing it caps the
        /// selectable date at today and fills an empty date with today; hiding it clears the date.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.D && Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && GroupAnalyses.Visibility == Visibility.Visible)
            {
                bool toggleVisible = AnalysisDatePicker.Visibility != Visibility.Visible;
                AnalysisDatePicker.Visibility = toggleVisible ? Visibility.Visible : Visibility.Collapsed;
                if (toggleVisible)
                {
                    AnalysisDatePicker.DisplayDateEnd = DateTime.Today;
                    if (!analysisAddingViewModel.AnalysisDate.HasValue)
                    {
                        analysisAddingViewModel.AnalysisDate = DateTime.Today;
                    }
                }
                else
                {
                    analysisAddingViewModel.AnalysisDate = null;
                }
                // Marking the key handled stops Ctrl+D from reaching the focused control.
                e.Handled = true;
            }
        }

        /// <summary>
        /// When the admin dialog closes, the current patient is discarded and the load routine
        /// reruns, which refreshes the executor list and the button visibility.
        /// </summary>
        private void BtnAdmin_Click(object sender, RoutedEventArgs e)
        {
            new AdminWindow().ShowDialog();

            patientViewModel = new PatientViewModel();
            Window_Loaded(null, null);
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            GroupPatients.Visibility = Visibility.Visible;
            GroupAnalyses.Visibility = Visibility.Collapsed;
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            patientViewModel = new PatientViewModel();
            // An empty patient has Guid.Empty, so UpdateDataContexts returns to the empty patient
            // list.
            UpdateDataContexts();
        }

        /// <summary>
        /// Validation and a confirmation both have to pass before the patient is saved.
        /// </summary>
        private void BtnCreate_Click(object sender, RoutedEventArgs e)
        {
            if (!patientViewModel.Validate())
            {
                return;
            }
            if (!PopupMessageManager.Question("Вы уверены, что персональные данные введены верно?"))
            {
                return;
            }
            var patientModel = ServerConnector.AddOrUpdatePatient(patientViewModel.ToModel());

            // The id returned by the server is needed, because UpdateDataContexts treats
            // Guid.Empty as no patient and would not load any analyses.
            patientViewModel.Id = patientModel.Id;
            UpdateDataContexts();
            PopupMessageManager.Info($"Новый пациент {patientViewModel} успешно создан!");

            GroupAnalyses.Visibility = Visibility.Visible;
            GroupPatients.Visibility = Visibility.Collapsed;
            // Stays off until a later search that finds nobody enables it again for non-Registry
            // roles.
            BtnCreate.IsEnabled = false;
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            new LoginWindow().Show();
            Close();
        }

        private void BtnPrintJournal_Click(object sender, RoutedEventArgs e)
        {
            // The answer to the question picks the shift: yes prints the first shift's journal, no
            // prints the second.
            Printing.PrintTodayJournal(PopupMessageManager.Question("Распечатать журнал за 1-ю смену? Иначе будет распечатан за 2-ю"));
        }

        private void BtnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Print first, so that SaveChosenAnalyses saves the printed flags PrintExecute has
            // just set.
            PrintExecute();
            SaveChosenAnalyses();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!patientViewModel.Validate())
            {
                return;
            }
            if (!PopupMessageManager.Question("Вы уверены, что персональные данные введены верно?"))
            {
                return;
            }
            // Unlike BtnCreate_Click, the returned model is not needed, since BtnSave is enabled
            // only for a patient that already has an id.
            ServerConnector.AddOrUpdatePatient(patientViewModel.ToModel());

            UpdateDataContexts();
            PopupMessageManager.Info($"Персональные данные пациента успешно сохранены");
        }

        /// <summary>
        /// Searches with the fields typed into the current patient. One match opens that patient's
        /// analyses directly, several are listed in GridPatients, and none shows a message and
        /// enables Create for non-Registry roles. Create and the actions are disabled at the start,
        /// and only UpdateDataContexts enables the actions again.
        /// </summary>
        private async void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            BtnCreate.IsEnabled = false;
            GroupActions.IsEnabled = false;
            // Returning here leaves both Create and the actions disabled.
            if (patientViewModel.IsEmpty)
            {
                PopupMessageManager.Info("Все поля пусты");
                return;
            }
            SearchBar.Visibility = Visibility.Visible;
            // Task.Run keeps the window responsive during the server call, and the await resumes
            // on the UI thread, so the controls can be changed afterwards.
            var results = await Task.Run(() => ServerConnector.SearchPatients(patientViewModel));
            SearchBar.Visibility = Visibility.Hidden;

            if (results.Any())
            {
                if (results.Count == 1)
                {
                    GroupAnalyses.Visibility = Visibility.Visible;
                    GroupPatients.Visibility = Visibility.Collapsed;
                    // Replaced before UpdateDataContexts, so that the found patient's analyses are
                    // the ones loaded.
                    patientViewModel = PatientViewModel.FromListItemModel(results[0]);
                    UpdateDataContexts();
                }
                else
                {
                    GroupAnalyses.Visibility = Visibility.Collapsed;
                    GroupPatients.Visibility = Visibility.Visible;
                    GridPatients.ItemsSource = results;
                }
            }
            else
            {
                GroupPatients.Visibility = Visibility.Visible;
                GroupAnalyses.Visibility = Visibility.Collapsed;
                PopupMessageManager.Info("Не найдено ни одного пациента, удовлетворяющего запросу");

                if (App.CurrentUser.Role != Role.Registry)
                {
                    BtnCreate.IsEnabled = true;
                }
            }
        }

        private void BtnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            // true sends every chosen analysis, free ones included.
            SendEmailExecute(true);
            SaveChosenAnalyses();
        }

        private void BtnSuperAdmin_Click(object sender, RoutedEventArgs e)
        {
            new SuperAdminWindow().ShowDialog();
        }

        /// <summary>
        /// Links the analysis to its research by id and saves it, and only then attaches the
        /// research object for display.
        /// </summary>
        private AnalysisViewModel CreateAnalysisModel(AnalysisModel analysis, ResearchModel researchModel)
        {
            analysis.ResearchId = researchModel.Id;
            ServerConnector.AddOrUpdateAnalysis(analysis);
            analysis.Research = researchModel;
            return AnalysisViewModel.FromModel(analysis);
        }

        private List<AnalysisViewModel> GetChosenAnalyses()
        {
            // Returns a snapshot list, so later flag changes do not alter the set being processed.
            return patientViewModel.Analyses.Where(x => x.IsChosen).ToList();
        }

        private void GoToPatient_OnClick(object sender, RoutedEventArgs e)
        {
            // Uses the grid row that is selected when the click happens.
            var patientListItemModel = (PatientListItemViewModel) GridPatients.SelectedValue;
            patientViewModel = PatientViewModel.FromListItemModel(patientListItemModel);
            
            UpdateDataContexts();
            GroupAnalyses.Visibility = Visibility.Visible;
            GroupPatients.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Prints a report for each chosen analysis and marks it printed in both the model and the
        /// view model. Nothing is saved here, so callers follow with SaveChosenAnalyses.
        /// </summary>
        private void PrintExecute()
        {
            var analysesToPrint = GetChosenAnalyses();
            analysesToPrint.Where(x => x.IsChosen).ToList().ForEach(x => x.CreateReportAndPrint());

            foreach (var analysis in analysesToPrint.Where(x => x.IsChosen))
            {
                analysis.Model.IsPrinted = true;
                analysis.IsPrinted = true;
            }
        }

        /// <summary>
        /// Works on the patient selected in the grid, not on patientViewModel. It fetches that
        /// patient's analyses, prints the finished, unprinted ones, and saves each one at once,
        /// since they are not in the chosen set.
        /// </summary>
        private void PrintUnprinted_OnClick(object sender, RoutedEventArgs e)
        {
            var patient = (PatientListItemViewModel) GridPatients.SelectedValue;
            var toPrint = ServerConnector.GetAnalysesByPatientId(patient.Patient.Id)
                                    .Select(AnalysisViewModel.FromModel)
                                    .Where(x => x.IsFinished && !x.IsPrinted)
                                    .ToList();
            toPrint.ForEach(x => x.CreateReportAndPrint());

            foreach (var analysis in toPrint)
            {
                analysis.Model.IsPrinted = true;
                analysis.IsPrinted = true;
                ServerConnector.AddOrUpdateAnalysis(analysis.Model);
            }
            patient.UnprintAnalysisCount = patient.UndoneAnalysisCount;
        }

        /// <summary>
        /// Unchecks each chosen analysis and writes its model back, which saves any printed flag or
        /// send time that was set just before.
        /// </summary>
        private void SaveChosenAnalyses()
        {
            foreach (var analysis in GetChosenAnalyses())
            {
                analysis.IsChosen = false;
                ServerConnector.AddOrUpdateAnalysis(analysis.Model);
            }
        }

        private void SendEmailExecute(bool manual)
        {
            // A free analysis is included when manual is true and left out on an automatic send.
            var chosenAnalyses = GetChosenAnalyses().Where(x => manual || !x.Model.IsFree).ToArray();
            Emailing.SendEmail(chosenAnalyses, patientViewModel.Model);
            foreach (var analysis in chosenAnalyses.Where(x => x.IsChosen))
            {
                analysis.Model.LastTimeSent = DateTime.Now;
                analysis.LastTimeSent = DateTime.Now;
            }
        }

        /// <summary>
        /// Emails the finished, never-sent analyses of the patient selected in the grid; only those
        /// flagged IsChosen get a send time and are saved.
        /// </summary>
        private void SendUnemailed_Click(object sender, RoutedEventArgs e)
        {
            var patient = (PatientListItemViewModel)GridPatients.SelectedValue;
            var toSend = ServerConnector.GetAnalysesByPatientId(patient.Patient.Id)
                                        .Select(AnalysisViewModel.FromModel)
                                        .Where(x => x.IsFinished && !x.LastTimeSent.HasValue)
                                        .ToArray();
            Emailing.SendEmail(toSend, patient.Patient);

            foreach (var analysis in toSend.Where(x => x.IsChosen))
            {
                analysis.Model.LastTimeSent = DateTime.Now;
                analysis.LastTimeSent =  DateTime.Now;
                ServerConnector.AddOrUpdateAnalysis(analysis.Model);
            }
            patient.UnemailAnalysisCount = patient.UndoneAnalysisCount;
        }

        /// <summary>
        /// Rebinds the whole window to patientViewModel and rebuilds the tab views and the adding
        /// form on every call.
        /// </summary>
        private void UpdateDataContexts()
        {
            GroupPersonalData.DataContext = patientViewModel;
            // Guid.Empty means no patient, so the empty patient list is shown and the old search
            // results are cleared.
            if (patientViewModel.Id == Guid.Empty)
            {
                GroupPatients.Visibility = Visibility.Visible;
                GroupAnalyses.Visibility = Visibility.Collapsed;
                GridPatients.ItemsSource = null;
            }
            else
            {
                // Newest research first: analyses without a research date sort last through
                // DateTime.MinValue, after ones dated in any year.
                patientViewModel.Analyses = new ObservableCollection<AnalysisViewModel>(ServerConnector.GetAnalysesByPatientId(patientViewModel.Id)
                                                                                                 .Select(AnalysisViewModel.FromModel)
                                                                                                 .OrderByDescending(x => x.Model.Research?.CreationDate ?? DateTime.MinValue)
                                                                                                 .ToList());
            }
            // Save needs both the right and a patient that is already stored.
            BtnSave.IsEnabled = UserRights.CanSavePatients && patientViewModel.Id != Guid.Empty;
            AnalysesMain.Content = new AnalysisMainView(patientViewModel);
            AnalysesAdditional.Content = new AnalysisAdditionalView(patientViewModel);
            AnalysesRare.Content = new AnalysisRareView(patientViewModel);

            analysisAddingViewModel = new AnalysisAddingViewModel(patientViewModel);
            GroupAnalyses.DataContext = analysisAddingViewModel;

            GroupActions.IsEnabled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets App.TheMainWindow to this window, loads the executor list and shows the admin
            // buttons the current user's rights allow.
            App.TheMainWindow = this;
            UpdateDataContexts();
            Title = $"{App.CurrentUser.Role.GetDescription()}: {App.CurrentUser}";
            App.Executors = ServerConnector.GetAllExecutors();

            if (UserRights.IsAdmin)
            {
                BtnAdmin.Visibility = Visibility.Visible;
            }
            // A super admin sees both buttons, even without the admin flag.
            if (UserRights.IsSuperAdmin)
            {
                BtnAdmin.Visibility = Visibility.Visible;
                BtnSuperAdmin.Visibility = Visibility.Visible;
            }
        }
    }
}
