/*
 * Describes a property type by its id, name and data type, and by the names of its categorical
 * data type and unit type.
 */
using System;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
    public interface IPropertyType
    {
        Guid PropertyTypeId { get; }
        String Name { get; }
        DataTypeEnum DataType { get; }
        String CategoricalDataTypeName { get; }
        String UnitTypeName { get; }
    }
}
