/*
 * The patient being searched for, created or edited in the main window, with the analyses loaded
 * for it. An Id of Guid.Empty means the patient is not stored yet.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using WinUI.Analyses;
using WinUI.Models.EntityData;
using WinUI.Utils;

namespace WinUI.ViewModel
{
    public sealed class PatientViewModel : ViewModelBase
    {
        #region Public Properties

        public ObservableCollection<AnalysisViewModel> Analyses { get; set; } = new ObservableCollection<AnalysisViewModel>();

        public DateTime? BirthDate { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// True when no search field is filled.
        /// </summary>
        public bool IsEmpty => string.IsNullOrWhiteSpace(LastName) && string.IsNullOrWhiteSpace(FirstName)
            && string.IsNullOrWhiteSpace(Patronymic) && BirthDate == null
            && string.IsNullOrWhiteSpace(Phone) && string.IsNullOrWhiteSpace(Email);

        public string LastName { get; set; }

        public PatientModel Model => ToModel();

        public string Patronymic { get; set; }

        public string Phone { get; set; }

        #endregion

        #region Public Methods

        public static PatientViewModel FromListItemModel(PatientListItemViewModel item) => new PatientViewModel
        {
            Id = item.Patient.Id,
            LastName = item.Patient.LastName,
            FirstName = item.Patient.FirstName,
            Patronymic = item.Patient.Patronymic,
            BirthDate = item.Patient.BirthDate,
            Phone = item.Patient.Phone,
            Email = item.Patient.Email
        };

        public PatientModel ToModel() => new PatientModel
        {
            Id = Id,
            LastName = LastName,
            FirstName = FirstName,
            Patronymic = Patronymic,
            BirthDate = BirthDate,
            Phone = Phone,
            Email = Email
        };

        public override string ToString() => ToModel().ToString();

        /// <summary>
        /// Last name, first name and birth date are required; a warning names what is missing.
        /// </summary>
        public bool Validate()
        {
            if (!string.IsNullOrWhiteSpace(LastName) && !string.IsNullOrWhiteSpace(FirstName) && BirthDate != null)
                return true;
            PopupMessageManager.Warning("Заполните фамилию, имя и дату рождения пациента");
            return false;
        }

        #endregion
    }
}
