/*
 * Represents one node of the generic object tree as read-only list data, with a parent link by id
 * and a back reference to the GenericObjectList that holds it. Path, PathSort, AncestorIds and
 * FullIdPath are built by walking parents through ParentList.GetGenericObjectInfo and are cached
 * in fields on first read. Because these strings depend on ancestors, any rename or move must be
 * followed by InvalidateCachedProperties. OnObjectSaved and OnParentGenericObjectIdUpdated do this
 * for this item alone. The Child_Fetch overloads and CopyValues fill the values when the list
 * loads or when an object is saved.
 */
namespace Dravidor.Cooperative.Business
{
    using System;
    using Csla;
    using Csla.Data;
    using Dravidor.Business;
    using Dravidor.Business.Csla;
    using DalEf = Dravidor.Cooperative.DalEf;

    [Serializable]
    public class GenericObjectInfo : ReadOnlyBaseHasId<GenericObjectInfo>, IGenericObjectInfo
    {
        #region Public Properties

        public Guid GenericClassId { get; private set; }
        /// <summary>
        /// Sort key of class name followed by object name, so sorting on it groups items by class,
        /// then by name.
        /// </summary>
        public MultiValueSortItem GenericClassName { get; private set; }

        public Guid ParentGenericObjectId { get; private set; }
        public int Type { get; private set; }
        
        public SortValueItem Name { get; private set; }

        /// <summary>
        /// Set by GenericObjectList after loading or adding an item; the path and ancestor members
        /// reach parents through it.
        /// </summary>
        public GenericObjectList ParentList {get;internal set;}

        #region Name properties

        private string m_path = null;
        private MultiValueSortItem m_pathSort = null;

        public static readonly PropertyInfo<MultiValueSortItem> GenericClassNameProperty = RP<MultiValueSortItem>(p => p.GenericClassName, StringsScb.GenericClass);
        public static readonly PropertyInfo<SortValueItem> NameProperty = RP<SortValueItem>(p => p.Name, StringsBiz.Name);
        public static readonly PropertyInfo<string> PathProperty = RP<string>(p => p.Path, StringsBiz.Path);
        public static readonly PropertyInfo<MultiValueSortItem> PathSortProperty = RP<MultiValueSortItem>(p => p.PathSort, StringsBiz.Path);
        public static readonly PropertyInfo<string> AncestorIdsProperty = RP<string>(p => p.AncestorIds);
        public static readonly PropertyInfo<string> FullIdPathProperty = RP<string>(p => p.FullIdPath);
        public static readonly PropertyInfo<bool> IsFolderProperty = RP<bool>(p => p.IsFolder);

        /// <summary>
        /// Joins the names of all ancestors, root first, with backslashes: for C under B under root
        /// A it returns "A\B", and for A it returns an empty string. ParentList must be set and
        /// must hold every ancestor, since neither is checked here.
        /// </summary>
        public string GetAncestors()
        {
            if (ParentGenericObjectId.IsEmpty())
                return string.Empty;
            else
            {
                GenericObjectInfo genericObjectInfo = ParentList.GetGenericObjectInfo(ParentGenericObjectId);
                string parentAncestors = genericObjectInfo.GetAncestors();
                if (parentAncestors == string.Empty)
                    return genericObjectInfo.Name.ToString();
                else
                    return parentAncestors + "\\" + genericObjectInfo.Name;
            }
        }

        /// <summary>
        /// Getting Path Property will cache the value
        /// </summary>
        public string Path
        {
            get
            {

                // Built once from GetAncestors plus the item's own name, for example "A\B\C" for C
                // or just "A" for a root, and kept until InvalidateCachedProperties clears it.
                if (m_path == null)
                {
                    m_path = GetAncestors();
                    if (m_path != string.Empty)
                        m_path += "\\";
                    m_path += Name;
                }
                return m_path;
            }
        }

        /// <summary>
        /// Getting PathSort Property will cache the value
        /// </summary>
        public MultiValueSortItem PathSort
        {
            get
            {
                // Combines the full path with GenericClassName, so items sort by path first, then
                // by class and name.
                if (m_pathSort == null)
                {
                    var pathSortItem = new SortValueItem(Path);
                    m_pathSort = new MultiValueSortItem(pathSortItem, GenericClassName);
                }
                return m_pathSort;
            }
        }
        
        #endregion

        public void InvalidateCachedProperties() // call when GenericObjectList.InvalidateCachedProperties has been called
        {
            // Clears all four caches; the next read rebuilds them from the current names and
            // parent ids.
            m_path = null;
            m_pathSort = null;
            m_ancestorIds = null;
            m_fullIdPath = null;
        }

        /// <summary>
        /// Uses the same walk as GetAncestors but collects Ids, root first and backslash separated;
        /// a root returns an empty string.
        /// </summary>
        public string GetAncestorIds()
        {
            if (ParentGenericObjectId.IsEmpty())
                return string.Empty;
            else
            {
                GenericObjectInfo parentGenericObjectInfo = ParentList.GetGenericObjectInfo(ParentGenericObjectId);
                string parentAncestorIds = parentGenericObjectInfo.GetAncestorIds();
                if (parentAncestorIds == string.Empty)
                    return parentGenericObjectInfo.Id.ToString();
                else
                    return parentAncestorIds + "\\" + parentGenericObjectInfo.Id.ToString();
            }
        }

        private string m_ancestorIds = null;

        /// <summary>
        /// Getting AncestorIds Property will cache the value
        /// </summary>
        public string AncestorIds
        {
            get 
            {
                if (m_ancestorIds == null)
                    m_ancestorIds = GetAncestorIds();
                return m_ancestorIds;
            }
        }
        private string m_fullIdPath = null;
        public string FullIdPath
        {
            get
            {
                if (m_fullIdPath == null)
                {
                    // Appends the item's own Id to the ancestor ids, so a root's FullIdPath is
                    // just its Id.
                    string ancestorIds = AncestorIds;
                    if (ancestorIds != string.Empty)
                        ancestorIds += "\\";
                    m_fullIdPath = ancestorIds + Id.ToString();
                }
                return m_fullIdPath;
            }
        }

        /// <summary>
        /// Returns true when id is this object or any ancestor reached through ParentList. The walk
        /// stops with false at a root, when ParentList is unset, or when a parent is not in the
        /// list.
        /// </summary>
        public bool IsAncestor(Guid id)
        {
            if (id == this.Id)
                return true;
            else if (ParentGenericObjectId.IsEmpty())
                return false;
            else if (ParentList == null)
                return false;
            else
            {
                GenericObjectInfo parentGenericObjectInfo = ParentList.GetGenericObjectInfo(ParentGenericObjectId);
                if (parentGenericObjectInfo == null)
                    return false;
                else
                    return parentGenericObjectInfo.IsAncestor(id);
            }
        }

        #endregion
        /// <summary>
        /// Set only by CopyValues from the saved object's IsNew; items loaded by the list keep
        /// false.
        /// </summary>
        public bool IsNew { get; private set; }

        public bool IsFolder
        {
            get { return GenericClass.IsFolder(GenericClassId); }
        }

        /// <summary>
        /// Takes the saved values and drops this item's caches only. Descendants keep their old
        /// paths until the list's InvalidateCachedProperties runs.
        /// </summary>
        public void OnObjectSaved(GenericObject genericObject)
        {
            CopyValues(genericObject);
            InvalidateCachedProperties();
        }

        #region Data Access

        private void CopyValues(GenericObject genericObject)
        {
            IsNew = genericObject.IsNew;

            Id = genericObject.Id;
            GenericClassId = genericObject.GenericClassId;
            ParentGenericObjectId = genericObject.ParentGenericObjectId;
            Type = genericObject.Type;
            Name = new SortValueItem(genericObject.Name);
            // The class sort item is built from the new Name sort item, so it must come after Name
            // is set.
            GenericClassName = new MultiValueSortItem(genericObject.GenericClassName, Name);
        }
        
        #endregion

        #region Data Access DalEf

        private void Child_Fetch(GenericObject genericObject)
        {
            // copy all values from genericObject
            CopyValues(genericObject);
        }

        private void Child_Fetch(Guid id, Guid genericClassId, string genericClassName, Guid? parentGenericObjectId, int type, string name)
        {
            Id = id;
            GenericClassId = genericClassId;
            ParentGenericObjectId = parentGenericObjectId.ToValue();
            Type = type;
            Name = new SortValueItem(name);
            // Here the class sort item gets the raw name string, while CopyValues passes the
            // SortValueItem.
            GenericClassName = new MultiValueSortItem(genericClassName, name);
        }

        #endregion

        #region Friendly name

        protected override string FriendlyNameSingular
        {
            get { return StringsScb.GenericObject; }
        }

        protected override string FriendlyNamePlural
        {
            get { return StringsScb.GenericObjects; }
        }

        #endregion
        public override string ToString()
        {
            return Name.Value;
        }
        /// <summary>
        /// Moves the item under a new parent id and drops its own caches. Descendants' paths change
        /// too, so the list-wide invalidation is needed for them.
        /// </summary>
        public void OnParentGenericObjectIdUpdated(Guid newParentGenericObjectId)
        {
            ParentGenericObjectId = newParentGenericObjectId;
            InvalidateCachedProperties();
        }
    }
}
