/*
 * A generic CSLA base for a job that belongs to a project. It holds the job's number, name,
 * internal name and a lazily created folder editor, and it keeps the folder at its default while a
 * new job's naming fields change. Data comes in through DAL_Create or DAL_Fetch, which both
 * resolve the project and jobs folder paths before the folder editor is used. Data goes out
 * through SetData in DAL_Insert and DAL_Update. A snapshot of the saved values is taken after each
 * fetch, insert and update, so IsJobBaseDirty can tell DAL_Update whether anything needs writing.
 */
using System;
using Dravidor.Business;
using Csla.Rules.CommonRules;
using Csla;
using Csla.Rules;
using Dravidor.Business.Csla;
using Csla.Core;
using System.IO;
using System.ComponentModel.DataAnnotations;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class JobBase<T> : IdLastChangedBusinessBase<T>, IHasProjectId, IHasJobId, IJobConfig, IHasId, IOwnerFolder where T : JobBase<T>
    {
        protected Guid m_projectId;
        protected string m_number = string.Empty;
        protected string m_name = string.Empty;
        protected string m_internalName = string.Empty;

        /// <summary>
        /// These fields are the snapshot taken by CopySavedValues. Until the first snapshot they
        /// hold defaults such as null, so a new job compares as changed even when its strings are
        /// empty.
        /// </summary>
        Guid m_savedProjectId;
        string m_savedNumber;
        string m_savedName;
        string m_savedInternalName;
        FolderTypeARF m_savedFolderType;
        string m_savedFolder;

        /// <summary>
        /// Reading this property also reads the Folder property, which creates the folder editor if
        /// it does not exist yet. Only DAL_Update uses the result, to decide whether to write the
        /// job row.
        /// </summary>
        protected bool IsJobBaseDirty
        {
            get
            {
                if (m_savedProjectId != m_projectId)
                    return true;
                else if (m_savedNumber != m_number)
                    return true;
                else if (m_savedName != m_name)
                    return true;
                else if (m_savedInternalName != m_internalName)
                    return true;
                else if (m_savedFolderType != Folder.FolderTypeARF)
                    return true;
                else if (m_savedFolder != Folder.SiteFolderNameSLASHFolder)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// This must run after SetData has trimmed the strings and the save has succeeded, so the
        /// snapshot matches what was stored.
        /// </summary>
        private void CopySavedValues()
        {
            m_savedProjectId = m_projectId;
            m_savedNumber = m_number;
            m_savedName = m_name;
            m_savedInternalName = m_internalName;
            m_savedFolderType = Folder.FolderTypeARF;
            m_savedFolder = Folder.SiteFolderNameSLASHFolder;
        }

        #region Properties

        Guid IHasJobId.JobId
        {
            get { return Id; }
        }

        public static readonly PropertyInfo<Guid> ProjectIdProperty = RP<Guid>(p => p.ProjectId, StringsBiz.Project);
        /// <summary>
        /// Gets the Id of the project.
        /// </summary>
        public Guid ProjectId
        {
            get { return GetProperty(ProjectIdProperty, m_projectId); }
        }

        public static readonly PropertyInfo<string> NumberProperty = RP<string>(p => p.Number, StringsBiz.Number);
        /// <summary>
        /// Gets or sets the job number.
        /// </summary>
        [StringLength(20)]
        [Required]
        public string Number
        {
            get { return GetProperty(NumberProperty, m_number); }
            set
            {
                // The default-folder test has to run before the value changes, because afterwards
                // ToString already reflects the new number and the old default would no longer
                // match. Only new jobs are affected; an existing job keeps its folder.
                bool isDefaultFolder = IsNew && IsDefaultFolder;
                SetProperty(NumberProperty, ref m_number, value);
                if (isDefaultFolder)
                    SetDefaultFolder();
            }
        }

        public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);
        /// <summary>
        /// Gets or sets the job name.
        /// </summary>
        [StringLength(255)]
        [Required]
        public string Name
        {
            get { return GetProperty(NameProperty, m_name); }
            set
            {
                // Name only resets the folder when InternalName is blank or whitespace. When an
                // internal name is set, changing Name never touches the folder.
                bool isDefaultFolder = IsNew && m_internalName.Trim() == string.Empty && IsDefaultFolder;
                SetProperty(NameProperty, ref m_name, value);
                if (isDefaultFolder)
                    SetDefaultFolder();
            }
        }

        public static readonly PropertyInfo<string> InternalNameProperty = RP<string>(p => p.InternalName, StringsScb.InternalName);
        /// <summary>
        /// Gets or sets the internal name of the job.
        /// </summary>
        [StringLength(255)]
        public string InternalName
        {
            get { return GetProperty(InternalNameProperty, m_internalName); }
            set
            {
                bool isDefaultFolder = IsNew && IsDefaultFolder;
                SetProperty(InternalNameProperty, ref m_internalName, value);
                if (isDefaultFolder)
                    SetDefaultFolder();
            }
        }

        /// <summary>
        /// Gets the internal name of the job or the job name if the internal name is empty.
        /// </summary>
        public string NameOrInternalName
        {
            get { return JobBase.GetNameOrInternalName(m_name, m_internalName); }
        }
        /// <summary>
        /// Gets the job number and job name. If no job number available there will only be job name.
        /// </summary>
        public string JobNumberDashName
        {
            get { return m_number + " - " + m_name; }
        }
        public override string ToString()
        {
            return JobBase.GetNumberAndName(IsNew, m_number, m_name, m_internalName);
        }

        public string ProjectFolderPath { get; protected set; }
        public string JobsFolderPath { get; protected set; }

        /// <summary>
        /// The project path is resolved through its folder type. The jobs path is only combined
        /// when the project path is non-empty; otherwise it becomes an empty string. An empty jobs
        /// path makes CanFolderTypeBeRelative false and makes a new folder editor absolute.
        /// </summary>
        public void LoadProjectAndJobsFolderPaths(FolderTypeAF projectFolderType, string projectFolder, string jobsFolder)
        {
            ProjectFolderPath = projectFolderType.GetPath(projectFolder);
            if (!string.IsNullOrEmpty(ProjectFolderPath))
                JobsFolderPath = Path.Combine(ProjectFolderPath, jobsFolder);
            else
                JobsFolderPath = string.Empty;
        }

        /// <summary>
        /// Folder Type of job.
        /// </summary>
        public FolderTypeARF FolderType
        {
            get { return Folder.FolderTypeARF; }
        }
        string IJobConfig.Folder
        {
            get { return Folder.SiteFolderNameSLASHFolder; }
        }
        string IOwnerFolder.OwnerFolder
        {
            get { return JobsFolderPath; }
        }
        public static readonly PropertyInfo<FolderEditor> FolderProperty = RegisterProperty<FolderEditor>(p => p.Folder, StringsBiz.Folder, 
            RelationshipTypes.LazyLoad);
        /// <summary>
        /// Gets or sets the folder for the job.
        /// </summary>
        /// <value>The folder.</value>
        public FolderEditor Folder
        {
            get
            {
                // The editor is created on first read, and its initial type depends on
                // JobsFolderPath at that moment. If Folder is read before
                // LoadProjectAndJobsFolderPaths runs, the editor is fixed as absolute.
                if (!FieldManager.FieldExists(FolderProperty))
                {
                    FolderEditor editor;
                    string jobsFolderPath = JobsFolderPath;
                    if (!string.IsNullOrEmpty(jobsFolderPath))
                        editor = FolderEditor.NewFolderEditor(FolderProperty, false, FolderTypeARF.SiteFolderRelative);
                    else
                        editor = FolderEditor.NewFolderEditor(FolderProperty, false, FolderTypeAF.Absolute);
                    LoadProperty(FolderProperty, editor);
                }
                return GetProperty(FolderProperty);
            }
        }
        public static readonly PropertyInfo<bool> CanFolderTypeBeRelativeProperty = RP<bool>(p => p.CanFolderTypeBeRelative);
        /// <summary>
        /// Gets a value indicating whether this instance can have relative <see cref="FolderType"/>.
        /// </summary>
        /// <value>true if this instance can folder type be relative; otherwise, false.</value>
        public bool CanFolderTypeBeRelative
        {
            get { return !string.IsNullOrEmpty(JobsFolderPath); }
        }

        public static readonly PropertyInfo<bool> IsFolderAbsoluteProperty = RP<bool>(p => p.IsFolderAbsolute);
        /// <summary>
        /// Gets a value indicating whether this job's folder type is absolute.
        /// </summary>
        /// <value><c>true</c> if the job's folder type is absolute; otherwise, <c>false</c>.</value>
        public bool IsFolderAbsolute
        {
            get { return FolderType.IsAbsolute(); }
        }

        public static readonly PropertyInfo<bool> IsFolderNotAbsoluteProperty = RP<bool>(p => p.IsFolderNotAbsolute);
        /// <summary>
        /// Gets a value indicating whether this job's folder type is not absolute.
        /// </summary>
        /// <value><c>true</c> if the job's folder type is not absolute; otherwise, <c>false</c>.</value>
        public bool IsFolderNotAbsolute
        {
            get { return !FolderType.IsAbsolute(); }
        }

        public static readonly PropertyInfo<string> FolderPathProperty = RP<string>(p => p.FolderPath, StringsBiz.Folder);
        /// <summary>
        /// Gets the folder path for the job.
        /// If the folder is relative it's a combination of the job's folder path and the relative path.
        /// </summary>
        /// <value>The folder path.</value>
        public string FolderPath
        {
            get 
            {
                // There are three cases. A site-folder-relative folder is resolved by the editor
                // itself. A non-absolute folder with a jobs path is combined with JobsFolderPath.
                // Anything else returns the editor's folder text unchanged.
                if (FolderType == FolderTypeARF.SiteFolderRelative)
                    return Folder.GetFolderPath();
                else if (CanFolderTypeBeRelative && IsFolderNotAbsolute)
                    return FolderTypeAR.Relative.GetPath(Folder.Folder, JobsFolderPath);
                else
                    return Folder.Folder;
            }
        }

        public static readonly PropertyInfo<bool> CanCreateFolderProperty = RP<bool>(p => p.CanCreateFolder);
        /// <summary>
        /// Gets a value indicating whether this instance can create its folder.
        /// </summary>
        /// <value><c>true</c> if this instance can create folder; otherwise, <c>false</c>.</value>
        public bool CanCreateFolder
        {
            get { return PathHelper.IsValidPath(FolderPath); }
        }
        /// <summary>
        /// Creates its folder.
        /// </summary>
        public void CreateFolder()
        {
            // When PathHelper rejects the path, nothing happens and no error is raised.
            if (!CanCreateFolder)
                return;
            Directory.CreateDirectory(FolderPath);
        }

        /// <summary>
        /// An absolute folder with a jobs path gets a full path. Otherwise the bare ToString text
        /// is used, which matches the form a relative folder stores. Derived jobs can override
        /// this.
        /// </summary>
        protected virtual string GetDefaultFolder()
        {
            if (IsFolderAbsolute && !string.IsNullOrEmpty(JobsFolderPath))
                return Path.Combine(JobsFolderPath, ToString());
            return ToString();
        }

        private void SetDefaultFolder()
        {
            // Without a jobs path the folder is left alone. The full combined path is always
            // passed in, and the editor may turn it into a relative folder.
            if (!string.IsNullOrEmpty(JobsFolderPath))
            {
                string defaultFolder = Path.Combine(JobsFolderPath, ToString());
                Folder.SetFolderAndTryScanForRelativeFolder(defaultFolder);
            }
        }

        void IOwnerFolder.SetDefaultFolder(string propertyName)
        {
            SetDefaultFolder();
        }

        private bool IsDefaultFolder
        {
            get
            {
                // An empty folder counts as the default, so the first number typed on a new job
                // fills in the folder.
                return Folder.Folder == string.Empty || Folder.Folder == GetDefaultFolder();
            }
        }
        #endregion

        protected override void AddBusinessRules()
        {
            // Add rules to the base class's collection of rules. This does not effect the
            // rules of any other subclasses, because we are not modifying the shared list of rules.
            base.AddBusinessRules();
            // The number rule is attached to NumberProperty, so it reruns whenever Number is set
            // through SetProperty.
            BusinessRules.AddRule(new ValidateNumberRule { PrimaryProperty = NumberProperty });
        }

        /// <summary>
        /// Rule for validation of Number
        /// </summary>
        private class ValidateNumberRule : BusinessRule
        {
            protected override void Execute(IRuleContext context)
            {
                JobBase<T> job = (JobBase<T>)context.Target;
                // The rule reads the raw field rather than the Number property.
                JobBase.ValidateNumber(context, NumberProperty, job.m_number);
            }
        }

        /// <summary>
        /// The folder paths must be loaded before Folder is first touched, so the lazily created
        /// editor sees the jobs path. The folder type is then set explicitly: project-relative when
        /// a jobs path exists, otherwise absolute. No snapshot is taken, so the new job counts as
        /// changed.
        /// </summary>
        protected void DAL_Create(Guid projectId, FolderTypeAF projectFolderType, string projectFolder, string jobsFolder)
        {
            m_projectId = projectId;
            LoadProjectAndJobsFolderPaths(projectFolderType, projectFolder, jobsFolder);
            if (!string.IsNullOrEmpty(JobsFolderPath))
                Folder.FolderType = FolderTypeAPSJF.ProjectRelative;
            else
                Folder.FolderType = FolderTypeAPSJF.Absolute;
        }

        /// <summary>
        /// Fields are loaded directly, which skips SetProperty and the default-folder logic in the
        /// setters. The stored folder type byte is cast to FolderTypeARF. The editor is loaded
        /// explicitly with that type and folder, so the lazy path in Folder is not used.
        /// </summary>
        protected void DAL_Fetch(DalEf.JobBase data, FolderTypeAF projectFolderType, string projectFolder, string jobsFolder)
        {
            Id = data.Id;
            m_projectId = data.ProjectId;
            m_number = data.Number;
            m_name = data.Name;
            m_internalName = data.InternalName;

            m_lastChanged = data.LastChanged;

            LoadProjectAndJobsFolderPaths(projectFolderType, projectFolder, jobsFolder);
            // The stored folder type is cast from its stored form to FolderTypeARF before the
            // editor is built.
            FolderTypeARF folderType = (FolderTypeARF)data.FolderType;
            string folder = data.Folder;

            LoadProperty(FolderProperty, FolderEditor.GetFolderEditor(FolderProperty, false, folderType, folder));

            // The snapshot is taken last, after every field and the folder editor are loaded.
            CopySavedValues();
        }
        /// <summary>
        /// LastChanged is read back from the entity after SaveChanges, and only then is the
        /// snapshot taken.
        /// </summary>
        protected virtual void DAL_Insert(DalEf.EfDbContext db)
        {
            DalEf.JobBase data = new DalEf.JobBase();
            SetData(data);
            db.JobBases.Add(data);
            db.SaveChanges();

            m_lastChanged = data.LastChanged;
            CopySavedValues();
        }
        protected virtual void DAL_Update(DalEf.EfDbContext db)
        {
            // When no job-base value has changed, the database is not touched at all; derived
            // overrides can still save their own data. The detached entity is attached as modified
            // and carries the LastChanged value loaded earlier, not a new one.
            if (IsJobBaseDirty)
            {
                DalEf.JobBase data = new DalEf.JobBase();
                SetData(data);
                data.LastChanged = m_lastChanged;
                db.AttachAsModified(data);
                db.SaveChanges();

                m_lastChanged = data.LastChanged;
                CopySavedValues();
            }
        }
        protected void SetData(DalEf.JobBase data)
        {
            data.Id = Id;
            data.ProjectId = m_projectId;
            // Each assignment trims the field in place as well as the entity value. Both sides end
            // up trimmed, so the snapshot taken after the save matches the stored row.
            data.Number = m_number = m_number.Trim();
            data.Name = m_name = m_name.Trim();
            data.InternalName = m_internalName = m_internalName.Trim();

            // The folder's type byte and site-folder text come from the editor at save time.
            data.FolderType = Folder.FolderTypeByte;
            data.Folder = Folder.SiteFolderNameSLASHFolder;
        }
        protected virtual void DAL_DeleteSelf()
        {
            // Deleting by Id goes through the same static JobBase delete that DAL_Delete uses.
            DAL_Delete(Id);
        }
        protected void DAL_Delete(Guid id)
        {
            JobBase.DeleteJob(id);
        }

        protected override string FriendlyNameSingular
        {
            // These strings are used as the singular and plural display names for this type.
            get { return StringsScb.Job; }
        }
        protected override string FriendlyNamePlural
        {
            get { return StringsScb.Jobs; }
        }
    }
}
