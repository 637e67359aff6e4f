/*
 * Holds an editable project record with a number, a name, an internal name, an archive flag, a
 * jobs folder and a lazily created FolderEditor child. While a project is new and its folder still
 * matches the default (empty or derived from ToString), changing the number, name or internal name
 * starts an async routine that rewrites the folder to the new default. Dirty tracking includes the
 * folder child, so an edit to the folder alone makes the project dirty. DAL_Fetch loads the fields
 * from an EF row. DAL_Insert and DAL_Update copy trimmed fields into a fresh row through SetData,
 * save it, keep its LastChanged and then push the folder child through the data portal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Csla;
using Csla.Rules;
using Ef = Dravidor.Cooperative.DalEf;
using Dravidor.Data.Ef;
using Dravidor.Business;
using Dravidor.Business.Csla;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.IO;
using Csla.Core;


namespace Dravidor.Cooperative.Business
{
	[Serializable]
	public abstract class ProjectBase<T> : IdLastChangedBusinessBase<T>, IHasProjectId, IProjectInfo, IOwnerFolder where T : ProjectBase<T>
	{
		/// <summary>
		/// The explicit interface exposes the inherited id field directly.
		/// </summary>
		Guid IHasProjectId.ProjectId => m_id;

		public static readonly PropertyInfo<string> NumberProperty = RP<string>(p => p.Number, StringsBiz.Number);
		[Required]
		[StringLength(20)]
		public string Number
		{
			get => GetProperty<string>(NumberProperty, m_number);
			set
			{
				// The default-folder test must run before SetProperty: afterwards GetDefaultFolder
				// reflects the new value, and a folder equal to the old default would no longer be
				// recognized and updated.
				bool setDefaultFolder = IsNew && IsDefaultFolder;
				SetProperty<string>(NumberProperty, ref m_number, value);
				if (setDefaultFolder)
					TrySetDefaultFolderAsync();
			}
		}

		public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);
		[Required]
		[StringLength(255)]
		public string Name
		{
			get => GetProperty<string>(NameProperty, m_name);
			set
			{
				// A name change rewrites the folder only while the internal name is blank or
				// whitespace.
				bool setDefaultFolder = IsNew && m_internalName.Trim() == string.Empty && IsDefaultFolder;
				SetProperty<string>(NameProperty, ref m_name, value);
				if (setDefaultFolder)
					TrySetDefaultFolderAsync();
			}
		}

		public static readonly PropertyInfo<string> InternalNameProperty = RP<string>(p => p.InternalName, StringsScb.InternalName);
		[StringLength(255)]
		public string InternalName
		{
			get => GetProperty<string>(InternalNameProperty, m_internalName);
			set
			{
				bool setDefaultFolder = IsNew && IsDefaultFolder;
				SetProperty<string>(InternalNameProperty, ref m_internalName, value);
				if (setDefaultFolder)
					TrySetDefaultFolderAsync();
			}
		}

		public static readonly PropertyInfo<bool> IsArchivedProperty = RP<bool>(p => p.IsArchived, StringsBiz.Archived);
		public bool IsArchived
		{
			get { return GetProperty<bool>(IsArchivedProperty, m_isArchived); }
			set { SetProperty<bool>(IsArchivedProperty, ref m_isArchived, value); }
		}

		public static readonly PropertyInfo<string> NumberAndNameProperty = RP<string>(p => p.NumberAndName, StringsScb.Project);
		public string NumberAndName
		{
			// Reads the backing fields directly and passes IsNew so the shared helper can format
			// unsaved projects.
			get { return ProjectBase.GetNumberAndName(IsNew, m_number, m_name, m_internalName); }
		}

		public static readonly PropertyInfo<string> JobsFolderProperty = RP<string>(p => p.JobsFolder, StringsScb.JobsFolder);
		[StringLength(255)]
		public string JobsFolder
		{
			get => GetProperty<string>(JobsFolderProperty, m_jobsFolder);
			set => SetProperty<string>(JobsFolderProperty, ref m_jobsFolder, value);
		}

		public override string ToString()
		{
			return ToString(true);
		}

		public string ToString(bool allowInternalName)
		{
			// Passing false builds the text from number and name only, with the internal name
			// replaced by an empty string.
			string internalName = allowInternalName ? m_internalName : string.Empty;
			string numberAndName = ProjectBase.GetNumberAndName(IsNew, m_number, m_name, internalName);
			// A new project with nothing entered yet shows the placeholder name instead of an
			// empty string.
			if (IsNew && numberAndName == string.Empty)
				return ProjectBase.NewProjectName;
			return numberAndName;
		}

		/// <summary>Gets a value indicating whether this object's data has been modified.</summary>
		/// <value><c>true</c> if this instance is self dirty; otherwise, <c>false</c>.</value>
		/// <returns>true if this object's data has been changed. Otherwise, false.</returns>
		public override bool IsSelfDirty
		{
			// Folder-only edits count as self-dirty, so DAL_Update still writes the project row
			// and the folder child.
			get { return base.IsSelfDirty || Folder.IsDirty; }
		}

		public static readonly PropertyInfo<FolderEditor> FolderProperty = RegisterProperty<FolderEditor>(p => p.Folder, StringsBiz.Folder, RelationshipTypes.LazyLoad);
		public FolderEditor Folder
		{
			get
			{
				// The first access creates an empty folder editor with the default folder type if
				// DAL_Fetch has not loaded one; LoadProperty stores it without marking the project
				// dirty.
				if (!FieldManager.FieldExists(FolderProperty))
					LoadProperty<FolderEditor>(FolderProperty, FolderEditor.NewFolderEditor(FolderProperty, false, default(FolderTypeAF)));
				return GetProperty<FolderEditor>(FolderProperty);
			}
		}

		public FolderTypeAF FolderType
		{
			get { return Folder.FolderTypeAF; }
		}
		string IProjectInfo.Folder
		{
			get { return Folder.SiteFolderNameSLASHFolder; }
		}
		public string FolderPath
		{
			get { return Folder.GetFolderPathAF(); }
		}

		string IOwnerFolder.OwnerFolder
		{
			get { return this.FolderPath; }
		}

		public static readonly PropertyInfo<bool> CanCreateFolderProperty = RP<bool>(p => p.CanCreateFolder);
		/// <summary>
		/// Gets a value indicating whether this instance can create.
		/// </summary>
		/// <value><c>true</c> if this instance can create; otherwise, <c>false</c>.</value>
		public bool CanCreateFolder
		{
			get
			{
				// Folder creation needs a number, a name, a valid folder child and a path that
				// passes IsValidPath.
				if (string.IsNullOrEmpty(m_number))
					return false;
				if (string.IsNullOrEmpty(m_name))
					return false;
				if (!Folder.IsValid)
					return false;
				if (!FolderPath.IsValidPath())
					return false;
				return true;
			}
		}
		/// <summary>
		/// Creates the folder.
		/// </summary>
		/// <exception cref="System.UnauthorizedAccessException">access violation when creating job directory</exception>
		public void CreateFolder()
		{
			// Returns silently when the folder cannot be created; CreateDirectory also builds
			// missing parent directories.
			if (!CanCreateFolder)
				return;
			Directory.CreateDirectory(FolderPath);
		}

		/// <summary>
		/// Gets the default folder.
		/// </summary>
		/// <returns></returns>
		protected virtual string GetDefaultFolder()
		{
			// Only site-relative folders get a default, the project's display text including the
			// internal name; the empty result makes TrySetDefaultFolderAsync do nothing.
			if (FolderType == FolderTypeAF.SiteFolderRelative)
				return ToString();
			return string.Empty;
		}
		void IOwnerFolder.SetDefaultFolder(string propertyName)
		{
			if (propertyName == FolderProperty.Name)
			{
				// Called with the changed property's name; only a Folder change re-applies the
				// default, without awaiting it.
				_ = TrySetDefaultFolderAsync();
			}
		}
		/// <summary>
		/// Tries the set default folder asynchronous.
		/// </summary>
		private async Task TrySetDefaultFolderAsync()
		{
			try
			{
				// Exceptions are dumped and swallowed, because the property setters start this
				// task without awaiting it.
				string defaultFolder = GetDefaultFolder();
				if (string.IsNullOrEmpty(defaultFolder))
					return;
				// The site configuration folder list is loaded before the folder is assigned.
				await SiteConfigurationFolderList.LoadInstanceAsync();                
				// A rooted default path cannot be site-relative, so the folder type is switched to
				// Absolute before the path is stored.
				if(Path.IsPathRooted(defaultFolder))
					Folder.FolderType = FolderTypeAPSJF.Absolute;
				Folder.Folder = defaultFolder;
			}
			catch (Exception ex)
			{
				ex.Dump();
			}
		}
		/// <summary>
		/// Gets a value indicating whether this instance is default folder.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is default folder; otherwise, <c>false</c>.
		/// </value>
		private bool IsDefaultFolder
		{
			get
			{
				// The folder counts as default when the full path is empty or equals the default,
				// or, for a site-relative folder, when its relative part is empty or equals the
				// default.
				string folderPath = FolderPath;
				if (folderPath == string.Empty)
					return true;
				string defaultFolder = GetDefaultFolder();
				if (folderPath == defaultFolder)
					return true;
				if (Folder.FolderType == FolderTypeAPSJF.SiteFolderRelative)
				{
					if (Folder.Folder == string.Empty)
						return true;
					if (Folder.Folder == defaultFolder)
						return true;
				}
				return false;
			}
		}
		protected override void OnChildChanged(ChildChangedEventArgs e)
		{
			base.OnChildChanged(e);
			// CanCreateFolder depends on Folder.IsValid and FolderPath, so any change in the
			// folder child raises its change notification.
			if (e.ChildObject == Folder)
				OnPropertyChanged(CanCreateFolderProperty);
		}

		protected override void AddBusinessRules()
		{
			base.AddBusinessRules();
			BusinessRules.AddRule(new ValidateNumberRule { PrimaryProperty = NumberProperty });
			BusinessRules.AddRule(new ValidateJobsFolderRule { PrimaryProperty = JobsFolderProperty });
		}
		private class ValidateNumberRule : BusinessRule
		{
			protected override void Execute(IRuleContext context)
			{
				// The rule reads the backing field of the target, not the property getter.
				ProjectBase<T> target = (ProjectBase<T>)context.Target;
				ValidateNumber(context, NumberProperty, target.m_number);
			}
		}
		private class ValidateJobsFolderRule : BusinessRule
		{
			protected override void Execute(IRuleContext context)
			{
				T target = (T)context.Target;
				// ValidatePath returns null for an acceptable path or an error message to report
				// under the jobs folder's friendly name.
				var error = FolderTypeAPJ.JobRelative.ValidatePath(target.m_jobsFolder, JobsFolderProperty.FriendlyName);
				if (error != null)
					context.AddErrorResult(error);
			}
		}		
		protected static void ValidateNumber(IRuleContext context, IPropertyInfo propertyInfo, string value)
		{            
            // Any character found in ILLEGAL_CHAR fails; the error message lists the spaced-out
            // version of those characters.
            if(value.IndexOfAny(ProjectBase.ILLEGAL_CHAR.ToCharArray()) >= 0)
                context.AddErrorResultStringContainsInvalidChar(propertyInfo, ProjectBase.ILLEGAL_CHAR_WITH_SPACES);
		}

		protected string m_number = string.Empty;
		protected string m_name = string.Empty;
		protected string m_internalName = string.Empty;
		protected string m_jobsFolder = string.Empty;
		protected bool m_isArchived = false;

		/// <summary>
		/// Instances come from factory methods in derived classes.
		/// </summary>
		protected ProjectBase() { /* Require use of factory methods */ }

		protected void DAL_Fetch(Ef.ProjectBase data)
		{
			m_id = data.Id;
			m_number = data.Number;
			m_name = data.Name;
			m_internalName = data.InternalName;
			m_jobsFolder = data.JobsFolder;
			m_isArchived = data.IsArchived;
			m_lastChanged = data.LastChanged;
			// The folder editor is rebuilt from the stored type byte, cast to FolderTypeAF, and
			// the stored folder string.
			LoadProperty<FolderEditor>(FolderProperty, FolderEditor.GetFolderEditor(FolderProperty, false, (FolderTypeAF)data.FolderType, data.Folder));
		}
		protected virtual void DAL_Insert(Ef.EfDbContext db)
		{
			var data = new Ef.ProjectBase();
			SetData(data);
			db.ProjectBases.Add(data);
			// After SaveChanges the saved entity's LastChanged is copied back; the folder child is
			// saved only once the project row exists.
			db.SaveChanges();
			m_lastChanged = data.LastChanged;
			FolderEditor folderUpdate = ReadProperty<FolderEditor>(FolderProperty);
			DataPortal.UpdateChild(folderUpdate);
		}
		protected virtual void DAL_Update(Ef.EfDbContext db)
		{
			// Nothing is written unless the project or its folder child is dirty.
			if (IsSelfDirty)
			{
				var data = new Ef.ProjectBase();
				SetData(data);
				// The detached row carries the LastChanged value this object was loaded with; the
				// value after the save replaces it.
				data.LastChanged = m_lastChanged;
				db.AttachAsModified(data);
				db.SaveChanges();
				m_lastChanged = data.LastChanged;
				FolderEditor folderUpdate = ReadProperty<FolderEditor>(FolderProperty);
				DataPortal.UpdateChild(folderUpdate);
			}
		}
		protected void SetData(Ef.ProjectBase data)
		{
			data.Id = m_id;
			// Trimmed values are written back to the fields as well, so the object and the saved
			// row match.
			data.Number = m_number = m_number.Trim();
			data.Name = m_name = m_name.Trim();
			data.InternalName = m_internalName = m_internalName.Trim();
			// The folder is stored as a type byte plus a combined site-folder string, the same
			// pair DAL_Fetch reads back.
			data.FolderType = Folder.FolderTypeByte;
			data.Folder = Folder.SiteFolderNameSLASHFolder;
			data.JobsFolder = m_jobsFolder = m_jobsFolder.Trim();
			data.IsArchived = m_isArchived;
		}
		protected virtual void DAL_DeleteSelf()
		{
			// Deletion by id is handed to the static ProjectBase.DeleteProject.
			DAL_Delete(m_id);
		}
		protected void DAL_Delete(Guid id)
		{
			ProjectBase.DeleteProject(id);
		}

		/// <summary>Gets the friendly name of the actual type.</summary>
		/// <value>The name of the project.</value>
		/// <returns>A string representing the name of the type of edit object</returns>
		protected override string FriendlyNameSingular
		{
			// Both friendly names come from the StringsBiz resources.
			get { return StringsBiz.Project; }
		}
		protected override string FriendlyNamePlural
		{
			get { return StringsBiz.Projects; }
		}
	}
}
