/*
 * Builds a GenericClassMap from a GenericClass that is already loaded, copying its Name and
 * wrapping its Properties in a GenericClassPropertyMaps child. MatchProperties then pairs those
 * map entries with another class's properties by PropertyTypeId.
 */
using System;
using System.Collections.Generic;
using Csla;
using Dravidor.Business.Csla;
using CSLA = Csla;

namespace Dravidor.Cooperative.Business
{
  [Serializable]
  public class GenericClassMap : CoreBusinessBase<GenericClassMap>
  {
    public static readonly PropertyInfo<GenericClassPropertyMaps> PropertiesProperty = RegisterProperty<GenericClassPropertyMaps>(p => p.Properties, Dravidor.Business.StringsBiz.Properties, RelationshipTypes.Child);
    protected override string FriendlyNameSingular { get { return StringsScb.GenericClass; } }
    protected override string FriendlyNamePlural { get { return StringsScb.GenericClasses; } }
    public string Name { get; private set; }

    /// <summary>
    /// Indexes the other class's properties by PropertyTypeId, where a duplicate id keeps the last
    /// one seen. It then sets MappedPropertyTypeId on each map entry whose type is found; entries
    /// with no match keep their current value.
    /// </summary>
    public void MatchProperties(GenericClass mappedGenericClass)
    {
      var propertyDict = new Dictionary<Guid, GenericClassProperty>();
      foreach (var property in mappedGenericClass.Properties)
        propertyDict[property.PropertyTypeId] = property;

      foreach (var property in Properties)
      {
        GenericClassProperty mappedProperty;
        if (propertyDict.TryGetValue(property.PropertyTypeId, out mappedProperty))
          property.MappedPropertyTypeId = mappedProperty.PropertyTypeId;
      }
    }
    public GenericClassPropertyMaps Properties { get { return GetProperty(PropertiesProperty); } }

    public static GenericClassMap GetGenericClassMap(GenericClass genericClass)
    {
      return CSLA.DataPortal.Fetch<GenericClassMap>(genericClass);
    }

    /// <summary>
    /// RunLocal keeps this fetch on the client; it makes no database call and only copies from the
    /// passed object.
    /// </summary>
    [RunLocal]
    private void DataPortal_Fetch(GenericClass genericClass)
    {
      Name = genericClass.Name;

      LoadProperty(PropertiesProperty, GenericClassPropertyMaps.GetGenericClassPropertyMaps(genericClass.Properties));
    }
  }
}
