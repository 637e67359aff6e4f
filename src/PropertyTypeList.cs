/*
 * Loads every property type as a read-only list of PropertyTypeInfo, sorted by name, with the
 * names of the linked category and unit resolved in the same query. DataPortal_Fetch projects rows
 * into PropertyTypeInfoDto and turns each one into a child through the child data portal. It adds
 * each child while the list is briefly writable. The nested CommandGetInfo runs the same
 * projection for one id and returns a root PropertyTypeInfo instead.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Csla;
using Csla.Data;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;

namespace Dravidor.Cooperative.Business
{
  #region PropertyTypeList

  [Serializable]
  public class PropertyTypeList : ReadOnlyListBaseHasId<PropertyTypeList, PropertyTypeInfo>
  {
    /// <summary>
    /// Linear scan of the loaded items; returns null when no item has the id.
    /// </summary>
    public PropertyTypeInfo GetPropertyTypeInfo(Guid id)
    {
      foreach (PropertyTypeInfo child in this)
        if (child.Id == id)
          return child;
      return null;
    }

    #region Factory Methods

    public static PropertyTypeList GetList()
    {
      return DataPortal.Fetch<PropertyTypeList>();
    }

    #endregion

    #region Data Access

    void DataPortal_Fetch()
    {
      // Change events are off during the bulk load so listeners are not notified once per added
      // item; they are turned back on at the end.
      RaiseListChangedEvents = false;

      using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        // The list is read-only, so it is opened for the whole load and closed again after the
        // loop.
        IsReadOnly = false;
        EfDbContext dbContext = ctx.DbContext;

        IQueryable<PropertyTypeInfoDto> dtos = from p in dbContext.PropertyTypes
                                               orderby p.Name
                                     select new PropertyTypeInfoDto
                             {
                               Id = p.Id, Name = p.Name, DataType = p.DataType, CategoricalDataTypeId = p.CategoricalDataTypeId,
                               CategoricalDataTypeName = p.CategoricalDataType != null ? p.CategoricalDataType.Name : string.Empty,
                               UnitTypeId = p.UnitTypeId, UnitTypeName = p.UnitType.Name
                             };

        foreach (PropertyTypeInfoDto dto in dtos)
        {
          // FetchChild runs PropertyTypeInfo.Child_Fetch, making each item a child of this list.
          PropertyTypeInfo info = DataPortal.FetchChild<PropertyTypeInfo>(dto);
          // IsReadOnly = false needs to be outside of the loop
          Add(info);
        }
        IsReadOnly = true;
      }

      RaiseListChangedEvents = true;
    }

    #region Get

    /// <summary>
    /// Reads one item straight from the database through the command, independent of any loaded
    /// list.
    /// </summary>
    static PropertyTypeInfo GetInfo(Guid id)
    {
      return CommandGetInfo.Execute(id);
    }

    [Serializable]
    class CommandGetInfo : CslaCommandBase<CommandGetInfo>
    {
      #region Properties

      public Guid Id { get; private set; }

      public PropertyTypeInfo Result { get; private set; }

      #endregion

      #region Factory Methods

      /// <summary>
      /// The data portal returns the executed command, so Result is read from the returned
      /// instance, not from the local one.
      /// </summary>
      public static PropertyTypeInfo Execute(Guid id)
      {
        var cmd = new CommandGetInfo(id);
        cmd = DataPortal.Execute(cmd);
        return cmd.Result;
      }

      void Create(Guid id)
      {
        Id = id;
      }

      private CommandGetInfo(Guid id)
      {
        Create(id);
      }

      /// <summary>
      /// The public parameterless constructor lets the data portal create the command; Execute uses
      /// the private one to set Id.
      /// </summary>
      public CommandGetInfo()
      {
      }

      #endregion

      #region Data Access

      protected override void DataPortal_Execute()
      {
        using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
        {
          // First throws when no row has the id, so an unknown id ends in an exception rather than
          // a null Result.
          PropertyTypeInfoDto dto = ctx.DbContext.PropertyTypes.Where(p => p.Id == Id)
            .Select(p => new PropertyTypeInfoDto
            {
              Id = p.Id,
              Name = p.Name,
              DataType = p.DataType,
              CategoricalDataTypeId = p.CategoricalDataTypeId,
              CategoricalDataTypeName = p.CategoricalDataType != null ? p.CategoricalDataType.Name : string.Empty,
              UnitTypeId = p.UnitTypeId,
              UnitTypeName = p.UnitType.Name
            }).First();
          // DataPortal.Fetch runs PropertyTypeInfo.DataPortal_Fetch, so the result is a root
          // object rather than a list child.
          Result = DataPortal.Fetch<PropertyTypeInfo>(dto);
        }
      }
      #endregion
    }
    #endregion

    #endregion
  }
  #endregion
}
