/*
 * Shared contract for entities identified by a Guid Id.
 */
using System;

namespace Dal.Entities.Interfaces
{
    public interface IModelBase
    {
        Guid Id { get; set; }
    }
}
