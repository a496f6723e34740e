using WinUI.Models.EntityData;

namespace WinUI.ViewModel
{
    /// <summary>
    /// A price list item offered for ordering, with how many the patient has today.
    /// </summary>
    public sealed class PriceListTodayItemViewModel
    {
        public bool IsChosen { get; set; }

        public bool IsFree { get; set; }

        public PriceListModel PriceListItem { get; set; }

        public int TodayCount { get; set; }
    }
}
