/*
 * Plugs doctors into the generic list editor: all of them are loaded from the server, new rows are
 * blank models, and removal and bulk save use the server's doctor calls.
 */
using System.Collections.Generic;
using WinUI.Communication;
using WinUI.Models.EntityData;

namespace WinUI.ViewModel.Administration
{
    public sealed class EditDoctorsViewModel : EditModelViewModelBase<DoctorModel>
    {
        #region Protected Properties

        protected override IEnumerable<DoctorModel> GetAllModels => ServerConnector.GetAllDoctors();

        protected override string RemoveEntityQuestionText => "Вы уверены, что хотите удалить выбранного доктора?";

        protected override string SaveModelInfoText => "Информация о докторах успешно обновлена";

        #endregion

        #region Protected Methods

        /// <summary>
        /// A blank model keeps the default Id, so removing it before saving stays local.
        /// </summary>
        protected override DoctorModel CreateNewDefaultModel() => new DoctorModel();

        protected override void RemoveModel(DoctorModel model) => ServerConnector.RemoveDoctor(model.Id);

        protected override void UpdateModel(List<DoctorModel> models) => ServerConnector.UpdateDoctors(models);

        #endregion
    }
}
