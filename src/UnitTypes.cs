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
	/// UnitTypes (editable root list).<br/>
	/// This is a generated class of <see cref="UnitTypes"/> business object.
	/// </summary>
	[Serializable]
	public class UnitTypes : CoreBusinessListBase<UnitTypes, UnitType>, IHasId
	{
		#region Business Methods

		/// <summary>
		/// Always validate rules on insert, remove or set item when 
		/// list raise 'changed' events so that the UI can update it 
		/// even for removal of items.
		/// </summary>
		protected override bool CheckRulesOnInsertRemoveOrSetItemIfRaiseListChangedEvents { get { return true; } }

		/// <summary>
		/// Creates a new UnitType object and adds it to the list.
		/// </summary>
		/// <returns>A reference to the created Child UnitType object.</returns>
		protected override object AddNewCore()
		{
			var result = UnitType.NewUnitType();
			Add(result);
			return result;
		}

		/// <summary>
		/// Get UnitType by Id.
		/// </summary>
		/// <param name="id">Id.</param>
		public UnitType GetUnitType(Guid id)
		{
			// Linear scan; returns null when no item has the id.
			foreach (UnitType unitType in this)
			{
				if (unitType.Id == id)
					return unitType;
			}
			return null;
		}

		/// <summary>
		/// Get UnitType by Name.
		/// </summary>
		/// <param name="name">The unit type name.</param>
		public UnitType GetUnitType(string name)
		{
			foreach (UnitType unitType in this)
			{
				// Exact, case-sensitive comparison; the first match is returned, or null.
				if (unitType.Name == name)
					return unitType;
			}
			return null;
		}

		protected override void RemoveItem(int index)
		{
			var ut = this[index];

			// Built-in units are left in the list without any error, so removing them does nothing
			// and they are never deleted.
			if (!ut.CanEdit)
				return;

			base.RemoveItem(index);
		}

		/// <summary>
		/// Returns the name of the object in friendly form.
		/// </summary>
		public override string ToString()
		{
			return StringsLorvira.UnitTypes;
		}

		#endregion Business Methods

		#region Factory Methods

		/// <summary>
		/// Fixed id for the whole collection, the same for every instance.
		/// </summary>
		Guid IHasId.Id { get { return ID; } }
		static readonly Guid ID = new Guid("2b953b9f-6516-483d-90e8-3075604f8d2e");

		/// <summary>
		/// Factory method. Loads a <see cref="UnitTypes"/> collection.
		/// </summary>
		/// <returns>A reference to the fetched <see cref="UnitTypes"/> collection.</returns>
		public static UnitTypes GetUnitTypes()
		{
			return DataPortal.Fetch<UnitTypes>();
		}

		/// <summary>
		/// Factory method. Asynchronously loads a <see cref="UnitTypes"/> object.
		/// </summary>
		/// <returns>A task to await the fetched <see cref="UnitTypes"/> collection.</returns>
		public static async Task<UnitTypes> GetUnitTypesAsync()
		{
			return await DataPortal.FetchAsync<UnitTypes>();
		}

		#endregion Factory Methods

		#region Data Access

		/// <summary>
		/// Loads all <see cref="UnitTypes"/> collection items.
		/// </summary>
		private void DataPortal_Fetch()
		{
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				// Events are off while loading so listeners do not react to each item added.
				RaiseListChangedEvents = false;
				var ctx = dbContextManager.DbContext;
				var qry = ctx.UnitTypes
					.OrderBy(u => u.Name);

				foreach (var item in qry)
				{
					// Each item is loaded through the child fetch, which also repairs damaged
					// symbols.
					var unitType = UnitType.GetUnitType(item);
					Add(unitType);
				}
				RaiseListChangedEvents = true;
			}
		}

		/// <summary>
		/// Saves all <see cref="UnitType"/> collection items.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			// Opens the shared context before the children save, so their inserts, updates and
			// deletes reuse it inside the one transaction scope.
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				// update children
				Child_Update();
			}
		}

		#endregion Data Access
	}
}
