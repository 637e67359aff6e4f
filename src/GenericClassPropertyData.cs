/*
 * Carries one stored GenericClassProperty row together with the name, data type, categorical and
 * unit details of its property type, as read by GenericClassProperty.Child_Fetch.
 * CategoricalDataTypeId may be null.
 */
using System;

namespace Dravidor.Cooperative.Business
{
  public class GenericClassPropertyData
  {
    public Dravidor.Cooperative.DalEf.GenericClassProperty GenericClassProperty { get; set; }
    public Guid PropertyTypeId { get; set; }
    public string PropertyTypeName { get; set; }
    public DataTypeEnum PropertyTypeDataType { get; set; }
    public Guid? CategoricalDataTypeId { get; set; }
    public string CategoricalDataTypeName { get; set; }
    public bool CategoricalDataTypeIsFlags { get; set; }
    public string UnitTypeName { get; set; }
    public string UnitTypeSymbol { get; set; }
  }
}
