namespace Dravidor.Cooperative.Business
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;

	using Csla;
	using Csla.Data;
	using Csla.Data.EntityFrameworkCore;
	using Csla.Rules;

	using Dravidor.Business;
	using Dravidor.Business.Csla;
	using Dravidor.Cooperative.DalEf;
	using Dravidor.Data.Ef;

	/// <summary>
	/// UnitType (editable child object).<br/>
	/// This is a generated class of <see cref="UnitType"/> business object.
	/// </summary>
	/// <remarks>
	/// This class is an item of <see cref="UnitTypes"/> collection.
	/// </remarks>
	[Serializable]
	public class UnitType : CoreBusinessBase<UnitType>
	{
		/// <summary>
		/// The none unit name.
		/// </summary>
		public const string NONE = "(None)";

		#region Properties

		/// <summary>
		/// Backing fields read and written directly by the data access methods, bypassing property
		/// rules and change tracking.
		/// </summary>
		private Guid m_id;
		private DateTime m_lastChanged;

		/// <summary>
		/// Maintains metadata about <see cref="Id"/> property.
		/// </summary>
		public static readonly PropertyInfo<Guid> IdProperty = RP<Guid>(p => p.Id, StringsBiz.Id);
		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
		/// <value>The ID.</value>
		[System.ComponentModel.DataObjectField(true, true)]
		public Guid Id
		{
			get { return GetProperty(IdProperty, m_id); }
			// Silently ignored unless the object is new and already holds a non-empty id, so a
			// saved unit's key never changes through this setter.
			set { if (!CanEditId) return; SetProperty(IdProperty, ref m_id, value); }
		}

		/// <summary>
		/// Determines if id can be edited.
		/// </summary>
		/// <value><c>true</c> if can edit id; otherwise, <c>false</c>.</value>
		/// <remarks>When is new and has an Id value.</remarks>
		public bool CanEditId { get { return IsNew && m_id.IsNotEmpty(); } }

		/// <summary>
		/// Ids of the built-in units, held as upper-case strings because CanEdit compares against
		/// the upper-cased form of the id. The empty Guid is included, so an object whose id was
		/// never set also counts as built-in.
		/// </summary>
		private static string[] s_ids = new []
		{
			Guid.Empty.ToString().ToUpper(),
			"C10B7C97-A1A9-4A02-98AB-40FD6700D9A0",
			"5C321559-DA9D-4199-9B77-6FD022788470",
			"295F066D-63BE-44D3-BFAB-07D8BCFA4B52",
			"48E699CF-1E99-4B63-B761-0F1478DE647A",
			"70AA9E5B-ADA2-455F-AA3A-B4F41D234CBD",
			"ADB96576-23D7-4082-95C4-CBFBAE87B684",
			"80BBDD30-1AEA-4F4C-96F2-1B7BE518E17B",
			"12C1FFE2-61FA-4F95-B3A5-AAAA925AB741",
			"5E0D566E-5950-4D4B-9997-BBE15506009D",
			"EB3592DE-30D8-4D8C-9274-1865D6F40457",
			"282C1BFD-3D01-450E-B4C6-E607C15701FF",
			"B658D2DD-6772-4F78-B1E8-05C5E7D319AD",
			"0681803D-F516-4268-ACC5-5B1CF55A0B4E",
			"1577533B-11AA-4293-9CE6-70C9A5BF3C46",
			"E7358B42-D2DE-4F8E-93E1-6B543B773023",
			"90F8678F-FF94-4753-9A06-F6C0DA8A4316",
			"1CC39323-68BC-46F3-8DE8-60F77A135194",
			"EE27E659-54E2-4148-ACF4-6CFF5B812A20",
			"77B543D4-204A-49B4-8E63-7733D93E6B27",
			"55116AF4-36E9-4BC1-98E8-535FCCC7B07D",
			"CE925530-C706-41AA-BC0F-AB3A87D50C51",
			"11D6C619-180A-4E1D-A7FC-98503C4CF9DA",
			"D8563588-0E6F-4DF7-9B73-DDA24EE4AB7D",
			"EE291F2C-DC10-4E18-8056-F97BFC226F46",
			"3137E54D-3C26-4293-9794-E2A354567FBB",
			"CC675046-D6FF-409A-9F95-260B927C7821",
			"1712718A-62B9-47CD-8889-B1667A086D08",
			"2F065060-7177-46A9-B1B6-E2D80D7A947C",
			"9002205E-0355-417B-81FB-E1E22356D7B2",
			"F82DCA5D-766C-4B3A-8E1B-89088EBEE13F",
			"833BD28E-210B-45AF-8506-31FEEF45446C",
			"2EAD3F54-E981-43E0-9C24-AB5D3B7EEA4B",
			"38D1A066-F2D1-42DC-B067-F5466A6786B4",
			"F76B18FB-C97F-47B0-9508-63D836F8C072",
			"AC67A4B8-E382-48F2-88DE-180CF929A1FC",
			"5725F4C3-ACAB-4957-9514-5C988EB5849F",
			"753B4867-6796-4FBC-B738-965B628171AC",
			"8513AA40-DF53-42DB-84CC-3172794C1229",
			"C33C5CE9-A444-4B55-820E-329736A5A856",
			"6C63E325-0103-416C-85C2-8C6263D1882C",
			"154D85DA-363E-43CF-BE82-1AD9CBAB4AAB",
			"07887EC4-4C36-439B-BC90-D9355A686AFF",
			"93EBFD04-A906-47AB-A7EF-CF400DCA9AE0",
			"D3584925-D2CA-4384-B6F5-4B5105107666",
			"DEDCEE26-DE13-44E7-941E-D80D501BEB2A",
			"E5E94031-97CB-4441-B523-335B9713D0B6",
			"7A36A480-FA28-4F01-AD10-C57836B8532A",
			"B197D19A-0F65-442F-98C2-5AB145D549E1",
			"E6AD4956-1DBA-44AC-BEAC-6FC73EE2A3C6",
			"644F0170-4CDA-426A-9E38-037C48351CFA",
			"DC60581E-8495-4F1A-BC12-CDC16A2E1BF1",
			"BF948577-EF81-4357-84A2-A250027B9BA2",
			"6AD480B0-2B3C-44E4-B9FB-D7F1B0A2D2B6",
			"05B5D9CF-0F0C-4ACF-8996-5F04BB086A14",
			"7EBD8197-923D-4837-8D6D-1CC785D27E8D",
			"2A111418-8FBC-4ED3-9247-B9E1519FB6AC",
			"C4F4DC2A-DDD2-4647-ACBF-01F8DB7F34FC",
			"D0929D96-3AB8-40BA-9BF1-C4B2E431E936",
			"7E80DB19-3283-4D91-A750-5A05F97AE455",
			"DC024E8B-4E40-4D60-9376-AF611CCFA8FB",
			"2143DA24-41B8-46B7-8F4C-50587ACC4CB9",
			"3399B50B-FCE4-402E-9C29-5FF84ECF8337",
			"7BEA0176-2298-48F4-8202-891F5FF62C4D",
			"92D100A3-6256-4B4A-9517-B109708145BE",
			"C6100CAD-4004-40B1-9125-4577558DBCBB",
			"C4947BC7-BF07-48F9-B56F-EB3C04ECF253",
			"2ACF4865-913B-453F-A553-5B2BEEB010F9",
			"7BA6D30A-676C-4823-950B-536BE8ABCD37",
			"45056D59-4CCD-4680-913F-607E2533C4BF",
			"5343802C-7C7D-449C-B45D-C7B2AB85B15F",
			"75FDE0FC-1873-4142-B52C-DA8396A902E2",
			"C3B38014-60D8-4638-8FEA-EFE556BA4A52",
			"5EE1C0A0-5DB4-4F37-87AB-37AE59F33276",
			"1B2067D2-1AAE-4BE9-A3C1-FD05242D1319",
			"9F9DE534-311A-4C6D-937D-AD38909A5F2B",
			"2FB9964B-B21A-47E1-ABCD-B912B40AEE7D",
			"B6951E1E-C42E-4EDB-BF45-7B032A395D7B",
			"ABFD5B21-7FB5-440E-8715-3EF16EFB597E",
			"30FB8087-91A8-459B-8C28-5A9A07D75ED2",
			"ABACC48D-2715-42D3-A2BD-A597F61D8399",
			"63F48D1A-7EAC-4553-A4BF-1F8A19165287",
		};

		/// <summary>
		/// Cached on first read of CanEdit and never reset, so changing the id afterwards does not
		/// change the answer.
		/// </summary>
		private bool? m_canEdit;
		/// <summary>
		/// Maintains metadata about <see cref="CanEdit"/> property.
		/// </summary>
		public static readonly PropertyInfo<string> CanEditProperty = RP<string>(p => p.CanEdit);

		/// <summary>
		/// Gets if the unit type can be edited.
		/// </summary>
		/// <value><c>true</c> if can edit; otherwise, <c>false</c>.</value>
		public bool CanEdit { get { if (!m_canEdit.HasValue) m_canEdit = !s_ids.Contains(m_id.ToString().ToUpper()); return m_canEdit.Value; } }

		private string m_name = string.Empty;
		/// <summary>
		/// Maintains metadata about <see cref="Name"/> property.
		/// </summary>
		public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[Required]
		[StringLength(50)]
		public string Name
		{
			get { return GetProperty(NameProperty, m_name); }
			set { SetProperty(NameProperty, ref m_name, value); }
		}

		private string m_symbol = string.Empty;
		/// <summary>
		/// Maintains metadata about <see cref="Symbol"/> property.
		/// </summary>
		public static readonly PropertyInfo<string> SymbolProperty = RP<string>(p => p.Symbol, StringsBiz.Symbol);
		/// <summary>
		/// Gets or sets the symbol.
		/// </summary>
		/// <value>The symbol.</value>
		[StringLength(20)]
		public string Symbol
		{
			get { return GetProperty(SymbolProperty, m_symbol); }
			set { SetProperty(SymbolProperty, ref m_symbol, value); }
		}

		/// <summary>
		/// Sanitise symbol when it is not encoded properly.
		/// </summary>
		private void SanitiseSymbol()
		{
			// A '?' in the symbol is taken as the sign of a character lost in encoding; symbols
			// without one are kept as loaded.
			if (!m_symbol.Contains("?"))
				return;

			// Matching is exact and case-sensitive on the stored name; unlisted names keep their
			// damaged symbol.
			switch (m_name)
			{
				case "cubic metre":
					m_symbol = "m³";
					break;

				case "degree (angle)":
					m_symbol = "°";
					break;

				case "degree Celsius":
					m_symbol = "°C";
					break;

				case "kilogram per cubic metre":
					m_symbol = "kg/m³";
					break;

				case "metre per second squared":
					m_symbol = "m/s²";
					break;

				case "metre per second":
					m_symbol = "m/s";
					break;

				case "microgram":
					m_symbol = "µg";
					break;

				case "microlitre":
					m_symbol = "µL";
					break;

				case "micrometre":
					m_symbol = "µm";
					break;

				case "microsecond":
					m_symbol = "µs";
					break;

				case "square kilometre":
					m_symbol = "km²";
					break;

				case "square metre":
					m_symbol = "m²";
					break;

				case "square millimetre":
					m_symbol = "mm²";
					break;
			}
		}

		/// <summary>
		/// Name of object type.
		/// </summary>
		protected override string FriendlyNameSingular { get { return StringsLorvira.UnitType; } }

		/// <summary>
		/// Name of object type.
		/// </summary>
		protected override string FriendlyNamePlural { get { return StringsLorvira.UnitTypes; } }

		#endregion Properties

		#region Business Methods

		/// <summary>
		/// Add business rules.
		/// </summary>
		protected override void AddBusinessRules()
		{
			base.AddBusinessRules();
			// Ids and names must each be unique within the owning list.
			BusinessRules.AddRule(new UniqueValueRule<Guid>(IdProperty));
			BusinessRules.AddRule(new UniqueValueRule<string>(NameProperty));
		}

		/// <summary>
		/// Returns the unit type name if found, else <c>null</c>.
		/// </summary>
		/// <param name="id">The unit type id.</param>
		public static string GetName(Guid id)
		{
			// Queries the database through the data portal on every call; returns null when no
			// unit has this id.
			return CommandGetName.Execute(id);
		}

		#endregion Business Methods

		#region Factory Methods

		/// <summary>
		/// Factory method. Creates a new <see cref="UnitType"/> object.
		/// </summary>
		/// <returns>A reference to the created <see cref="UnitType"/> object.</returns>
		internal static UnitType NewUnitType()
		{
			// Child_Create assigns a fresh Guid and runs the rules, so a new unit starts with a
			// valid id.
			return DataPortal.CreateChild<UnitType>();
		}

		/// <summary>
		/// Factory method. Loads a <see cref="UnitType"/> object, based on given parameters.
		/// </summary>
		/// <param name="data">The UnitType entity.</param>
		/// <returns>A reference to the fetched <see cref="UnitType"/> object.</returns>
		internal static UnitType GetUnitType(DalEf.UnitType data)
		{
			return DataPortal.FetchChild<UnitType>(data);
		}

		#endregion Factory Methods

		#region Data Access

		/// <summary>
		/// Create a new business object.
		/// </summary>
		[RunLocal]
		protected override void Child_Create()
		{
			// Parameterless factory method - CreateChild()
			m_id = Guid.NewGuid();
			// Runs the rules at once so a blank required name shows as broken before the user
			// edits anything.
			BusinessRules.CheckRules();
		}

		/// <summary>
		/// Load a <see cref="UnitType"/> business object from the <see cref="DalEf.EfDbContext"/>.
		/// </summary>
		private void Child_Fetch(DalEf.UnitType data)
		{
			// Parameter factory method - FetchChild(Param1, Param2, Param3, ...)
			m_id = data.Id;
			m_name = data.Name;
			m_symbol = data.Symbol;
			m_lastChanged = data.LastChanged;
			// Must come after m_name and m_symbol are set, because the repair picks the symbol by
			// name. It writes the field directly, so a repaired symbol does not mark the object
			// dirty and is saved only with some other edit.
			SanitiseSymbol();
		}

		/// <summary>
		/// Insert the <see cref="UnitType"/> business object in the <see cref="DalEf.EfDbContext"/>.
		/// </summary>
		private void Child_Insert()
		{
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var ctx = dbContextManager.DbContext;
				var unitType = new DalEf.UnitType();
				SetData(unitType);
				ctx.UnitTypes.Add(unitType);
				ctx.SaveChanges();
				// Picks up the timestamp written on save so the next update sends the current
				// value.
				m_lastChanged = unitType.LastChanged;
			}
		}

		/// <summary>
		/// Update the <see cref="UnitType"/> business object in the <see cref="DalEf.EfDbContext"/>.
		/// </summary>
		private void Child_Update()
		{
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				var ctx = dbContextManager.DbContext;
				var unitType = new DalEf.UnitType();
				SetData(unitType);
				// The last known timestamp goes with the update so the stored row can be checked
				// against it.
				unitType.LastChanged = m_lastChanged;
				ctx.AttachAsModified(unitType);
				ctx.SaveChanges();
				// Keep the new timestamp, otherwise a second save from this object would carry a
				// stale value.
				m_lastChanged = unitType.LastChanged;
			}
		}

		private void SetData(DalEf.UnitType data)
		{
			data.Id = m_id;
			// Trims the name in the object as well as the entity, so the saved and shown names
			// stay the same.
			data.Name = m_name = m_name.Trim();
			data.Symbol = m_symbol;
		}

		/// <summary>
		/// DeleteSelf <see cref="UnitType"/> business object in the <see cref="DalEf.EfDbContext"/>.
		/// </summary>
		private void Child_DeleteSelf()
		{
			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				// delete UnitType
				dbContextManager.DbContext.DeleteByPK<DalEf.UnitType>(m_id);
			}
		}

		#endregion Data Access

		#region Commands

		[Serializable]
		private class CommandGetName : CslaCommandBase<CommandGetName>
		{
			/// <summary>
			/// Return UnitType name if found, else return <c>null</c>.
			/// </summary>
			/// <param name="id">The unit type id.</param>
			public static string Execute(Guid id)
			{
				var cmd = new CommandGetName(id);
				cmd = DataPortal.Execute(cmd);
				return cmd.Result;
			}

			public Guid Id { get; private set; }
			public string Result { get; private set; }

			#region Root Code

			private void Create(Guid id)
			{
				Id = id;
			}

			private CommandGetName(Guid id)
			{
				Create(id);
			}

			public CommandGetName()
			{
			}

			#endregion Root Code

			#region Data Access

			protected override void DataPortal_Execute()
			{
				using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				{
					var qry = dbContextManager.DbContext.UnitTypes
						.Where(u => u.Id == Id)
						.Select(u => u.Name);
					// Null when no row has the id.
					Result = qry.FirstOrDefault();
				}
			}

			#endregion Data Access
		}

		#endregion Commands
	}
}
