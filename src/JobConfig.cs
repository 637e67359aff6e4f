/*
 * Loads a read-only snapshot of one job's identity and folder settings and works out its folder
 * paths. GetJobConfig and GetJobConfigAsync send a private command through the CSLA data portal.
 * Its DataPortal_Execute queries the job joined with its project and passes the values to the
 * constructor. The constructor first derives the project and jobs folder paths, then the job's own
 * folder path, which uses JobsFolderPath as its base, so that order must be kept.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Csla;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Cooperative.DalEf;
using System.IO;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// Serializable so it can travel back across the data portal inside the command's Result.
    /// </summary>
    [Serializable]
	public class JobConfig: IJobConfig, IHasId, IHasProjectId
	{
		public Guid Id { get; private set; }

		public Guid ProjectId { get; private set; }

		public string Number { get; private set; }

		public string Name { get; private set; }

		public string InternalName { get; private set; }

		public FolderTypeARF FolderType { get; private set; }

		public string Folder { get; private set; }

		public string FolderPath { get; private set; }

        /// <summary>
        /// Derived in the constructor from the project's folder settings rather than passed in
        /// directly.
        /// </summary>
        public string ProjectFolderPath { get; private set; }
        public string JobsFolderPath { get; private set; }

        /// <summary>
        /// Sets ProjectFolderPath from the project's folder type and folder, then JobsFolderPath as
        /// that path combined with jobsFolder. When the project path is null or empty,
        /// JobsFolderPath becomes an empty string instead of a bare relative jobsFolder.
        /// </summary>
        private void LoadProjectAndJobsFolderPaths(
            FolderTypeAF projectFolderType,
            string projectFolder,
            string jobsFolder)
        {
            ProjectFolderPath = projectFolderType.GetPath(projectFolder);
            if (!string.IsNullOrEmpty(ProjectFolderPath))
                JobsFolderPath = Path.Combine(ProjectFolderPath, jobsFolder);
            else
                JobsFolderPath = string.Empty;
        }

        public string NameOrInternalName
        {
            get {
                return JobBase.GetNameOrInternalName(Name, InternalName);
            }
        }

        public override String ToString()
        {
            return JobBase.GetNumberAndName(false, Number, Name, InternalName);
        }

		public JobConfig(Guid id, Guid projectId,
			string number, string name, string internalName,
			FolderTypeARF folderType, string folder,
			FolderTypeAF projectFolderType, string projectFolder, string jobsFolder)
		{
			Id = id;
			ProjectId = projectId;
			Number = number;
			Name = name;
			InternalName = internalName;
			FolderType = folderType;
			Folder = folder;
            // Must run before FolderPath is computed, because the job folder is resolved with
            // JobsFolderPath as its base.
            LoadProjectAndJobsFolderPaths(projectFolderType, projectFolder, jobsFolder);
            FolderPath = folderType.GetPath(folder, JobsFolderPath);
        }

		/// <summary>
		/// The synchronous and asynchronous entry points both hand the id to the private command,
		/// which runs the query on the data portal.
		/// </summary>
		public static JobConfig GetJobConfig(Guid id)
		{
			return CommandGetJobConfig.Execute(id);
		}

		public static async Task<JobConfig> GetJobConfigAsync(Guid id)
		{
			return await CommandGetJobConfig.ExecuteAsync(id);
		}

        [Serializable]
        private class CommandGetJobConfig : CslaCommandBase<CommandGetJobConfig>
        {
            public static JobConfig Execute(Guid id)
            {
                CommandGetJobConfig cmd = new CommandGetJobConfig(id);
                // DataPortal.Execute returns the command object that ran the query, so the
                // reference is replaced and Result is read from the returned instance.
                cmd = DataPortal.Execute(cmd);
                return cmd.Result;
            }

            public static async Task<JobConfig> ExecuteAsync(Guid id)
            {
                CommandGetJobConfig cmd = new CommandGetJobConfig(id);
                cmd = await DataPortal.ExecuteAsync(cmd);
                return cmd.Result;
            }

            public Guid Id { get; private set; }

            public JobConfig Result { get; private set; }


            private void Create(Guid id)
            {
                Id = id;
            }

            private CommandGetJobConfig(Guid id)
            {
                Create(id);
            }

            #region Dataportal

            public CommandGetJobConfig()
            { }

            protected override void DataPortal_Execute()
            {
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    // Pairs each job with its project through the navigation property, so the
                    // folder settings of both come from one query.
                    var pJob = ctx.DbContext.JobBases.Select(j => new { j, p = j.ProjectBase })
                        .Where(row => row.j.Id == Id);
                    // Single throws when no job has this Id, so a missing job surfaces as an
                    // exception rather than a null Result. The stored folder types are cast to
                    // FolderTypeARF for the job and to FolderTypeAF for the project.
                    var data = pJob.Select(row => new
                    {
                        row.j.Id,
                        row.j.ProjectId,
						row.j.Number,
						row.j.Name,
						row.j.InternalName,
						FolderType = (FolderTypeARF)row.j.FolderType,
                        row.j.Folder,
                        ProjectFolderType = (FolderTypeAF)row.p.FolderType,
                        ProjectFolder = row.p.Folder, row.p.JobsFolder
                    }).Single();
                    Result = new JobConfig(data.Id, data.ProjectId,
						data.Number, data.Name, data.InternalName,
						data.FolderType, data.Folder,
						data.ProjectFolderType, data.ProjectFolder, data.JobsFolder);
                }
            }

            #endregion
        }
    }
}
