/*
 * Generic list editor for administration screens. The constructor loads every model through
 * GetAllModels into Items and wires the add, remove and save commands. Subclasses supply the
 * loading, the default new model, server removal, bulk update and the message texts. Adding only
 * appends locally. Removing asks first, then drops the selected row and calls the server only for
 * rows that already have an Id. Saving sends the whole list and shows a confirmation.
 */
using Dal.Entities.Interfaces;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WinUI.Models.EntityData;
using WinUI.Utils;

namespace WinUI.ViewModel.Administration
{
    public abstract class EditModelViewModelBase<TModel> : ViewModelBase
        where TModel : IModelBase, IValidatable
    {
        #region Constructors

        protected EditModelViewModelBase()
        {
            // GetAllModels is read here, before any derived constructor body runs, so it must not
            // rely on state that a derived constructor sets.
            Items = new ObservableCollection<TModel>(GetAllModels);

            SaveCommand = new RelayCommand(SaveExecute, CanSaveExecute);
            AddCommand = new RelayCommand(AddExecute, CanAddExecute);
            RemoveCommand = new RelayCommand(RemoveExecute, CanRemoveExecute);
        }

        #endregion

        #region Public Properties

        public ICommand AddCommand { get; set; }

        public ObservableCollection<TModel> Items { get; set; }

        public ICommand RemoveCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        public int SelectedItemIndex { get; set; }

        #endregion

        #region Protected Properties

        protected abstract IEnumerable<TModel> GetAllModels { get; }

        protected abstract string RemoveEntityQuestionText { get; }

        protected abstract string SaveModelInfoText { get; }

        #endregion

        #region Protected Methods

        protected abstract TModel CreateNewDefaultModel();

        protected abstract void RemoveModel(TModel model);

        protected abstract void UpdateModel(List<TModel> models);

        /// <summary>
        /// Every row must pass its own IsValid; an empty list can always be saved.
        /// </summary>
        protected virtual bool CanSaveExecute() => Items.All(x => x.IsValid());

        #endregion

        #region Methods

        private void AddExecute()
        {
            Items.Add(CreateNewDefaultModel());
        }

        protected virtual bool CanAddExecute() => true;

        /// <summary>
        /// An index of -1 means nothing is selected.
        /// </summary>
        protected virtual bool CanRemoveExecute() => SelectedItemIndex >= 0;

        private void RemoveExecute()
        {
            if (!PopupMessageManager.Question(RemoveEntityQuestionText))
                return;
            var model = Items[SelectedItemIndex];
            Items.Remove(model);
            // A row added but never saved still has the default Id, so it is only dropped locally.
            if (model.Id != default)
                RemoveModel(model);
        }

        private void SaveExecute()
        {
            // All rows are sent, changed or not, and the server call receives them as one list.
            UpdateModel(Items.ToList());
            PopupMessageManager.Info(SaveModelInfoText);
        }

        #endregion
    }
}
