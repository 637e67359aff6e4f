/*
 * Exposes a JobId Guid for types that are tied to a job.
 */
using System;

namespace Dravidor.Cooperative.Business
{
    public interface IHasJobId
    {
        Guid JobId { get; }
    }
}
