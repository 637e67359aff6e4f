/*
 * Read-only, selectable list item describing one job: project id, sortable number, names and a
 * resolved folder path. Child_Fetch fills it from raw job and project folder values, using the
 * same path derivation as JobConfig. OnObjectSaved refreshes it from a saved IJobConfig. Equality
 * compares Id and all displayed values, while hashing uses only Id.
 */
using System;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Csla;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
	public class JobInfo : SelectableReadOnlyBase<JobInfo>, IHasProjectId, IHasJobId
	{
		public static readonly PropertyInfo<Guid> ProjectIdProperty = RP(p => p.ProjectId, StringsScb.Project);
		public Guid ProjectId { get; private set; }

		public static readonly PropertyInfo<SortValueItem> NumberProperty = RP(p => p.Number, StringsBiz.Number);
		public SortValueItem Number { get; private set; }

		public static readonly PropertyInfo<string> NameProperty = RP(p => p.Name, StringsBiz.Name);
		public string Name { get; private set; }

		public static readonly PropertyInfo<string> InternalNameProperty = RP(p => p.InternalName, StringsScb.InternalName);
		public string InternalName { get; private set; }

		public static readonly PropertyInfo<string> FolderPathProperty = RP(p => p.FolderPath, StringsBiz.Folder);
		public string FolderPath { get; private set; }

        /// <summary>
        /// Explicit implementation that maps the interface's JobId to this item's Id.
        /// </summary>
        Guid IHasJobId.JobId { get { return this.Id; } }

        public string NumberAndName
        {
            get {
                return JobBase.GetNumberAndName(IsNew, Number.Value, Name, InternalName);
            }
        }

        public override string ToString()
        {
            return NumberAndName;
        }

        /// <summary>
        /// The item counts as new while Id is empty according to IsEmpty, and NumberAndName passes
        /// this flag on to the formatting.
        /// </summary>
        public bool IsNew {
            get { return this.Id.IsEmpty(); }
        }

        /// <summary>
        /// Copies the saved job's values over this item, including Id, so a new item stops being
        /// new. ProjectId is left unchanged.
        /// </summary>
        public void OnObjectSaved(IJobConfig job)
        {
            Id = job.Id;
            Number = new SortValueItem(job.Number);
            Name = job.Name;
            InternalName = job.InternalName;
            FolderPath = job.FolderPath;
        }

		public override bool Equals(object obj)
		{
			var jobInfo = obj as JobInfo;
			if (jobInfo == null) return false;
			return Equals(jobInfo);
		}

		public bool Equals(JobInfo jobInfo)
		{
			if (jobInfo == null) return false;
			// Number is compared by Value, not by reference, because each fetch or save creates a
			// new SortValueItem.
			return Id == jobInfo.Id && Number.Value == jobInfo.Number.Value && Name == jobInfo.Name && InternalName == jobInfo.InternalName && FolderPath == jobInfo.FolderPath;
		}

		/// <summary>
		/// Hashing only Id stays consistent with Equals, since equal items always share an Id.
		/// </summary>
		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
		
        private void Child_Fetch(Guid id, Guid projectId, string number, string name, string internalName,
            FolderTypeARF folderType, string folder, FolderTypeAF projectFolderType, string projectFolder, 
            string jobsFolder)
        {
            Id = id;
            ProjectId = projectId;
            Number = new SortValueItem(number);
            Name = name;
            InternalName = internalName;

            // Resolves the project folder path, then the jobs folder path, then the job folder
            // path against it. An empty project path leaves the jobs base as an empty string.
            string projectFolderPath = projectFolderType.GetPath(projectFolder);
            string jobsFolderPath = string.Empty;
            if (!string.IsNullOrEmpty(projectFolderPath)) 
                jobsFolderPath = Path.Combine(projectFolderPath, jobsFolder);

            this.FolderPath = folderType.GetPath(folder, jobsFolderPath);
        }

		protected override string FriendlyNameSingular { get { return StringsScb.Job; } }
		protected override string FriendlyNamePlural { get { return StringsScb.Jobs; } }
	}
}
