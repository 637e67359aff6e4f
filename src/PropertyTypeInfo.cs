/*
 * Holds a read-only snapshot of one property type, filled only from a PropertyTypeInfoDto that
 * already carries the resolved category and unit names. PropertyTypeList builds these DTOs in its
 * queries and passes them to one of two fetch methods. Child_Fetch is used for each list item, and
 * DataPortal_Fetch for a single root lookup. Both go through FromDto, and the class implements the
 * same IPropertyType interface as the editable PropertyType.
 */
using System;
using System.Linq.Expressions;
using Csla;
using Dravidor.Business;
using Dravidor.Business.Csla;

namespace Dravidor.Cooperative.Business
{
  #region PropertyTypeInfo

  [Serializable]
  public class PropertyTypeInfo : ReadOnlyBaseHasId<PropertyTypeInfo>, IPropertyType
  {
    public string Name { get; private set; }
    public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);

    public DataTypeEnum DataType { get; private set; }

    public Guid CategoricalDataTypeId { get; private set; }

    public string CategoricalDataTypeName { get; private set; }

    public Guid UnitTypeId { get; private set; }

    public string UnitTypeName { get; private set; }

    public string DataTypeOrCategoricalDataTypeName
    {
      // Shows the category name when the DTO supplied one, and otherwise the friendly name of
      // DataType. For example, a Categorical type whose category name is 'Soil' shows 'Soil',
      // while a Text type arrives with string.Empty and shows the Text name.
      get { return (CategoricalDataTypeName != string.Empty)  ? CategoricalDataTypeName : DataType.GetFriendlyName(); }
    }
    public static readonly PropertyInfo<string> DataTypeOrCategoricalDataTypeNameProperty = RP<string>(p => p.DataTypeOrCategoricalDataTypeName, StringsBiz.DataType);

    public static readonly PropertyInfo<string> UnitTypeNameProperty = RP<string>(p => p.UnitTypeName, StringsScb.UnitType);

    #region Interface Implementation

    Guid IPropertyType.PropertyTypeId { get { return Id; } }

    #endregion

    #region ToString

    public override string ToString()
    {
      return Name;
    }

    #endregion

    #region Data Access

    void DataPortal_Fetch(PropertyTypeInfoDto dto)
    {
      FromDto(dto);
    }
    void Child_Fetch(PropertyTypeInfoDto dto)
    {
      FromDto(dto);
    }

    /// <summary>
    /// The only place the private setters are used, so every property reflects the DTO as fetched.
    /// </summary>
    void FromDto(PropertyTypeInfoDto dto)
    {
      Id = dto.Id;
      Name = dto.Name;
      DataType = (DataTypeEnum)dto.DataType;
      // The DTO's nullable id is converted to a plain Guid, as in the editable class.
      CategoricalDataTypeId = dto.CategoricalDataTypeId.ToValue();
      CategoricalDataTypeName = dto.CategoricalDataTypeName;
      UnitTypeId = dto.UnitTypeId;
      UnitTypeName = dto.UnitTypeName;
    }
    #endregion

    #region FriendlyName

    protected override string FriendlyNameSingular { get { return StringsScb.PropertyType; } }
    protected override string FriendlyNamePlural { get { return StringsScb.PropertyTypes; } }

    #endregion

  }

  /// <summary>
  /// Flat transfer shape filled by the EF projections in PropertyTypeList; DataType stays a byte
  /// and CategoricalDataTypeId stays nullable, matching the entity values copied into them.
  /// </summary>
  public class PropertyTypeInfoDto
  {
    public Guid Id { get; set; }
    public string Name { get; set; }
    public byte DataType { get; set; }
    public Guid? CategoricalDataTypeId { get; set; }
    public string CategoricalDataTypeName { get; set; }
    public Guid UnitTypeId { get; set; }
    public string UnitTypeName { get; set; }
  }

  #endregion
}
