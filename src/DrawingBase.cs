/*
 * Shared base for editable drawing business objects, typed on the derived class T. Number is the
 * one editable property. Job, model, id and project are set only by DAL_Create for a new object or
 * by DAL_Fetch for a loaded one. Derived classes call DAL_Insert, DAL_Update or DAL_DeleteSelf
 * with their EF context. Each write copies fields through SetData, and insert and update read
 * LastChanged back from the saved entity.
 */
using Csla;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data.Ef;
using System;
using System.ComponentModel.DataAnnotations;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class DrawingBase<T> : IdLastChangedBusinessBase<T>, IDrawingBase, IHasId, IHasProjectId, IHasJobId where T : DrawingBase<T>
    {
        #region Variables

        private Guid m_jobId;

        private Guid? m_modelId = default(Guid?);

        /// <summary>
        /// Starts empty so that ToString shows the new-object text until a number is set.
        /// </summary>
        private string m_number = string.Empty;

        #endregion
        #region Properties

        public static readonly PropertyInfo<bool> DoesNotHaveModelIdProperty = RP<bool>(p => p.DoesNotHaveModelId);

        public static readonly PropertyInfo<bool> HasModelIdProperty = RP<bool>(p => p.HasModelId);

        public static readonly PropertyInfo<Guid> JobIdProperty = RP<Guid>(p => p.JobId, StringsScb.Job);

        public static readonly PropertyInfo<Guid?> ModelIdProperty = RP<Guid?>(p => p.ModelId, StringsScb.Model);

        public static readonly PropertyInfo<string> NumberProperty = RP<string>(p => p.Number, StringsBiz.Number);

        public static readonly PropertyInfo<SortValueItem> NumberSortProperty = RP<SortValueItem>(p => p.NumberSort, StringsBiz.Number);

        public Guid ProjectId { get; private set; }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(m_number))
                return m_number;
            else
                return string.Format(StringsBiz.NewObject, StringsScb.Drawing.ToLower());
        }

        public Guid JobId
        {
            get { return GetProperty(JobIdProperty, m_jobId); }
        }

        public Guid? ModelId
        {
            get { return GetProperty(ModelIdProperty, m_modelId); }
        }

        public bool HasModelId
        {
            // Reads the field directly, unlike ModelId, which goes through GetProperty.
            get { return (m_modelId.HasValue); }
        }

        public bool DoesNotHaveModelId
        {
            get { return (m_modelId.HasValue == false); }
        }

        public const int CERTIFICATION_MAX_LENGTH = 50;
        public const int OPERATOR_CODE_MAX_LENGTH = 20;

        /// <summary>
        /// Required, and at most 50 characters under the data annotations.
        /// </summary>
        [Required]
        [StringLength(50)]
        public string Number
        {
            get { return GetProperty(NumberProperty, m_number); }
            set { SetProperty(NumberProperty, ref m_number, value); }
        }
        protected virtual void OnNumberChanged()
        { }
        
        public SortValueItem NumberSort
        {
            // Built fresh from m_number on each read, so it changes only through Number;
            // OnPropertyChanged raises NumberSortProperty to keep listeners in step.
            get { return new SortValueItem(m_number); }
        }

        #endregion
        #region Overridden Methods

        protected override void OnPropertyChanged(Csla.Core.IPropertyInfo propertyInfo)
        {
            base.OnPropertyChanged(propertyInfo);
            // When Number changes, the OnNumberChanged hook runs first. A change is then raised
            // for NumberSort, which derives from the same field.
            if (propertyInfo == NumberProperty)
            {
                OnNumberChanged();

                OnPropertyChanged(NumberSortProperty);
            }
        }
        #endregion

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
        }

        #region DataAccess

        protected void DAL_Create(Guid id, Guid projectId, Guid jobId, Guid? modelId)
        {
            // An id for which IsEmpty() is true is replaced by a new Guid, so
            // DAL_Create(Guid.Empty, ...) still gives the object its own id.
            m_id = id.IsEmpty() ? Guid.NewGuid() : id;
            ProjectId = projectId;
            m_jobId = jobId;
            m_modelId = modelId;
        }        

        protected void DAL_Fetch(DalEf.DrawingBase data, Guid projectId)
        {
            m_id = data.Id;
            m_jobId = data.JobId;
            m_modelId = data.ModelId;
            m_number = data.Number;
            m_lastChanged = data.LastChanged;
            // ProjectId comes from the caller, not from the drawing row.
            ProjectId = projectId;
        }

        protected virtual void DAL_Insert(EfDbContext db)
        {
            DalEf.DrawingBase data = new DalEf.DrawingBase();
            SetData(data);
            db.DrawingBases.Add(data);
            // After saving, LastChanged is copied from the entity so that the next update sends
            // the stored value.
            db.SaveChanges();
            m_lastChanged = data.LastChanged;
        }

        protected virtual void DAL_Update(EfDbContext db)
        {
            // Only this object's own changes trigger a write; an object that is not self-dirty
            // issues no query.
            if (IsSelfDirty)
            {
                DalEf.DrawingBase data = new DalEf.DrawingBase();
                SetData(data);
                // SetData leaves LastChanged alone, so the value held since the last fetch or save
                // is set here before the detached entity is attached as modified.
                data.LastChanged = m_lastChanged;

                db.AttachAsModified(data);
                db.SaveChanges();
                m_lastChanged = data.LastChanged;

            }
        }

        /// <summary>
        /// Copies the id, job, model and number; LastChanged is left to the caller.
        /// </summary>
        protected void SetData(DalEf.DrawingBase data)
        {
            data.Id = m_id;
            data.JobId = m_jobId;
            data.ModelId = m_modelId;
            data.Number = m_number;
        }

        protected virtual void DAL_DeleteSelf(EfDbContext db)
        {
            DAL_Delete(db, m_id);
        }
        
        /// <summary>
        /// Static and keyed by id, so a drawing can be deleted by key without loading it first.
        /// </summary>
        protected static void DAL_Delete(EfDbContext db, Guid id)
        {
            db.DeleteByPK(db.DrawingBases, id);
        }

        #endregion
        #region Localisation

        protected override string FriendlyNameSingular => StringsScb.Drawing;

        protected override string FriendlyNamePlural => StringsScb.Drawings;

        #endregion
    }
}
