/*
 * Client-side diagnosis; IsValid requires a non-whitespace name, so blank rows fail.
 */
using System;
using Dal.Entities.Interfaces;

namespace WinUI.Models.EntityData
{
    public sealed class DiagnosisModel : IModelBase, IValidatable
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool IsValid() => !string.IsNullOrWhiteSpace(Name);
    }
}
