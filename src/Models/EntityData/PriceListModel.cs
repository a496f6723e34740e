/*
 * Price list entry of an affiliate. IsValid needs a non-whitespace name and a cost of zero or
 * more, so a cost of 0 passes and -1 fails.
 */
using System;
using Dal.Entities.Interfaces;
using Dal.Enums;

namespace WinUI.Models.EntityData
{
    public sealed class PriceListModel : IModelBase, IValidatable
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public AnalysisType AnalysisType { get; set; }

        public decimal Cost { get; set; }

        public Guid AffiliateId { get; set; }

        public bool IsValid() => !string.IsNullOrWhiteSpace(Name) && Cost >= 0;
    }
}
