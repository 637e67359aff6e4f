/*
 * Read-only list of job summaries, optionally limited to one project, fetched through the CSLA
 * data portal from the job table and each job's project. The fetch lifts the read-only flag and
 * list-change events while filling, and ForceAdd lifts the flag briefly to add one item
 * afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Csla;

using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business;

namespace Dravidor.Cooperative.Business
{
	[Serializable]
	public class JobList : SelectableReadOnlyListBase<JobList, JobInfo>, IHasProjectId
	{
		#region Business Methods

		private Guid m_projectId;
		public Guid ProjectId { get { return m_projectId; } }

		public JobInfo GetJobInfo(Guid jobId)
		{
			foreach (JobInfo item in this)
				if (item.Id == jobId)
					return item;

			return null;
		}

		public void ForceAdd(JobInfo item)
		{
			// A job whose Id is already in the list is skipped silently.
			if (Contains(item.Id))
				return;

			IsReadOnly = false;
			this.Add(item);
			IsReadOnly = true;
		}

		#endregion

		#region Factory Methods

		public static JobList GetList()
		{
			// Guid.Empty turns off the project filter, so every job is fetched.
			return GetList(Guid.Empty);
		}

		public static JobList GetList(Guid projectId)
		{
			return DataPortal.Fetch<JobList>(projectId);
		}

		public static Task<JobList> GetListAsync(Guid projectId)
		{
			return DataPortal.FetchAsync<JobList>(projectId);
		}

		private void DataPortal_Fetch(Guid projectId)
		{
			// Events stay off during the fill so bound views are not notified once per row.
			RaiseListChangedEvents = false;
			m_projectId = projectId;

			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				IsReadOnly = false;

				// Rows are sorted by Number, then Name, and the project's folder fields are
				// projected alongside so each JobInfo gets them without a further query.
				var query =
					from j in dbContextManager.DbContext.JobBases
					let p = j.ProjectBase
					where (projectId == Guid.Empty || j.ProjectId == projectId)
					orderby j.Number, j.Name
					select new
					{
						j.Id,
						j.ProjectId,
						j.Number,
						j.Name,
						j.InternalName,
						FolderType = (FolderTypeARF)j.FolderType,
						j.Folder,
						ProjectFolderType = (FolderTypeAF)p.FolderType,
						ProjectFolder = p.Folder,
						p.JobsFolder
					};

				foreach (var dalEfJobBase in query)
					Add(DataPortal.FetchChild<JobInfo>(dalEfJobBase.Id, dalEfJobBase.ProjectId, dalEfJobBase.Number, dalEfJobBase.Name, dalEfJobBase.InternalName,
							dalEfJobBase.FolderType, dalEfJobBase.Folder, dalEfJobBase.ProjectFolderType, dalEfJobBase.ProjectFolder, dalEfJobBase.JobsFolder));

				IsReadOnly = true;
			}

			RaiseListChangedEvents = true;
		}

		#endregion
	}
}
