namespace Dravidor.Cooperative.Business
{
	using System;
	using System.Linq;

	using Csla;
	using Csla.Data;
	using Csla.Data.EntityFrameworkCore;

	using Dravidor.Business.Csla;
	using Dravidor.Business;
	using System.Threading.Tasks;
	using Dravidor.Cooperative.DalEf;

	/// <summary>
	/// UnitType.
	/// </summary>
	[Serializable]
	public class UnitTypeList : ReadOnlyListBaseHasId<UnitTypeList, UnitTypeInfo>
	{
		#region Business Methods

		/// <summary>
		/// Get UnitTypeInfo from list.
		/// </summary>
		/// <param name="id">Unit type id.</param>
		public UnitTypeInfo GetUnitTypeInfo(Guid id)
		{
			// Linear scan; returns null for an unknown id.
			foreach (UnitTypeInfo unitTypeInfo in this)
			{
				if (unitTypeInfo.Id == id)
				{
					return unitTypeInfo;
				}
			}
			return null;
		}

		#endregion Business Methods

		#region Factory Methods

		/// <summary>
		/// Factory method. Loads a <see cref="UnitTypeList"/> collection.
		/// </summary>
		/// <returns>A reference to the fetched <see cref="UnitTypeList"/> collection.</returns>
		public static UnitTypeList GetList()
		{
			return DataPortal.Fetch<UnitTypeList>();
		}

		/// <summary>
		/// Factory method. Asynchronously loads a <see cref="UnitTypeList"/> object.
		/// </summary>
		/// <returns>A task to await the fetched <see cref="UnitTypeList"/> collection.</returns>
		public static async Task<UnitTypeList> GetListAsync()
		{
			return await DataPortal.FetchAsync<UnitTypeList>();
		}

		#endregion Factory Methods

		#region Data Access

		private void DataPortal_Fetch()
		{
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{

				// Events are off and the list is made writable only while loading, then it is
				// locked again so callers cannot change it.
				RaiseListChangedEvents = false;
				IsReadOnly = false;
				var ctx = dbContextManager.DbContext;
				// Only id and name are selected, which is all the picker list needs; order is by
				// name.
				var qry = ctx.UnitTypes
					.OrderBy(u => u.Name)
					.Select(u => new
					{
						u.Id,
						u.Name
					});

				foreach (var item in qry)
				{
					var unitTypeInfo = DataPortal.FetchChild<UnitTypeInfo>(item.Id, item.Name);
					Add(unitTypeInfo);
				}
				IsReadOnly = true;
				RaiseListChangedEvents = true;
			}
		}

		#endregion Data Access
	}
}
