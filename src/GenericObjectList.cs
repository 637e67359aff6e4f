/*
 * Loads the flat list of generic object tree nodes for one project, or for all objects when the
 * project id is empty, and serves lookups over it. DataPortal_Fetch reads rows from an Entity
 * Framework view ordered by Level, class name and name. It then links each item back to the list
 * so items can resolve their parents. The list is read-only except while it loads or while
 * OnGenericObjectSaved adds an object that was just saved. Lookups by id go through a dictionary
 * built on first use.
 */
namespace Dravidor.Cooperative.Business
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;
    using Csla;
    using Csla.Data;
    using Csla.Data.EntityFrameworkCore;
    using Dravidor.Business;
    using Dravidor.Business.Csla;
    using Ef = Dravidor.Cooperative.DalEf;

    [Serializable]
    public class GenericObjectList : ReadOnlyListBaseHasId<GenericObjectList, GenericObjectInfo>, IHasProjectId
    {
        #region Public Properties

        public Guid ProjectId { get; private set; }

        #endregion

        #region Methods: GetGenericObjectInfo

        /// <summary>
        /// Built on the first GetGenericObjectInfo call and then kept; afterwards only
        /// OnGenericObjectSaved adds to it, so items added any other way are not found by id.
        /// </summary>
        Dictionary<Guid, GenericObjectInfo> m_dictionary = null;

        /// <summary>
        /// Returns the item with the given Id, or null when none; if ids repeat, the last one in
        /// list order wins when the dictionary is built.
        /// </summary>
        public GenericObjectInfo GetGenericObjectInfo(Guid id)
        {
            GenericObjectInfo genericObjectInfo;
            if (m_dictionary == null)
            {
                m_dictionary = new Dictionary<Guid, GenericObjectInfo>();
                foreach (GenericObjectInfo item in this)
                    m_dictionary[item.Id] = item;
            }
            m_dictionary.TryGetValue(id, out genericObjectInfo);
            return genericObjectInfo;
        }

        /// <summary>
        /// Linear scan returning direct children only, in list order.
        /// </summary>
        public GenericObjectInfo[] GetChildren(Guid id)
        {
            var children = new List<GenericObjectInfo>();
            foreach (GenericObjectInfo child in this)
            {
                if (child.ParentGenericObjectId == id)
                    children.Add(child);
            }
            return children.ToArray();
        }

        /// <summary>
        /// Compares with ordinal, case-sensitive string equality against every item in the list,
        /// not just siblings.
        /// </summary>
        public bool ContainsName(string name)
        {
            foreach (GenericObjectInfo child in this)
            {
                if (child.Name.ToString() == name)
                    return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Keeps the list in step with a saved object: finds it by Id, adds a new item when it is
        /// absent, then copies the saved values into the item.
        /// </summary>
        public void OnGenericObjectSaved(GenericObject genericObject)
        {
            // find genericObjectInfo
            GenericObjectInfo genericObjectInfo = null;
            foreach (GenericObjectInfo item in this)
            {
                if (item.Id == genericObject.Id)
                {
                    genericObjectInfo = item;
                    break;
                }
            }

            if (genericObjectInfo == null) // new values
            {
                genericObjectInfo = DataPortal.FetchChild<GenericObjectInfo>(genericObject.Id, genericObject.GenericClassId, genericObject.GenericClassName, genericObject.ParentGenericObjectId, genericObject.Type, genericObject.Name);
                genericObjectInfo.ParentList = this;
                // The list rejects changes while read-only, so Add works only while IsReadOnly is
                // lifted here. The new item goes to the end, outside the load order.
                IsReadOnly = false;
                Add(genericObjectInfo);
                // Updated only if the dictionary is already built; otherwise the first lookup
                // builds it with the new item included.
                if (m_dictionary != null)
                    m_dictionary[genericObjectInfo.Id] = genericObjectInfo;
                IsReadOnly = true;
            }

            // update existing item with new values
            genericObjectInfo.OnObjectSaved(genericObject);
        }

        /// <summary>
        /// Call when children have been added or removed
        /// </summary>
        public void InvalidateCachedProperties()
        {
            // Clears each item's caches, so paths are rebuilt after names or parents change
            // anywhere in the tree.
            foreach (GenericObjectInfo child in this)
                child.InvalidateCachedProperties();
        }
        #region Data Access

        #region Criteria

        /// <summary>
        /// Serializable so it can be passed through the data portal; it carries only the project
        /// id.
        /// </summary>
        [Serializable]
        class Criteria : CriteriaBase<Criteria>
        {
            #region Constructor

            public Criteria(Guid projectId)
            {
                ProjectId = projectId;
            }

            #endregion

            #region Properties

            public Guid ProjectId { get; private set; }

            #endregion
        }

        #endregion

        #region Public methods

        public static GenericObjectList GetListByProject(Guid id)
        {
            return DataPortal.Fetch<GenericObjectList>(new Criteria(id));
        }

        public static async Task<GenericObjectList> GetListByProjectAsync(Guid id)
        {
            return await DataPortal.FetchAsync<GenericObjectList>(new Criteria(id));
        }

        /// <summary>
        /// An empty project id makes DataPortal_Fetch load every generic object.
        /// </summary>
        public static GenericObjectList GetList()
        {
            return DataPortal.Fetch<GenericObjectList>(new Criteria(Guid.Empty));
        }
        /// <summary>
        /// Only Project parents are supported; any other Type returns null.
        /// </summary>
        public static GenericObjectList GetList(IHasGenericObjects parent)
        {
            switch (parent.Type)
            {
                case (int)GenericObjectType.Project: return GetListByProject(parent.Id);
            }
            return null;
        }

        #endregion

        #region Private methods

        #region DALEF

        private void DataPortal_Fetch(Criteria criteria)
        {
            // Events stay off during the bulk load so listeners are not notified once per added
            // row; they are turned back on at the end.
            RaiseListChangedEvents = false;
            using (var dbContextManager = DbContextManager<Ef.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                IsReadOnly = false;
                ProjectId = criteria.ProjectId;
                Ef.EfDbContext ctx = dbContextManager.DbContext;
                if (ProjectId.IsNotEmpty())
                {
                    // Sorts by Level first, then by class name and name. The Value reads require
                    // Id, GenericClassId and Type to be non-null in each row.
                    foreach (var data in ctx.ProjectGenericObjectViews
                        .Where(v => v.ProjectId == ProjectId)
                        .OrderBy(v => v.Level)
                        .ThenBy(v => v.GenericClassName).ThenBy(v => v.Name))
                    {
                        var genericObject = DataPortal.FetchChild<GenericObjectInfo>(data.Id.Value, data.GenericClassId.Value, data.GenericClassName, data.ParentGenericObjectId, data.Type.Value, data.Name);
                        Add(genericObject);
                    }
                }
                else
                {
                    foreach (var data in ctx.GenericObjectViews
                        .OrderBy(v => v.Level)
                        .ThenBy(v => v.GenericClassName).ThenBy(v => v.Name))
                    {
                        var genericObject = DataPortal.FetchChild<GenericObjectInfo>(data.Id.Value, data.GenericClassId.Value, data.GenericClassName, data.ParentGenericObjectId, data.Type.Value, data.Name);
                        Add(genericObject);
                    }
                }

                // ParentList is set only after all rows are added, so every item sees the full
                // list when it resolves its parents.
                foreach (GenericObjectInfo child in this)
                    child.ParentList = this;

                IsReadOnly = true;
            }
            RaiseListChangedEvents = true;
        }

        #endregion

        #endregion

        #endregion
    }
}
