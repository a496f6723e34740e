/*
 * Client-side affiliate: a Guid Id and a display name.
 */
using System;

namespace WinUI.Models.EntityData
{
    public sealed class AffiliateModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
