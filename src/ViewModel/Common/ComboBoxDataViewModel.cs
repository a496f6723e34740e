/*
 * Pairs a key of any type with the text shown for it in a combo box list.
 */
namespace WinUI.ViewModel.Common
{
    public sealed class ComboBoxDataViewModel<T>
    {
        public T Id { get; set; }
        public string Name { get; set; }
    }
}
