/*
 * Exposes a ProjectId Guid for types that are tied to a project.
 */
using System;

namespace Dravidor.Cooperative.Business
{
    public interface IHasProjectId
    {
        Guid ProjectId { get; }
    }
}
