/*
 * Holds a read-only list of project summaries loaded either in full, with or without archived
 * projects, or for a given set of ids, ordered by number and then name. Each database row becomes
 * a CoProjectInfo through FetchChild. Lookups by Id or display text scan the list and return the
 * first match or null. ForceAdd lets callers append an item after loading by briefly lifting the
 * read-only state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Csla;
using Csla.Data;
using Csla.Data.EntityFrameworkCore;
using System.Collections.Generic;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class CoProjectList : ReadOnlyListBaseHasId<CoProjectList, CoProjectInfo>
    {
        #region Methods

        /// <summary>
        /// Linear scan that returns the first child with a matching Id, or null when there is none.
        /// </summary>
        public CoProjectInfo GetCoProjectInfo(Guid id)
        {
            foreach (CoProjectInfo child in this)
                if (child.Id == id)
                    return child;
            return null;
        }

        /// <summary>
        /// Compares against each child's ToString, which is its NumberAndName text; if two children
        /// share that text, the first one wins.
        /// </summary>
        public CoProjectInfo GetCoProjectInfo(string toString)
        {
            foreach (CoProjectInfo child in this)
                if (child.ToString() == toString)
                    return child;
            return null;
        }

        /// <summary>
        /// Add no matter the current 'List' settings
        /// </summary>
        public void ForceAdd(CoProjectInfo item)
        {
            // The add is skipped when an item with the same Id is already present, so the list
            // holds no duplicates by Id; a null item throws when item.Id is read.
            if (Contains(item.Id))
                return;

            // Events are turned off and the list is unlocked only for this Add, then both are
            // restored, so no ListChanged event is raised for the new item.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            Add(item);

            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }
        #endregion
        #region Factory Methods
        /// <summary>
        /// The bool argument makes the data portal choose the DataPortal_Fetch(bool) overload.
        /// </summary>
        public static CoProjectList GetList(bool includeArchived)
        {
            return DataPortal.Fetch<CoProjectList>(includeArchived);
        }

        public static async Task<CoProjectList> GetListAsync(bool includeArchived)
        {
            return await DataPortal.FetchAsync<CoProjectList>(includeArchived);
        }

        /// <summary>
        /// The Guid[] argument makes the data portal choose the DataPortal_Fetch(Guid[]) overload.
        /// </summary>
        public static async Task<CoProjectList> GetListAsync(Guid[] ids)
        {
            return await DataPortal.FetchAsync<CoProjectList>(ids);
        }
        #endregion
        #region Data Access

        private void DataPortal_Fetch(bool includeArchived)
        {
            // List-changed events stay off while rows are added and are turned back on after the
            // context is disposed.
            RaiseListChangedEvents = false;
            using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                // When includeArchived is true the filter lets every row through; otherwise only
                // non-archived rows are kept, sorted by the stored Number and then by Name.
                var items =
                    from b in ctx.DbContext.ProjectBases
                    where !b.IsArchived || includeArchived
                    orderby b.Number, b.Name
                    select new
                    {
                        b.Id,
                        b.Number,
                        b.Name,
                        b.InternalName,
                        FolderType = (FolderTypeAF)b.FolderType,
                        b.Folder,
                        b.IsArchived,
                    };

                // The list is writable only while the rows are being added and is locked again
                // afterwards.
                IsReadOnly = false;
                foreach (var item in items)
                {
                    var info = DataPortal.FetchChild<CoProjectInfo>
                        (
                            item.Id, 
                            item.Number, 
                            item.Name, 
                            item.InternalName,
                            item.FolderType,
                            item.Folder,
                            item.IsArchived
                        );
                    this.Add(info);
                }
                IsReadOnly = true;
            }
            RaiseListChangedEvents = true;
        }

        private void DataPortal_Fetch(Guid[] ids)
        {
            RaiseListChangedEvents = false;
            using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                // EF Core turns ids.Contains into a set filter, so an empty array gives an empty
                // list, ids with no matching row are ignored, and a repeated id still matches its
                // row only once.
                var items =
                    from b in ctx.DbContext.ProjectBases
                    where ids.Contains(b.Id)
                    orderby b.Number, b.Name
                    select new
                    {
                        b.Id,
                        b.Number,
                        b.Name,
                        b.InternalName,
                        FolderType = (FolderTypeAF)b.FolderType,
                        b.Folder,
                        b.IsArchived,
                    };

                IsReadOnly = false;
                foreach (var item in items)
                {
                    var info = DataPortal.FetchChild<CoProjectInfo>
                        (
                            item.Id,
                            item.Number,
                            item.Name,
                            item.InternalName,
                            item.FolderType,
                            item.Folder,
                            item.IsArchived
                        );
                    this.Add(info);
                }
                IsReadOnly = true;
            }
            RaiseListChangedEvents = true;
        }
        #endregion
    }
}
