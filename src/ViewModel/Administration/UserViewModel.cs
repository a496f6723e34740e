/*
 * One editable user row. ChangePasswordCommand opens a dialog and stores the SHA-512 result of the
 * entered text in Password. IsValid requires all three name parts, a login of at least 3
 * characters and a password string of at least 8.
 */
using Core.Helpers;
using Dal.Entities.Interfaces;
using Dal.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows.Input;
using WinUI.Models.EntityData;
using WinUI.Windows;

namespace WinUI.ViewModel.Administration
{
    public sealed class UserViewModel : ViewModelBase, IValidatable, IModelBase
    {
        #region Constructors

        public UserViewModel()
        {
            this.ChangePasswordCommand = new RelayCommand(this.ChangePasswordExecute);
        }

        #endregion

        #region Public Properties

        public Guid AffiliateId { get; set; }

        public ICommand ChangePasswordCommand { get; set; }

        public string FirstName { get; set; }

        public Guid Id { get; set; }

        public string LastName { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string Patronymic { get; set; }

        public Role Role { get; set; }

        #endregion

        #region Public Methods And Operators 

    /// <summary>
    /// Example: a login of "ab" fails, "abc" passes; whitespace-only values fail before the length
    /// checks.
    /// </summary>
    public bool IsValid() => 
    !string.IsNullOrWhiteSpace(this.FirstName) && 
    !string.IsNullOrWhiteSpace(this.LastName) && 
    !string.IsNullOrWhiteSpace(this.Patronymic) && 
    !string.IsNullOrWhiteSpace(this.Login) && 
    this.Login.Length >= 3 && 
    !string.IsNullOrWhiteSpace(this.Password) && 
    this.Password.Length >= 8;

        #endregion

        #region Methods

        private void ChangePasswordExecute()
        {
            var window = new ChangePasswordWindow();
            window.ShowDialog();
            // A blank entry or a closed dialog leaves Password unchanged.
            if (!string.IsNullOrWhiteSpace(window.Password))
                this.Password = EncryptionHelper.EncryptSha512(window.Password);
        }

        #endregion
    }
}
