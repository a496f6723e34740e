/*
 * Edits user accounts. Users who are not super admins see neither super-admin accounts nor the
 * super-admin role among the choices. Rows are mapped from the server's user models with
 * TinyMapper. Saving maps them back, sends them, and copies each returned Id onto the row with the
 * same login, so freshly added users can later be removed on the server.
 */
using Core.Extensions;
using Dal.Enums;
using Core.Helpers;
using Nelibur.ObjectMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using WinUI.Communication;
using WinUI.Models.EntityData;
using WinUI.Utils;
using WinUI.ViewModel.Common;

namespace WinUI.ViewModel.Administration
{
    public sealed class EditUsersViewModel : EditModelViewModelBase<UserViewModel>
    {
        #region Constructors

        public EditUsersViewModel()
        {
            // Only roles that pass CheckRights are offered.
            this.Roles = Enum.GetValues(typeof(Role)).Cast<Role>().Where(CheckRights).Select(x => new ComboBoxDataViewModel<Role>
            {
                Id = x,
                Name = x.GetDescription()
            }).ToArray();
        }

        #endregion

        #region Public Properties

        public IEnumerable<ComboBoxDataViewModel<Role>> Roles { get; set; }

        #endregion

        #region Protected Properties

        /// <summary>
        /// A super admin sees everyone; others get the list without super-admin accounts.
        /// </summary>
        protected override IEnumerable<UserViewModel> GetAllModels => ServerConnector.GetAllUsers()
           .Where(x => UserRights.IsSuperAdmin || x.Role != Role.SuperAdmin)
           .Select(TinyMapper.Map<UserViewModel>);

        protected override string RemoveEntityQuestionText => "Вы уверены, что хотите удалить выбранного пользователя?";

        protected override string SaveModelInfoText => "Данные о пользователях успешно сохранены";

        #endregion

        #region Protected Methods

        /// <summary>
        /// Logins must be unique by exact string equality before saving, e.g. logins a, b, a give 2
        /// distinct against 3 rows and disable save.
        /// </summary>
        protected override bool CanSaveExecute() => this.Items.Select(x => x.Login).Distinct().Count() == this.Items.Count && base.CanSaveExecute();

        /// <summary>
        /// A new user belongs to the current branch and starts as an analyst.
        /// </summary>
        protected override UserViewModel CreateNewDefaultModel() => new UserViewModel
        {
            AffiliateId = App.CurrentAffiliateId,
            Role = Role.Analyst
        };

        protected override void RemoveModel(UserViewModel model) => ServerConnector.RemoveUser(model.Id);

        protected override void UpdateModel(List<UserViewModel> models)
        {
            var updates = ServerConnector.UpdateUsers(models.ConvertAll(TinyMapper.Map<UserModel>));
            // Rows are matched by login, which is why duplicate logins are blocked before saving.
            foreach (var update in updates)
                models.First(x => x.Login == update.Login).Id = update.Id;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Super admins may assign any role; others may assign any role except SuperAdmin.
        /// </summary>
        private static bool CheckRights(Role role)
        {
            if (UserRights.IsSuperAdmin)
                return true;
            return role != Role.SuperAdmin;
        }

        #endregion
    }
}
