using System;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// Each concrete factory supplies model creation and validation, while the folder lookups
    /// default to the project and job business objects.
    /// </summary>
    public abstract class ModelFactory<M> : IModelFactory<M> where M : ModelBase<M>
    {

        /// <inheritdoc />
		public abstract M NewModel(Guid projectId, Guid jobId);

        /// <summary>
        /// Query the data to see if 'projectId' is a valid project.
        /// </summary>
        public abstract bool ValidateProject(Guid projectId);

        /// <summary>
        /// Query the data to see if 'jobId' is valid within given 'projectId'.
        /// </summary>
        public abstract bool ValidateJob(Guid projectId, Guid jobId);


        /// <inheritdoc />
        public virtual string GetProjectFolder(Guid projectId)
        {
            // Only the resolved path is returned; the folder-type details of the project folder
            // are dropped.
            var projFolder = ProjectBase.GetProjectFolder(projectId);
            return projFolder.FolderPath;
        }

        /// <inheritdoc />
        public virtual string GetJobFolder(Guid jobId)
        {
            return JobBase.GetFolderPath(jobId);
        }
    }

	/// <summary>
	/// Carries the raw inputs that the seven-argument GetFilePath combines into a project folder
	/// path and a jobs folder path.
	/// </summary>
	[Serializable]
	public class CoProjectFoldersDto : IHasId
	{
		public Guid Id { get; set; }
        public FolderTypeAF ProjectFolderType { get; set;}
		public string ProjectFolder { get; set; }
		public string JobsFolder { get; set; }
    }
}
