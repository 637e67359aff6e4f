/*
 * Editable business object for a generic class: an id, a name of up to 50 characters and a lazily
 * loaded list of properties. Four fixed ids mark system classes, whose names are read-only and
 * which cannot be deleted. Factory methods go through the CSLA data portal, whose create, fetch,
 * insert, update and delete handlers read and write the Entity Framework context. Saves write the
 * class's own row first and then its properties in the same transaction scope. A static,
 * lock-guarded dictionary keeps fetched instances by id until it is invalidated.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Csla;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data.Ef;

namespace Dravidor.Cooperative.Business
{
    [Serializable()]
    public class GenericClass : CoreBusinessBase<GenericClass>, IHasId
    {
        # region static Members
        /// <summary>
        /// Shared by all threads and guarded by locking on the dictionary itself. Every caller
        /// asking for the same id receives the same instance.
        /// </summary>
        private static Dictionary<Guid, GenericClass> s_cache = new Dictionary<Guid, GenericClass>();
        # endregion

        #region Static Public Methods
        /// <summary>
        /// The lock is held while the database fetch runs, so concurrent callers wait rather than
        /// fetching the same id twice. A missing row throws from the fetch, and nothing is cached.
        /// </summary>
        public static GenericClass GetCachedGenericClass(Guid id)
        {
            lock (GenericClass.s_cache)
            {
                if (s_cache.TryGetValue(id, out GenericClass genericClass))
                    return genericClass;

                genericClass = GetGenericClass(id);
                GenericClass.s_cache[genericClass.Id] = genericClass;
                return genericClass;
            }
        }

        /// <summary>
        /// Removing an id that is not cached does nothing. The next GetCachedGenericClass call
        /// fetches the row again.
        /// </summary>
        public static void InvalidateCache(Guid id)
        {
            lock (s_cache)
            {
                s_cache.Remove(id);
            }
        }

        public static void InvalidateCache()
        {
            lock (s_cache)
            {
                s_cache.Clear();
            }
        }

        public static bool IsFolder(Guid id)
        {
            return id == FOLDER_ID;
        }
        #endregion

        #region Business Methods

        /// <summary>
        /// Fixed ids of the system classes, checked by IsNameReadOnly, IsSystemGenericClass and
        /// CanDelete.
        /// </summary>
        public static readonly Guid FOLDER_ID = new Guid("11111111-1111-1111-1111-111111111111");
        public static readonly Guid PROJECT_EXTENDED_DATA_ID = new Guid("00000000-0000-0000-0000-000000000100");
        public static readonly Guid JOB_EXTENDED_DATA_ID = new Guid("00000000-0000-0000-0000-000000000101");
        public static readonly Guid DRAWING_EXTENDED_DATA_ID = new Guid("00000000-0000-0000-0000-000000000102");

        public static readonly PropertyInfo<Guid> IdProperty = RP<Guid>(p => p.Id, StringsBiz.Id);
        /// <summary>
        /// Marks Id as the primary key and as an identity column for data binding. It has no setter
        /// and is assigned only in the data portal handlers.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, true)]
        public Guid Id
        {
            get
            {
                return GetProperty(IdProperty, this.m_id);
            }
        }

        public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);
        /// <summary>
        /// These attributes become validation rules, so an empty name or one longer than 50
        /// characters makes the object invalid.
        /// </summary>
        [Required]
        [StringLength(50)]
        public string Name
        {
            get
            {
                return GetProperty(NameProperty, this.m_name);
            }
            set
            {
                SetProperty(NameProperty, ref m_name, value);
            }
        }

        /// <summary>
        /// Can't modify the name of folders
        /// </summary>
        public bool IsNameReadOnly
        {
            get
            {
                if (this.m_id == FOLDER_ID)
                    return true;

                else if (this.m_id == PROJECT_EXTENDED_DATA_ID)
                    return true;

                else if (this.m_id == JOB_EXTENDED_DATA_ID)
                    return true;
                
                else if (this.m_id == DRAWING_EXTENDED_DATA_ID)
                    return true;

                else
                    return false;
            }
        }
        /// <summary>
        /// Fills the resource template with the lowercased class label, for display while a new
        /// object has no name.
        /// </summary>
        public string NewGenericClassName
        {
            get { return string.Format(StringsBiz.NewObject, StringsScb.GenericClass.ToLower()); }
        }

        public static bool IsSystemGenericClass(Guid id)
        {
            if (id == GenericClass.FOLDER_ID)
                return true;

            else if (id == GenericClass.PROJECT_EXTENDED_DATA_ID)
                return true;

            else if (id == GenericClass.JOB_EXTENDED_DATA_ID)
                return true;
            
            else if (id == GenericClass.DRAWING_EXTENDED_DATA_ID)
                return true;

            else
                return false;
        }

        /// <summary>
        /// Only the four system ids are refused. DataPortal_Delete checks this and returns silently
        /// for them.
        /// </summary>
        public static bool CanDelete(Guid id)
        {
            return !IsSystemGenericClass(id);
        }

        private Guid m_id;
        private DateTime m_lastChanged;
        private string m_name = string.Empty;

        /// <summary>
        /// Falls back when the trimmed name is empty: a new object with the name "  " shows
        /// NewGenericClassName, and a saved one shows the plain class label.
        /// </summary>
        public override string ToString()
        {
            string s = this.m_name.Trim();
            if (s != string.Empty)
                return s;

            if (this.IsNew)
                return this.NewGenericClassName;

            return StringsScb.GenericClass;
        }

        /// <summary>
        /// Registered as lazy-loaded. The getter creates an empty list on first access when fetch
        /// has not loaded one.
        /// </summary>
        public static readonly PropertyInfo<GenericClassProperties> PropertiesProperty = RegisterProperty<GenericClassProperties>(p => p.Properties, StringsBiz.Properties, RelationshipTypes.LazyLoad);
        public GenericClassProperties Properties
        {
            get
            {
                return LazyGetProperty(PropertiesProperty, () => GenericClassProperties.NewGenericClassProperties());
            }
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
        }
        #endregion

        #region Factory Methods
        public static GenericClass NewGenericClass()
        {
            return Csla.DataPortal.Create<GenericClass>();
        }

        public static GenericClass NewGenericClass(GenericClass copyFrom)
        {
            return Csla.DataPortal.Create<GenericClass>(copyFrom);
        }

        public static GenericClass GetGenericClass(Guid id)
        {
            return Csla.DataPortal.Fetch<GenericClass>(id);
        }

        public static async Task<GenericClass> GetGenericClassAsync(Guid id)
        {
            return await Csla.DataPortal.FetchAsync<GenericClass>(id);
        }

        public static GenericClass GetProjectExtendedDataGenericClass()
        {
            return Csla.DataPortal.Fetch<GenericClass>(PROJECT_EXTENDED_DATA_ID);
        }

        public static GenericClass GetJobExtendedDataGenericClass()
        {
            return Csla.DataPortal.Fetch<GenericClass>(JOB_EXTENDED_DATA_ID);
        }
        
        public static GenericClass GetDrawingExtendedDataGenericClass()
        {
            return Csla.DataPortal.Fetch<GenericClass>(DRAWING_EXTENDED_DATA_ID);
        }

        public static void DeleteGenericClass(Guid id)
        {
            Csla.DataPortal.Delete<GenericClass>(id);
        }

        public static async Task DeleteGenericClassAsync(Guid id)
        {
            await Csla.DataPortal.DeleteAsync<GenericClass>(id);
        }

        public GenericClass()
        {
        }

        #endregion

        #region Data Access

        /// <summary>
        /// RunLocal runs creation on the client without a server round trip. Checking rules at once
        /// makes the empty required Name show as broken straight away.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            this.m_id = Guid.NewGuid();

            BusinessRules.CheckRules();
        }

        /// <summary>
        /// The copy gets a fresh id and the source name with a copy suffix. Reading
        /// copyFrom.Properties on a source whose list was never loaded yields a new empty list, so
        /// nothing is copied.
        /// </summary>
        [RunLocal]
        private void DataPortal_Create(GenericClass copyFrom)
        {
            this.m_id = Guid.NewGuid();

            this.Name = copyFrom.Name + " - " + StringsBiz.Copy;
            
            foreach (var p in copyFrom.Properties)
                this.Properties.AddNew(p);

            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Single throws when no row has the id. The fields are loaded directly, so the object
        /// starts clean with no rule run.
        /// </summary>
        private void DataPortal_Fetch(Guid id)
        {
            using (var dc = new EfDbContext(ConnectionStringHelper.ConnectionString))
            {
                var genericClass = dc.GenericClasses.Single(c => c.Id == id);
                this.m_id = genericClass.Id;
                this.m_name = genericClass.Name;

                this.m_lastChanged = genericClass.LastChanged;

                // Flattens each property row with its property type, categorical type and unit
                // type, ordered by SortOrder. With no categorical type, the name is empty and
                // IsFlags is false.
                var pps = genericClass.GenericClassProperties
                    .Select(p => new { p, t = p.PropertyType })
                    .Select(c => new { c.p, c.t, d = c.t.CategoricalDataType })
                    .Select(c => new { c.p, c.t, c.d, u = c.t.UnitType })
                    .OrderBy(c => c.p.SortOrder)
                    .Select(c=>new  GenericClassPropertyData()
                    {
                        GenericClassProperty = c.p,
                        PropertyTypeId = c.t.Id,
                        PropertyTypeDataType = (DataTypeEnum) c.t.DataType,
                        PropertyTypeName = c.t.Name,
                        CategoricalDataTypeId = c.t.CategoricalDataTypeId,
                        CategoricalDataTypeName = c.d != null ? c.d.Name : string.Empty,
                        CategoricalDataTypeIsFlags = c.d != null ? c.d.IsFlags : false,
                        UnitTypeName = c.u.Name,
                        UnitTypeSymbol = c.u.Symbol
                    });
                
                // ToArray runs the deferred query here, while dc is still open.
                LoadProperty(PropertiesProperty, GenericClassProperties.GetGenericClassProperties(pps.ToArray()));

            }
        }

        /// <summary>
        /// The transaction scope covers both the class row and its children, so a failing child
        /// save rolls back the insert too.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            using (var dcman = Csla.Data.EntityFrameworkCore.DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                var dc = dcman.DbContext;

                Dravidor.Cooperative.DalEf.GenericClass data = new Dravidor.Cooperative.DalEf.GenericClass();
                SetData(data);
                dc.GenericClasses.Add(data);

                dc.SaveChanges();

                // Reads back the LastChanged value the entity holds after SaveChanges, so a later
                // update sends the current value.
                this.m_lastChanged = data.LastChanged;

                this.UpdateChildren();
            }
        }

        /// <summary>
        /// The class row is written only when its own fields changed. Children are updated every
        /// time, since only they may be dirty.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            using (var dcman = Csla.Data.EntityFrameworkCore.DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                if (this.IsSelfDirty)
                {
                    var dc = dcman.DbContext;
                    Dravidor.Cooperative.DalEf.GenericClass data = new Dravidor.Cooperative.DalEf.GenericClass();
                    SetData(data);
                    // Carries the LastChanged value from the fetch or the last save into the
                    // detached entity before it is attached as modified.
                    data.LastChanged = m_lastChanged;

                    dc.AttachAsModified<Dravidor.Cooperative.DalEf.GenericClass>(data);

                    dc.SaveChanges();

                    this.m_lastChanged = data.LastChanged;
                }

                this.UpdateChildren();
            }
        }

        /// <summary>
        /// The trimmed name is also written back to m_name, so the object matches what is stored.
        /// Writing the field directly skips the dirty marking and rules that the setter runs.
        /// </summary>
        private void SetData(Dravidor.Cooperative.DalEf.GenericClass data)
        {
            data.Id = this.m_id;
            data.Name = this.m_name = this.m_name.Trim();
        }

        /// <summary>
        /// If the lazy list was never created, its field does not exist and the save skips it. The
        /// list is passed this object as its parent.
        /// </summary>
        private void UpdateChildren()
        {
            if (FieldManager.FieldExists(PropertiesProperty))
                Csla.DataPortal.UpdateChild(base.ReadProperty(PropertiesProperty), this);
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_DeleteSelf()
        {
            this.DataPortal_Delete(this.m_id);
        }

        /// <summary>
        /// System classes are skipped without error, so deleting one leaves its row in place.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(Guid id)
        {
            if (!CanDelete(id))
                return;

            using (var dcman = Csla.Data.EntityFrameworkCore.DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                dcman.DbContext.DeleteByPK<Dravidor.Cooperative.DalEf.GenericClass>(id);
            }
        }
        #endregion

        protected override string FriendlyNameSingular
        {
            get { return StringsScb.GenericClass; }
        }
        protected override string FriendlyNamePlural
        {
            get { return StringsScb.GenericClasses; }
        }

    }

}
