/*
 * A read-only summary of a generic object: its own id, its class id and parent id, an integer
 * Type, sortable class and object names, and an ancestor string.
 */
using System;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    public interface IGenericObjectInfo
    {
        Guid Id { get; }
        Guid GenericClassId { get; }
        MultiValueSortItem GenericClassName { get; }
        Guid ParentGenericObjectId { get; }
        Int32 Type { get; }
        SortValueItem Name { get; }
        String GetAncestors();
    }
}
