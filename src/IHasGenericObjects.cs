/*
 * Marks an object with an id that has generic objects, adding an integer Type.
 */
using System;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    public interface IHasGenericObjects : IHasId
    {
        Int32 Type { get; }
    }
}
