using System;
using Csla;
using Dravidor.Business.Csla;
using Dravidor.Data.Ef;
using Csla.Data.EntityFrameworkCore;
using System.Transactions;
using Dravidor.Cooperative.DalEf;
using Microsoft.EntityFrameworkCore;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// This object is filtered an cached for the child summary objects (eg. ProjectSaleProperty for an ProjectsVehicle).
	/// Also specify exactly which are the generic_object_header desired, instead of taking up all the associated Generic objects.
	/// </summary>
	[Serializable]
	public class ProjectGenericObjects : GenericObjectsBase<ProjectGenericObjects, ProjectGenericObject>, IHasProjectId
	{

		#region Factory Methods

		public static ProjectGenericObjects GetProjectGenericObjects(Guid projectId, Guid[] genericObjectIds)
		{
			return DataPortal.Fetch<ProjectGenericObjects>(new Criteria(projectId, genericObjectIds));
		}

		public static ProjectGenericObjects NewProjectGenericObjects(Guid projectId)
		{
			return DataPortal.Create<ProjectGenericObjects>(new Criteria(projectId, null));
		}
		#endregion

		#region Data Access

		// this method is marked as RunLocal to prevent running it on the server -
		// since we don't want to create the object on the server, only on the client
		[RunLocal]
		private void DataPortal_Create(Criteria criteria)
		{
			ProjectId = criteria.ProjectId;
		}

		public Guid ProjectId { get; private set; }

		#region Child Properties
		[Serializable]
		private class Criteria : CriteriaBase<Criteria>
		{
			public Guid ProjectId { get; private set; }
			public Guid[] GenericObjectIds { get; private set; }

			public Criteria(Guid projectId, Guid[] genericObjectIds)
			{
				this.ProjectId = projectId;
				// A null id array means no records, but an empty array becomes one Guid.Empty so
				// the fetch still makes one lookup with that id.
				if (genericObjectIds == null) this.GenericObjectIds = new Guid[] { };
				else
				{
					if (genericObjectIds.Length == 0) this.GenericObjectIds = new Guid[] { Guid.Empty };
					else this.GenericObjectIds = genericObjectIds;
				}
			}
		}


		#endregion
		#region Data Access

		private void DataPortal_Fetch(Criteria criteria)
		{

			RaiseListChangedEvents = false;

			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				ProjectId = criteria.ProjectId;
				// Ids are split into chunks once there are more than 2000, so the outer loop
				// usually runs once.
				var genericObjectIds2DList = GuidArraySplitter.SplitIfGT2000(criteria.GenericObjectIds);

				foreach (var genericObjectIdsSubArray in genericObjectIds2DList) // most probably will iterate just ONCE; but not always.. hence 2D
				{
					foreach (var genericObjectId in genericObjectIdsSubArray)
					{
						// Each id is fetched as its own child, so the number of database reads
						// grows with the number of ids.
						var genericObject = ProjectGenericObject.GetProjectGenericObjectChild(ProjectId, genericObjectId);
						Add(genericObject);
					}
				}
			}

			RaiseListChangedEvents = true;
		}


		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			// this 'using' is needed, coz Update() method starts all the children via the refresh mechanism and WAIT coz they are in same context scope.
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				using (var scope = new TransactionScope(TransactionScopeOption.Required, TimeSpan.FromMinutes(5))) // 5 min wait for long running processes
				{
					// The 300-second command timeout matches the five-minute transaction scope.
					dbContextManager.DbContext.Database.SetCommandTimeout(300);
					this.Child_Update();
					scope.Complete();
				}
			}
		}

		#endregion
		#endregion
	}
}
