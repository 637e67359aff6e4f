/*
 * Each data method opens a DbContextManager<EfDbContext> on
 * ConnectionStringHelper.ConnectionString, so that string must be set before the first factory
 * call. Each one passes the shared context, or the row it fetched, to a DAL_* helper of its base.
 * DataPortal picks the method whose parameters match the criteria given to Create or Fetch. Job
 * and Model read their project's or job's folder settings first, so their parent must already be
 * stored. ModelFactory routes Model creation and the project and job checks through these classes.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.Business;
using EfDbContext = Dravidor.Cooperative.DalEf.EfDbContext;

namespace Example
{
	// The caller's part: the shortest concrete classes over the library's generic bases, whose
	// data portal methods call the bases' DAL_* helpers.

	[Serializable]
	public class Project : ProjectBase<Project>
	{
		/// <summary>
		/// Create with no criteria runs the parameterless DataPortal_Create override; Fetch with a
		/// Guid runs DataPortal_Fetch(Guid).
		/// </summary>
		public static Project NewProject() => DataPortal.Create<Project>();
		public static Project GetProject(Guid id) => DataPortal.Fetch<Project>(id);

		protected override void DataPortal_Create()
		{
			// The new key is set before base.DataPortal_Create runs, so the base already sees it.
			m_id = Guid.NewGuid();
			base.DataPortal_Create();
		}
		private void DataPortal_Fetch(Guid id)
		{
			// Single throws when no project row has this id, so fetching an unknown id fails
			// instead of giving back an empty object.
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_Fetch(ctx.DbContext.ProjectBases.Single(p => p.Id == id));
		}
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_Insert(ctx.DbContext);
		}
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_Update(ctx.DbContext);
		}
		protected override void DataPortal_DeleteSelf() => DAL_DeleteSelf();
	}

	[Serializable]
	public class Job : JobBase<Job>
	{
		public static Job NewJob(Guid projectId) => DataPortal.Create<Job>(projectId);
		public static Job GetJob(Guid id) => DataPortal.Fetch<Job>(id);

		/// <summary>
		/// NewJob reaches this method because its single Guid criterion matches. CheckRules comes
		/// last so the rules see the folder values that DAL_Create set.
		/// </summary>
		private void DataPortal_Create(Guid projectId)
		{
			Id = Guid.NewGuid();
			var folders = ProjectBase.GetProjectFoldersDto(projectId);
			DAL_Create(projectId, folders.ProjectFolderType, folders.ProjectFolder, folders.JobsFolder);
			BusinessRules.CheckRules();
		}
		private void DataPortal_Fetch(Guid id)
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var data = ctx.DbContext.JobBases.Single(j => j.Id == id);
				// The folders come from the job's stored ProjectId, not from a caller argument.
				var folders = ProjectBase.GetProjectFoldersDto(data.ProjectId);
				DAL_Fetch(data, folders.ProjectFolderType, folders.ProjectFolder, folders.JobsFolder);
			}
		}
		protected override void DataPortal_Insert()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_Insert(ctx.DbContext);
		}
		protected override void DataPortal_Update()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_Update(ctx.DbContext);
		}
		protected override void DataPortal_DeleteSelf() => DAL_DeleteSelf();
	}

	[Serializable]
	public class Drawing : DrawingBase<Drawing>
	{
		public static Drawing NewDrawing(Guid projectId, Guid jobId) => DataPortal.Create<Drawing>(projectId, jobId);
		public static Drawing GetDrawing(Guid id) => DataPortal.Fetch<Drawing>(id);

		private void DataPortal_Create(Guid projectId, Guid jobId)
		{
			// Unlike Job, no Id is assigned here, and Guid.Empty and null go straight to
			// DAL_Create.
			DAL_Create(Guid.Empty, projectId, jobId, null);
			BusinessRules.CheckRules();
		}
		private void DataPortal_Fetch(Guid id)
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var data = ctx.DbContext.DrawingBases.Single(d => d.Id == id);
				// data.JobBase is loaded lazily on first use, which costs another query and needs
				// the context still open, so the call stays inside the using block.
				DAL_Fetch(data, data.JobBase.ProjectId);
			}
		}
		protected override void DataPortal_Insert()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_Insert(ctx.DbContext);
		}
		protected override void DataPortal_Update()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_Update(ctx.DbContext);
		}
		protected override void DataPortal_DeleteSelf()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_DeleteSelf(ctx.DbContext);
		}
	}

	[Serializable]
	public class Model : ModelBase<Model>
	{
		public static Model NewModel(Guid projectId, Guid jobId) => DataPortal.Create<Model>(projectId, jobId);
		public static Model GetModel(Guid id) => DataPortal.Fetch<Model>(id);

		private void DataPortal_Create(Guid projectId, Guid jobId)
		{
			// The job's settings supply both the project folder path and the job folder path for
			// the new model.
			var job = JobConfig.GetJobConfig(jobId);
			DAL_Create(projectId, jobId, job.ProjectFolderPath, job.FolderPath);
			BusinessRules.CheckRules();
		}
		private void DataPortal_Fetch(Guid id)
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var data = ctx.DbContext.ModelBases.Single(m => m.Id == id);
				// The project id given to DAL_Fetch comes from the job's settings, found through
				// the row's JobId.
				var job = JobConfig.GetJobConfig(data.JobId);
				DAL_Fetch(data, job.ProjectId, job.ProjectFolderPath, job.FolderPath);
			}
		}
		protected override void DataPortal_Insert()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_Insert(ctx.DbContext);
		}
		protected override void DataPortal_Update()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_Update(ctx.DbContext);
		}
		protected override void DataPortal_DeleteSelf()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				DAL_DeleteSelf(ctx.DbContext);
		}
	}

	public class ModelFactory : ModelFactory<Model>
	{
		public override Model NewModel(Guid projectId, Guid jobId) => Model.NewModel(projectId, jobId);
		public override bool ValidateProject(Guid projectId) => ProjectBase.Exists(projectId);
		/// <summary>
		/// The &amp;&amp; stops before GetJobConfig when the job does not exist; an existing job of
		/// project A checked against project B gives false.
		/// </summary>
		public override bool ValidateJob(Guid projectId, Guid jobId) => JobBase.Exists(jobId) && JobConfig.GetJobConfig(jobId).ProjectId == projectId;
	}
}
