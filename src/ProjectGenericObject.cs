/*
 * Wraps a base generic object and records the project that owns it in m_projectId, which backs
 * both ProjectId and ParentId. New objects are created locally through the data portal from a
 * Criteria holding project, class and parent. A root fetch first looks up the project id in the
 * ProjectGenericObjects link table and then lets the base Fetch load the object, while a child
 * fetch takes the project id from its caller. Insert writes the generic object and then adds a
 * link row, whereas Update only rewrites the generic object.
 */
using System;
using System.Linq;

using Csla;
using Dravidor.Data.Ef;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using System.Threading.Tasks;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// Business Object to be used when viewing EAV data related to a project.
	/// For caching reusable data refer ProjectGenericObjectDatas object.
	/// </summary>
	[Serializable]
	public class ProjectGenericObject : GenericObjectBase<ProjectGenericObject>, IHasProjectId
	{
		/// <summary>
		/// Assigned only in DataPortal_Create, DataPortal_Fetch and Child_Fetch, so it is never
		/// changed after load or creation.
		/// </summary>
		private Guid m_projectId;

		public static readonly PropertyInfo<Guid> ProjectIdProperty = RP<Guid>(p => p.ProjectId, StringsScb.Project);
		public Guid ProjectId { get { return m_projectId; } }

		public override int Type { get { return (int)GenericObjectType.Project; } }
		public override Guid ParentId { get { return m_projectId; } }

		#region Factory Methods

		public static ProjectGenericObject NewProjectGenericObject(Guid projectId, GenericClass genericClass, Guid parentGenericObjectId)
		{
			return DataPortal.Create<ProjectGenericObject>(new Criteria(projectId, genericClass, parentGenericObjectId));
		}

		public static ProjectGenericObject GetProjectGenericObject(Guid id)
		{
			return DataPortal.Fetch<ProjectGenericObject>(id);
		}
		
        public static async Task<ProjectGenericObject> GetProjectGenericObjectAsync(Guid id)
		{
			return await DataPortal.FetchAsync<ProjectGenericObject>(id);
		}

		internal static ProjectGenericObject GetProjectGenericObjectChild(Guid projectId, Guid genericObjectId)
		{
			return DataPortal.FetchChild<ProjectGenericObject>(projectId, genericObjectId);
		}

		/// <summary>
		/// Deletion goes through GenericObject.DeleteGenericObject with the id alone, so no project
		/// id is needed.
		/// </summary>
		public static void DeleteProjectGenericObject(Guid id)
		{
			GenericObject.DeleteGenericObject(id);
		}

		#endregion

		#region Data Access

		[Serializable]
		private class Criteria : CriteriaBase<Criteria>
		{
			public Guid ProjectId { get; private set; }
			public GenericClass GenericClass { get; private set; }
			public Guid ParentGenericObjectId { get; private set; }

			/// <summary>
			/// With this constructor ParentGenericObjectId keeps its default of Guid.Empty.
			/// </summary>
			public Criteria(Guid projectId, GenericClass genericClass)
			{
				this.ProjectId = projectId;
				this.GenericClass = genericClass;
			}

			public Criteria(Guid projectId, GenericClass genericClass, Guid parentGenericObjectId)
				: this(projectId, genericClass)
			{
				this.ParentGenericObjectId = parentGenericObjectId;
			}
		}

		// this method is marked as RunLocal to prevent running it on the server -
		// since we don't want to create the object on the server, only on the client
		[RunLocal]
		private void DataPortal_Create(Criteria criteria)
		{
			Create(criteria.GenericClass, criteria.ParentGenericObjectId);
			m_projectId = criteria.ProjectId;
			// Rules are checked only after both the base Create and the project id have been
			// applied, so they see the finished state.
			BusinessRules.CheckRules();
		}

		private void DataPortal_Fetch(Guid id)
		{
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var ctx = dbContextManager.DbContext;
				// Single throws when the id has no link row or has more than one, so a generic
				// object without exactly one project link cannot be fetched here.
				m_projectId = ctx.ProjectGenericObjects.Where(p => p.GenericObjectId == id).Select(p => p.ProjectId).Single();
				Fetch(ctx, id);
			}
		}

		private void Child_Fetch(Guid projectId, Guid genericObjectId)
		{
			// The caller supplies the project id, so no link-table query runs for each child.
			m_projectId = projectId;

			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				Fetch(dbContextManager.DbContext, genericObjectId);
			}
		}

		protected override void Insert()
		{
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var ctx = dbContextManager.DbContext;
				// The generic object is written through the same context before the link row is
				// built and added, and SaveChanges then persists the link row.
				UpdateGenericObject(ctx);
				var data = new DalEf.ProjectGenericObject();
				SetData(data);
				ctx.ProjectGenericObjects.Add(data);
				ctx.SaveChanges();
			}
		}


		/// <summary>
		/// Only the generic object is rewritten and the link row is left untouched, so a project id
		/// cannot be changed after insert through this class.
		/// </summary>
		protected override void Update()
		{
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				UpdateGenericObject(dbContextManager.DbContext);
			}
		}

		private void SetData(DalEf.ProjectGenericObject data)
		{
			data.GenericObjectId = this.Id;
			data.ProjectId = this.m_projectId;

		}

		#endregion
	}
}
