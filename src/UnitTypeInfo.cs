namespace Dravidor.Cooperative.Business
{
	using System;
	using Csla;
	using Csla.Data;
	using Dravidor.Business.Csla;

	using Dravidor.Cooperative.DalEf;
	using Dravidor.Business;

	/// <summary>
	/// UnitTypeInfo (read only object).<br/>
	/// This is a generated class of <see cref="UnitTypeInfo"/> business object.
	/// </summary>
	/// <remarks>
	/// This class is a child or item of <see cref="UnitTypeList"/> collection.
	/// </remarks>
	[Serializable]
	public class UnitTypeInfo : ReadOnlyBaseHasId<UnitTypeInfo>
	{
		#region Properties

		/// <summary>
		/// Maintains metadata about <see cref="Name"/> property.
		/// </summary>
		public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }

		/// <summary>
		/// Name of object type.
		/// </summary>
		protected override string FriendlyNameSingular { get { return StringsLorvira.UnitType; } }

		/// <summary>
		/// Name of object type.
		/// </summary>
		protected override string FriendlyNamePlural { get { return StringsLorvira.UnitTypes; } }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Returns <see cref="Name"/> property.
		/// </summary>
		public override string ToString()
		{
			// Lets the item display by its name in lists and pickers.
			return Name;
		}

		#endregion Methods

		#region Data Access

		/// <summary>
		/// Load a <see cref="UnitTypeInfo"/> object from the given <see cref="Id"/>.
		/// </summary>
		private void Child_Fetch(Guid id, string name)
		{
			// Parameter factory method - FetchChild(Param1, Param2, Param3, ...)
			Id = id;
			// Set directly because the list builds items from the name-sorted query, one fetch per
			// row.
			Name = name;
		}

		#endregion Data Access
	}
}
