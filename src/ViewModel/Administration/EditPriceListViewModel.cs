/*
 * Edits the price list of one branch. It offers every analysis type with its description and the
 * branches from the server as combo data. Setting AffiliateId reloads Items by filtering the full
 * server price list to that branch and announces the new collection. Only super admins may add or
 * remove rows, while saving follows the base rule that every row is valid.
 */
using Core.Extensions;
using Dal.Enums;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WinUI.Communication;
using WinUI.Models.EntityData;
using WinUI.Utils;
using WinUI.ViewModel.Common;

namespace WinUI.ViewModel.Administration
{
    public sealed class EditPriceListViewModel : EditModelViewModelBase<PriceListModel>
    {
        #region Fields

        private Guid affiliateId;

        #endregion

        #region Constructors

        public EditPriceListViewModel()
        {
            // Each enum value becomes an entry whose name is its description.
            this.AnalysisTypes = Enum.GetValues(typeof(AnalysisType)).Cast<AnalysisType>().Select(x => new ComboBoxDataViewModel<AnalysisType>
            {
                Id = x,
                Name = x.GetDescription()
            }).ToArray();
            this.Affiliates = ServerConnector.GetAllAffiliates().Select(x => new ComboBoxDataViewModel<Guid>
            {
                Id = x.Id,
                Name = x.Name
            }).ToArray();
            // The base constructor loaded Items while affiliateId still held its default;
            // assigning the current branch here reloads the list for that branch.
            this.AffiliateId = App.CurrentAffiliateId;
        }

        #endregion

        #region Public Properties

        public IEnumerable<ComboBoxDataViewModel<AnalysisType>> AnalysisTypes { get; set; }

        public IEnumerable<ComboBoxDataViewModel<Guid>> Affiliates { get; set; }

        public Guid AffiliateId
        {
            get => this.affiliateId;
            set
            {
                this.affiliateId = value;
                // A new collection replaces the old one rather than being cleared, so the Items
                // change must be raised for the binding to pick it up.
                this.Items = new ObservableCollection<PriceListModel>(this.GetAllModels);
                this.RaisePropertyChanged(() => this.Items);
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// The whole price list is fetched on every read and filtered on the client.
        /// </summary>
        protected override IEnumerable<PriceListModel> GetAllModels => ServerConnector.GetPriceList().Where(x => x.AffiliateId == this.AffiliateId);

        protected override string RemoveEntityQuestionText => "Вы уверены, что хотите удалить выбранную позицию прайс-листа?";

        protected override string SaveModelInfoText => "Информация о прайс-листе успешно обновлена";

        #endregion

        #region Protected Methods

        /// <summary>
        /// A new row takes the branch currently shown, so it stays inside this branch's filter
        /// after saving.
        /// </summary>
        protected override PriceListModel CreateNewDefaultModel() => new PriceListModel { AnalysisType = AnalysisType.General, Name = "Новая позиция", AffiliateId = this.AffiliateId };

        protected override void RemoveModel(PriceListModel model) => ServerConnector.RemovePriceListItem(model.Id);

        protected override void UpdateModel(List<PriceListModel> models) => ServerConnector.UpdatePriceList(models);

        /// <summary>
        /// Both checks must pass: the user must be a super admin, and the base rule must allow
        /// adding.
        /// </summary>
        protected override bool CanAddExecute() => UserRights.IsSuperAdmin && base.CanAddExecute();

        protected override bool CanRemoveExecute() => UserRights.IsSuperAdmin && base.CanRemoveExecute();

        #endregion
    }
}
