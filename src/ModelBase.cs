/*
 * Represents one stored model file as a CSLA business object, and provides static entry points
 * that act on stored models by id. ModelBase<T> holds its values in protected fields and keeps a
 * snapshot of them after each load or save, so an update reaches the database only when a value
 * has changed. The FileName setter and TryScanForRelativePath work together to turn an absolute
 * file name into one relative to the project or job folder. DAL_Create or DAL_Fetch must run
 * first, because they set the project and job folder paths that FilePath and the scan read. The
 * static ModelBase class wraps each database operation in a command object run through DataPortal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;
using Csla;
using Csla.Data.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data.Ef;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// T is constrained to the deriving type itself, so the property registrations and inherited
    /// members are typed to the concrete model.
    /// </summary>
    [Serializable]
    public class ModelBase<T> : CategoryBusinessBase<T>, IModelBase, IHasId, IHasProjectId, IHasCategoryEdit, IHasCategory, IHasTags where T : ModelBase<T>
    {
        #region BusinessRules

        /// <summary>
        /// No rules of its own are added here; every rule comes from the base chain.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
        }

        #endregion
        #region PropertyDefinitions

        #region protected static

        /// <summary>
        /// The DAL, the dirty check and the scan read these backing fields directly and bypass
        /// GetProperty.
        /// </summary>
        protected Guid m_id;
        protected Guid m_jobId;
        /// <summary>
        /// A new model starts as Absolute, so the first FileName assignment is eligible for the
        /// relative-path scan.
        /// </summary>
        protected FolderTypeAPJ m_folderType = FolderTypeAPJ.Absolute;
        protected string m_fileName = string.Empty;
        protected string m_tags = string.Empty;
        protected string m_notes = string.Empty;

        /// <summary>
        /// This is set only from the stored row (fetch, insert, update) and is sent back unchanged
        /// in DAL_Update.
        /// </summary>
        protected DateTime m_lastChanged;

        #endregion
        #region private static

        /// <summary>
        /// These hold the snapshot taken by CopySavedValues. Until a fetch or insert, the strings
        /// are null while the live fields are "", so a newly created model reads as dirty.
        /// </summary>
        private Guid m_savedId;
        private Guid m_savedJobId;
        private FolderTypeAPJ m_savedFolderType;
        private string m_savedCategory;
        private string m_savedFileName;
        private string m_savedTags;
		private string m_savedNotes;

        #endregion
        #region public static

        /// <summary>
        /// Id is registered here, but the Id property reads m_id directly.
        /// </summary>
        public static readonly PropertyInfo<Guid> IdProperty =	RP<Guid>(p => p.Id, StringsBiz.Id);
        public static readonly PropertyInfo<Guid> JobIdProperty = RP<Guid>(p => p.JobId, StringsScb.Job);

        public static readonly PropertyInfo<FolderTypeAPJ> FolderTypeProperty		= RP<FolderTypeAPJ>(p => p.FolderType, StringsScb.FolderType);
        /// <summary>
        /// IsFolderAbsolute and FilePath are computed. Their registrations give names for change
        /// notifications such as the one raised at the end of the FileName setter.
        /// </summary>
        public static readonly PropertyInfo<bool> IsFolderAbsoluteProperty			= RP<bool>(p => p.IsFolderAbsolute);
        public static readonly PropertyInfo<string> FileNameProperty				= RP<string>(p => p.FileName, StringsBiz.FileName);
        public static readonly PropertyInfo<string> FilePathProperty				= RP<string>(p => p.FilePath);
        public static readonly PropertyInfo<string> TagsProperty					= RP<string>(p => p.Tags, StringsBiz.Tags);
        public static readonly PropertyInfo<TagsValueItem> TagsValueItemProperty	= RP<TagsValueItem>(p => p.TagsValueItem, StringsBiz.Tags);
        public static readonly PropertyInfo<string> NotesProperty					= RP<string>(p => p.Notes, StringsBiz.Notes);
        public static readonly PropertyInfo<DateTime> LastChangedProperty 			= RP<DateTime>(p => p.LastChanged, StringsBiz.LastChanged);

        #endregion

        #endregion
        #region BackingVariables

        /// <summary>
        /// A null m_name or m_tagsValueItem means "recompute on next read". The scanning flag stops
        /// the FileName setter from forcing Absolute while the scan writes its own result.
        /// </summary>
        private string m_name = null;
        private TagsValueItem m_tagsValueItem = null;
        protected bool m_isScanningForRelativePath = false;

        #endregion
        #region IsDirty

        /// <inheritdoc />
        protected bool IsModelBaseDirty
        {
            get
            {
                // LastChanged is not compared, so a model whose only difference is that timestamp
                // is not dirty. String comparisons use value equality.
                if (m_savedId != m_id) return true;
                if (m_savedJobId != m_jobId) return true;
                if (m_savedFolderType != m_folderType) return true;
                if (m_savedCategory != m_category) return true;
                if (m_savedFileName != m_fileName) return true;
                if (m_savedTags != m_tags) return true;
				if (m_savedNotes != m_notes) return true;

                return false;
            }
        }

        /// <summary>
        /// This is called after fetch, insert and update, so the object reads as clean once it
        /// matches the stored row.
        /// </summary>
        private void CopySavedValues()
        {
            m_savedId = m_id;
            m_savedJobId = m_jobId;
            m_savedFolderType = m_folderType;
            m_savedCategory = m_category;
            m_savedFileName = m_fileName;
            m_savedTags = m_tags;
            m_savedNotes = m_notes;
        }

        #endregion
        #region IProject

        /// <inheritdoc />
        public Guid ProjectId { get; private set; }
        /// <inheritdoc />
        public string ProjectFolderPath { get; private set; }
        /// <inheritdoc />
        public string JobFolderPath { get; private set; }

        #endregion
        #region IModel Properties

        /// <inheritdoc />
        [DataObjectField(true, true)]
        public Guid Id => m_id;

        /// <inheritdoc />
        public Guid JobId { get => GetProperty(JobIdProperty, m_jobId); }

        /// <inheritdoc />
        public FolderTypeAPJ FolderType
        {
            get => GetProperty(FolderTypeProperty, m_folderType);
            // The setter is protected, so outside code changes the folder type only indirectly,
            // through FileName.
            protected set => SetProperty(FolderTypeProperty, ref m_folderType, value);
        }

        /// <inheritdoc />
        public bool IsFolderAbsolute => m_folderType.IsAbsolute();

        /// <inheritdoc />
        [Required]
        [StringLength(255)]
        public string FileName
        {
            // Setting an absolute path under the project folder runs this sequence: FolderType
            // becomes Absolute, the name is stored, then the scan may call this setter again with
            // a shorter name. That nested call sees the flag set and skips the Absolute reset.
            get => GetProperty(FileNameProperty, m_fileName);
            set
            {
                // If not scanning and the file name changes, then set to absolute.
                // FileName is the one property of the Model that must play this game full time.
                if (!m_isScanningForRelativePath && m_fileName != value)
                {
                    FolderType = FolderTypeAPJ.Absolute;
                }
                SetProperty(FileNameProperty, ref m_fileName, value);
                // Name is read again from the new file name.
                m_name = null;
                // After the scan, the folder type is relative, so the nested setter call does not
                // scan again.
                if (IsFolderAbsolute) TryScanForRelativePath();
                // FilePath is derived from the folder type and file name, so binders are told that
                // it changed too.
                OnPropertyChanged(FilePathProperty.Name);
            }
        }

        /// <inheritdoc />
        public virtual void TryScanForRelativePath()
        {
            // A name that is already relative is left as it is.
            if (!IsFolderAbsolute) return;

            try
            {
                m_isScanningForRelativePath = true;
                // The out arguments start from the current values. They are used only when the
                // scan reports a relative path.
                var folderType = m_folderType;
                var fileName = m_fileName;
                var hasRelativePath = m_fileName.ScanForRelativePath(null, ProjectFolderPath, null, JobFolderPath, out folderType, out fileName);
                if (hasRelativePath)
                {
                    // FolderType is assigned before FileName. That way the nested setter finds the
                    // folder non-absolute and does not start another scan.
                    FolderType = folderType;
                    FileName = fileName;
                }
            }
            catch
            {
            }
            finally
            {
                // The flag is reset even after an exception, so later FileName edits reset the
                // folder type again.
                m_isScanningForRelativePath = false;
            }
        }

        /// <inheritdoc />
        public virtual string FilePath
        {
            get
            {
                // This resolves against ProjectFolderPath and JobFolderPath, which stay null until
                // DAL_Create or DAL_Fetch has run.
                return ModelBase.GetFilePath(m_folderType, m_fileName, ProjectFolderPath, JobFolderPath);
            }
        }

        /// <inheritdoc />
        public string Name
        {
            get
            {
                // Cached on first read; FileName and fetch clear it, so Name and ToString follow
                // the file name.
                if (m_name == null) m_name = Path.GetFileNameWithoutExtension(m_fileName);
                // For example, "parts/Frame.dwg" yields "Frame".
                return m_name;
            }
        }

        /// <inheritdoc />
        public string Tags
        {
            get => GetProperty(TagsProperty, m_tags);
            set
            {
                // An unchanged value returns early, which skips rebuilding the tag item and
                // raising its notification.
                if (m_tags == value) return;

                SetProperty(TagsProperty, ref m_tags, value);
                // The tag item is rebuilt from the string through an implicit conversion to
                // TagsValueItem.
                m_tagsValueItem = m_tags;
                OnPropertyChanged(TagsValueItemProperty);
            }
        }

        /// <inheritdoc />
        public TagsValueItem TagsValueItem
        {
            get
            {
                // The item is built lazily, because DAL_Fetch assigns m_tags without touching this
                // cache.
                if (m_tagsValueItem == null) m_tagsValueItem = m_tags;
                return m_tagsValueItem;
            }
        }

        /// <inheritdoc />
        public string Notes
        {
            get => GetProperty(NotesProperty, m_notes);
            set => SetProperty(NotesProperty, ref m_notes, value);
        }
        #endregion

        #region LastChanged

        /// <inheritdoc />
        public DateTime LastChanged => m_lastChanged;
        #endregion
        #region ToString
        /// <summary>
        /// Display text follows the cached Name, so it tracks the file name.
        /// </summary>
        public override string ToString() => Name;
        #endregion

        #region DAL

        #region Crud

        #region CREATE

        /// <inheritdoc />
        protected void DAL_Create(Guid projectId, Guid jobId, string projectFolderPath, string jobFolderPath)
        {
            // Guid.Empty asks the overload below to generate a fresh id.
            DAL_Create(Guid.Empty, projectId, jobId, projectFolderPath, jobFolderPath);
        }

        /// <inheritdoc />
        protected void DAL_Create(Guid id, Guid projectId, Guid jobId, string projectFolderPath, string jobFolderPath)
        {
            // An empty id gets a new Guid; any other id is kept as given.
            if (id.IsEmpty()) m_id = Guid.NewGuid();
            else m_id = id;
            
            // No snapshot is taken here, so a created model stays dirty until it is inserted.
            m_jobId = jobId;
            ProjectId = projectId;
            ProjectFolderPath = projectFolderPath;
            JobFolderPath = jobFolderPath;
        }

        #endregion

        #region FETCH

        /// <inheritdoc />
        protected void DAL_Fetch(DalEf.ModelBase data, Guid projectId, string projectFolderPath, string jobFolderPath)
        {
            m_id = data.Id;
            m_jobId = data.JobId;
            m_category = data.Category;
            // The stored folder type is a byte and is cast back to the enum. SetData writes it the
            // same way.
            m_folderType = (FolderTypeAPJ) data.FolderType;
            m_fileName = data.FileName;
            // The cached name is cleared so it is re-read from the fetched file name.
            m_name = null;
            m_tags = data.Tags;
            m_notes = data.Notes;
            m_lastChanged = data.LastChanged;

            ProjectId = projectId;
            ProjectFolderPath = projectFolderPath;
            JobFolderPath = jobFolderPath;

            // This marks the loaded object clean against the row just read.
            CopySavedValues();
        }

        #endregion

        #region INSERT

        /// <inheritdoc />
        protected virtual void DAL_Insert(EfDbContext db)
        {
            // SetData trims the backing fields before the row is added. Whatever LastChanged the
            // entity holds after SaveChanges is then copied back.
            var data = new DalEf.ModelBase();
            SetData(data);
            db.ModelBases.Add(data);
            db.SaveChanges();
            m_lastChanged = data.LastChanged;
            CopySavedValues();
        }
        #endregion
        #region UPDATE

        /// <inheritdoc />
        protected virtual void DAL_Update(EfDbContext db)
        {
            // A clean model issues no database call at all.
            if (IsModelBaseDirty)
            {
                var data = new DalEf.ModelBase();
                SetData(data);
                // The timestamp read from the database is sent back unchanged. SetData does not
                // copy it.
                data.LastChanged = m_lastChanged;

                // A new entity is attached as modified instead of loading the row, so all mapped
                // columns are written.
                db.AttachAsModified(data);
                db.SaveChanges();
                m_lastChanged = data.LastChanged;
                CopySavedValues();
            }
        }

        /// <inheritdoc />
        protected void SetData(DalEf.ModelBase data)
        {
            // Trimming writes back into the backing fields without SetProperty, so no change
            // notifications fire. The snapshot taken afterwards then matches the stored text. For
            // example, " a.dwg " is stored and kept as "a.dwg".
            data.Id = m_id;
            data.JobId = m_jobId;
            data.Category = m_category = m_category.Trim();
            data.FolderType = (byte)m_folderType;
            data.FileName = m_fileName = m_fileName.Trim();
            data.Tags = m_tags = m_tags.Trim();
            data.Notes = m_notes = m_notes.Trim();
        }
        #endregion
        #region DELETE

        /// <inheritdoc />
        protected virtual void DAL_DeleteSelf(EfDbContext db)
        {
            // This delegates to the static helper so instance and id-based deletes share one path.
            DAL_Delete(db, m_id);
        }

        /// <inheritdoc />
        protected static void DAL_Delete(EfDbContext db, Guid id)
        {
            // This SP deletes everything involved with 'id'
            db.DeleteByExtensionStoredProcedure(EfDbContext.ExtensionTable.ModelBase, id);
            // And then we delete the model itself
            db.ModelDelete(id);
        }
        #endregion

        #endregion

        #endregion

        #region CategoryBusinessBase
        protected override string FriendlyNameSingular => StringsScb.Model;
        protected override string FriendlyNamePlural => StringsScb.Models;
        #endregion
    }

    /// <summary>
    /// These static entry points each run a command through DataPortal, so the database work
    /// happens in DataPortal_Execute.
    /// </summary>
    public static class ModelBase
    {
        #region Program interface methods

        #region DeleteModel
        /// <summary>
        /// The delete runs synchronously. DeleteModelAsync does the same work and can be awaited.
        /// </summary>
        public static void DeleteModel(Guid id)
        {
            CommandDelete.Execute(id);
        }

        public static async Task DeleteModelAsync(Guid id)
        {
            await CommandDelete.ExecuteAsync(id);
        }
        #endregion

        #endregion
        #region Non-Database Methods

        /// <summary>
        /// Creates a full file path if FolderType is Absolute, otherwise it is the relative combination of FolderType and FileName.
        /// </summary>
        public static string GetFilePath(FolderTypeAPJ folderType, string fileName, FolderTypeAF projectFolderType, string projectFolder, string jobsFolder, FolderTypeARF jobFolderType, string jobFolder)
        {
            // ------- BUILD PROJECT FOLDER PATH
            var projectFolderPath = projectFolderType.GetPath(projectFolder);
            // The jobs folder is combined with the resolved project folder, and the job folder is
            // then resolved against that jobs path.
            var jobsPath = System.IO.Path.Combine(projectFolderPath, jobsFolder);
            var jobFolderPath = jobFolderType.GetPath(jobFolder, jobsPath);

            return GetFilePath(folderType, fileName, projectFolderPath, jobFolderPath);
        }

        /// <summary>
        /// Creates a full file path if FolderType is Absolute, otherwise it is the relative combination of FolderType and FileName.
        /// </summary>
        public static string GetFilePath(FolderTypeAPJ folderType, string fileName, string projectFolderPath, string jobFolderPath)
        {
            // The folder type decides whether the file name is used as it stands or is combined
            // with the project or job folder path.
            return folderType.GetPath(fileName, projectFolderPath, jobFolderPath);
        }

        /// <inheritdoc cref="IModelBase.FilePath" />
        public static string GetFilePath(Guid id)
        {
            // This returns null when no model has this id.
            return CommandGetFilePath.Execute(id);
        }

        /// <summary>
        /// Get the JobId for a ModelBase.
        /// </summary>
        public static Guid GetJobId(Guid id)
        {
            // This returns Guid.Empty when no model has this id.
            return CommandGetJobId.Execute(id);
        }

        /// <summary>
        /// Assigns the given <paramref name="modelIds"/> with the <paramref name="newJobId"/>.
        /// </summary>
        public static void UpdateJobId(Guid newJobId, Guid[] modelIds)
        {
            CommandUpdateJobId.Execute(newJobId, modelIds);
        }

        #endregion
        #region Commands

        #region DeleteModel

        /// <summary>
        /// These are the same two deletes as DAL_Delete, run in one transaction scope so they
        /// commit or fail together.
        /// </summary>
        [Serializable]
        private class CommandDelete : CslaCommandBase<CommandDelete>
        {
            public static void Execute(Guid id)
            {
                var cmd = new CommandDelete(id);
                DataPortal.Execute(cmd);
            }

            public static async Task ExecuteAsync(Guid id)
            {
                // The object initializer sets Id after the public parameterless constructor, which
                // has the same effect as the private constructor path.
                var cmd = new CommandDelete { Id = id };
                await DataPortal.ExecuteAsync(cmd);
            }

            public Guid Id { get; private set; }

            private void Create(Guid id)
            {
                Id = id;
            }

            private CommandDelete(Guid id) { Create(id); }
            public CommandDelete() { }

            [Transactional(TransactionalTypes.TransactionScope)]
            protected override void DataPortal_Execute()
            {
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    var db = ctx.DbContext;
                    db.DeleteByExtensionStoredProcedure(EfDbContext.ExtensionTable.ModelBase, Id);
                    db.ModelDelete(Id);
                }
            }
        }
        #endregion

        #region Get FilePath for a ModelBase

        [Serializable]
        private class CommandGetFilePath : CslaCommandBase<CommandGetFilePath>
        {
            public static string Execute(Guid id)
            {
                var cmd = new CommandGetFilePath(id);
                // DataPortal.Execute returns the executed command, so Result is read from the
                // returned object rather than the original one.
                cmd = DataPortal.Execute(cmd);
                return cmd.Result;
            }

            public static async Task<string> ExecuteAsync(Guid id)
            {
                var cmd = new CommandGetFilePath(id);
                cmd = await DataPortal.ExecuteAsync(cmd);
                return cmd.Result;
            }

            public Guid Id { get; private set; }

            public string Result { get; private set; }

            private void Create(Guid id)
            {
                Id = id;
            }

            private CommandGetFilePath(Guid id) { Create(id); }
            public CommandGetFilePath() { }

            protected override void DataPortal_Execute()
            {
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    // An unknown id leaves Result null.
                    var model = ctx.DbContext.ModelBases.SingleOrDefault(m => m.Id == Id);
                    if (model == null) return;
                    // Single throws if the model's job or the job's project row is missing.
                    var job = ctx.DbContext.JobBases.Single(j => j.Id == model.JobId);
                    var project = ctx.DbContext.ProjectBases.Single(p => p.Id == job.ProjectId);
                    // Stored bytes are cast back to their folder-type enums before the path is
                    // built.
                    Result = GetFilePath((FolderTypeAPJ)model.FolderType, model.FileName, (FolderTypeAF)project.FolderType, project.Folder, project.JobsFolder, (FolderTypeARF)job.FolderType, job.Folder);
                }
            }
        }
        #endregion
        #region Get JobId for a ModelBase

		[Serializable]
		private class CommandGetJobId : CslaCommandBase<CommandGetJobId>
		{
            public static Guid Execute(Guid id)
            {
                var cmd = new CommandGetJobId(id);
                cmd = DataPortal.Execute(cmd);
                return cmd.Result;
            }

			public Guid Id { get; private set; }

			public Guid Result { get; private set; }

			private void Create(Guid id)
			{
				Id = id;
			}

			private CommandGetJobId(Guid id) { Create(id); }
			public CommandGetJobId() { }

			protected override void DataPortal_Execute()
			{
				using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				{
					// Only the JobId column is selected. An unknown id yields default(Guid), which
					// is Guid.Empty.
					Result = ctx.DbContext.ModelBases.Where(m => m.Id == Id).Select(m => m.JobId).FirstOrDefault();
				}
			}
		}
        #endregion
        #region Update JobId assigned to a ModelBase or set of ModelBases.

		[Serializable]
		private class CommandUpdateJobId : CslaCommandBase<CommandUpdateJobId>
		{
            public static void Execute(Guid newJobId, Guid[] modelIds)
            {
                var cmd = new CommandUpdateJobId(newJobId, modelIds);
                DataPortal.Execute(cmd);
            }

			public Guid NewJobId { get; private set; }

			/// <summary>
			/// Each id in ModelIds gets one parameter slot in the SQL batch built in
			/// DataPortal_Execute.
			/// </summary>
			public Guid[] ModelIds { get; private set; }

			private void Create(Guid newJobId, Guid[] modelIds)
			{
				NewJobId = newJobId;
                ModelIds = modelIds;

			}

			private CommandUpdateJobId(Guid newJobId, Guid[] modelIds) { Create(newJobId, modelIds); }
			public CommandUpdateJobId() { }

			[Transactional(TransactionalTypes.TransactionScope)]
			protected override void DataPortal_Execute()
			{
				using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				{
					var db = ctx.DbContext;
					var sb = new StringBuilder();
					// Slot {0} always holds the new job id, and the model ids follow at {1}, {2}
					// and so on.
					var parameters = new List<object> { NewJobId };

                    // Update ModelBases
					var tabDefModelBase = db.GetTableDefinition(typeof(DalEf.ModelBase));
				    var tabNameMB = tabDefModelBase.TableName;
                    foreach (var modelId in ModelIds)
                    {
						// With ids a and b, this loop appends "UPDATE <table> SET JobId = {0}
						// WHERE Id = {1}" and then the same statement with {2}, leaving the
						// parameters as [job, a, b].
						sb.Append("UPDATE ");
						sb.Append(tabNameMB);
						sb.Append(" SET JobId = {0} WHERE Id = {");
						sb.Append(parameters.Count);
						sb.Append("}");
						sb.AppendLine();
						parameters.Add(modelId);
					}

                    // Update corresponding Drawings
					var tabDefDrawing = db.GetTableDefinition(typeof(DalEf.DrawingBase));
					var tabNameDG = tabDefDrawing.TableName;
					// Starting at 1 reuses the slots added by the first loop, so model a at {1}
					// also drives the drawing update for ModelId a. No new parameters are added.
					var index = 1;
					foreach (var modelId in ModelIds)
					{
						sb.Append("UPDATE ");
						sb.Append(tabNameDG);
						sb.Append(" SET JobId = {0} WHERE ModelId = {");
						sb.Append(index++);
						sb.Append("}");
						sb.AppendLine();
					}

					// The whole batch runs as one command. ExecuteSqlRaw turns each {n} into a
					// database parameter, while the table names are inserted as plain text from
					// model metadata.
					db.Database.ExecuteSqlRaw(sb.ToString(), parameters.ToArray());
				}
			}
        }
        #endregion

        #endregion
    }
}
