/*
 * Combines the id, project id and job id contracts with a read-only Number string.
 */
using System;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    public interface IDrawingBase : IHasId, IHasProjectId, IHasJobId
    {
        String Number { get; }
    }
}
