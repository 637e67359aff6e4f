/*
 * Loads a read-only list of GenericClassInfo items, ordered by name, from the GenericClasses table
 * through the CSLA data portal. GetList and GetListAsync build a private Criteria, and
 * DataPortal_Fetch reads that Criteria when it queries. After a GenericClass is saved,
 * OnGenericClassSaved keeps the list current: it adds an item for an id the list does not hold,
 * then passes the saved object to the matching item.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dravidor.Business.Csla;
using CSLA = Csla;

namespace Dravidor.Cooperative.Business
{
  [Serializable]
  public class GenericClassList : ReadOnlyListBaseHasId<GenericClassList, GenericClassInfo>
  {
    /// <summary>
    /// Scans the items in order by Id and returns null when none matches.
    /// </summary>
    public GenericClassInfo GetGenericClassInfo(Guid id)
    {
      foreach (GenericClassInfo genericClassInfo in this)
        if (genericClassInfo.Id == id)
          return genericClassInfo;
      return null;
    }

    public void OnGenericClassSaved(GenericClass genericClass)
    {
      GenericClassInfo genericClassInfo = null;
      foreach (GenericClassInfo child in this)
      {
        if (child.Id == genericClass.Id)
        {
          genericClassInfo = child;
          break;
        }
      }
      // A class the list does not hold yet is fetched as a new item. IsReadOnly is lifted only
      // around Add, so the list stays read-only at all other times.
      if (genericClassInfo == null)
      {
        genericClassInfo = CSLA.DataPortal.FetchChild<GenericClassInfo>(genericClass.Id, genericClass.Name);
        this.IsReadOnly = false;
        Add(genericClassInfo);
        this.IsReadOnly = true;
      }
      genericClassInfo.OnObjectSaved(genericClass);
    }

    public static GenericClassList GetList()
    {
      // With no arguments the folder row is included and the ids are not filtered.
      return GetList(true);
    }

    public static GenericClassList GetList(bool includeFolder, Guid[] genericClassIds = null)
    {
      return CSLA.DataPortal.Fetch<GenericClassList>(new Criteria(includeFolder, genericClassIds));
    }

    public static async Task<GenericClassList> GetListAsync(bool includeFolder, Guid[] genericClassIds = null)
    {
      return await CSLA.DataPortal.FetchAsync<GenericClassList>(new Criteria(includeFolder, genericClassIds));
    }

    [Serializable]
    private class Criteria : CSLA.CriteriaBase<Criteria>
    {
      public bool IncludeFolder { get; private set; }
      public Guid[] GenericClassIds { get; private set; }

      public Criteria(bool includeFolder, Guid[] genericClassIds)
      {
        IncludeFolder = includeFolder;
        GenericClassIds = genericClassIds;
        // A null array means no id filter. An empty array becomes a single Guid.Empty, so the
        // query then matches only an Id equal to Guid.Empty, not every row.
        if (genericClassIds == null)
          GenericClassIds = new Guid[0];
        else
        {
          if (genericClassIds.Length == 0) GenericClassIds = new Guid[] { Guid.Empty };
          else GenericClassIds = genericClassIds;
        }
      }
    }

    private void DataPortal_Fetch(Criteria criteria)
    {
      RaiseListChangedEvents = false;
      using (var dbContextManager = CSLA.Data.EntityFrameworkCore.DbContextManager<Dravidor.Cooperative.DalEf.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
      {
        IsReadOnly = false;
        // The folder row is left out unless IncludeFolder is set. An empty id array skips the
        // Contains test. Only Id and Name are read, sorted by Name.
        var qry = dbContextManager.DbContext.GenericClasses
          .Where(c => (criteria.IncludeFolder || c.Id != GenericClass.FOLDER_ID) &&
                      (!criteria.GenericClassIds.Any() || criteria.GenericClassIds.Contains(c.Id)))
          .OrderBy(c => c.Name)
          .Select(c => new { c.Id, c.Name });

        foreach (var r in qry)
        {
          var child = CSLA.DataPortal.FetchChild<GenericClassInfo>(r.Id, r.Name);
          Add(child);
        }
        IsReadOnly = true;
      }
      RaiseListChangedEvents = true;
    }
  }
}
