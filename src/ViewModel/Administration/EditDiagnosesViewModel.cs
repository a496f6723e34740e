/*
 * Plugs diagnoses into the generic list editor: all of them are loaded from the server, new rows
 * are blank models, and removal and bulk save go to the server's diagnosis calls.
 */
using System.Collections.Generic;
using WinUI.Communication;
using WinUI.Models.EntityData;

namespace WinUI.ViewModel.Administration
{
    public sealed class EditDiagnosesViewModel : EditModelViewModelBase<DiagnosisModel>
    {
        #region Protected Properties        

        protected override IEnumerable<DiagnosisModel> GetAllModels => ServerConnector.GetAllDiagnoses();

        protected override string RemoveEntityQuestionText => "Вы уверены, что хотите удалить выбранный диагноз?";

        protected override string SaveModelInfoText => "Информация о диагнозах успешно обновлена";

        #endregion

        #region Protected Methods        

        /// <summary>
        /// A blank model keeps the default Id, so removing it before saving never reaches the
        /// server.
        /// </summary>
        protected override DiagnosisModel CreateNewDefaultModel() => new DiagnosisModel();

        protected override void RemoveModel(DiagnosisModel model) => ServerConnector.RemoveDiagnosis(model.Id);

        protected override void UpdateModel(List<DiagnosisModel> models) => ServerConnector.UpdateDiagnoses(models);

        #endregion
    }
}
