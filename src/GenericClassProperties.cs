/*
 * Holds the ordered child list of GenericClassProperty items for a GenericClass, which it reaches
 * through Parent. Items come either from stored rows, through GetGenericClassProperties and
 * Child_Fetch, or from AddNew, which creates one item per property type and gives it the list's
 * NextSortOrder.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dravidor.Business.Csla;
using CSLA = Csla;

namespace Dravidor.Cooperative.Business
{
  [Serializable]
  public class GenericClassProperties : SortOrderListBase<GenericClassProperties, GenericClassProperty>
  {
    #region Parents
    internal GenericClass GenericClass
    {
      get { return Parent as GenericClass; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Through this path a property type appears at most once: if a child with the same
    /// PropertyTypeId exists, that child is returned and nothing is added.
    /// </summary>
    public GenericClassProperty AddNew(IPropertyType propertyTypeInfo)
    {
      foreach (GenericClassProperty child in this)
        if (child.PropertyTypeId == propertyTypeInfo.PropertyTypeId)
          return child;

      GenericClassProperty genericClassProperty = GenericClassProperty.NewGenericClassProperty(propertyTypeInfo);
      Add(genericClassProperty);
      genericClassProperty.SortOrder = NextSortOrder;
      return genericClassProperty;
    }

    public GenericClassProperty GetGenericClassProperty(Guid id)
    {
      foreach (GenericClassProperty genericClassProperty in this)
        if (genericClassProperty.Id == id)
          return genericClassProperty;

      return null;
    }

    /// <summary>
    /// Matches on PropertyTypeId rather than on the item's own Id, and returns null when no item
    /// matches.
    /// </summary>
    public GenericClassProperty GetGenericClassPropertyByPropertyType(Guid propertyTypeId)
    {
      foreach (GenericClassProperty genericClassProperty in this)
        if (genericClassProperty.PropertyTypeId == propertyTypeId)
          return genericClassProperty;

      return null;
    }
    #endregion

    #region Factory Methods
    internal static GenericClassProperties NewGenericClassProperties()
    {
      return CSLA.DataPortal.CreateChild<GenericClassProperties>();
    }

    internal static GenericClassProperties GetGenericClassProperties(GenericClassPropertyData[] data)
    {
      return CSLA.DataPortal.FetchChild<GenericClassProperties>(data);
    }

    #endregion

    #region Data Access

    private void Child_Fetch(GenericClassPropertyData[] data)
    {
      // A null array leaves the list empty. List-changed events are turned off while the rows are
      // added in array order and turned back on afterwards.
      if (data == null) return;
      RaiseListChangedEvents = false;
      foreach (var item in data)
        Add(GenericClassProperty.GetGenericClassProperty(item));
      RaiseListChangedEvents = true;
    }

    #endregion
  }
}
