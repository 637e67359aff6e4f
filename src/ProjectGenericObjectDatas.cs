/*
 * Loads every generic object of a project with one stored procedure call into a read-only list of
 * GenericObjectData, then keeps that list current. DataPortal_Fetch runs the procedure, and
 * DalEfProjectGenericObjectsData reads its result sets in a fixed order into lookups: categorical
 * types and values, unit types, property types, classes, class properties, objects and object
 * properties. Each object row then becomes a child built from that row plus the whole set of
 * lookups. Afterwards OnGenericObjectSaved swaps in a fresh entry for one saved object, and
 * GetGenericObjectData finds entries by id through a dictionary built on first use. The grouping
 * helpers expect rows sorted by their parent id.
 */
using System;
using System.Collections.Generic;

using Csla;
using Dravidor.Data.Ef;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Cooperative.DalEf;
using Dravidor.Business.Csla;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// Same as ProjectGenericObject, but this object is used for viewing the complete list,
	/// and after all the generic objects are created, the object is reused and only
	/// appliesd genericObj individually via OnGenericObjectSaved().
	/// That way we can cache the underlying data: categof-datatype list etc.
	/// </summary>
	[Serializable]
	public class ProjectGenericObjectDatas : ReadOnlyListBaseHasId<ProjectGenericObjectDatas, GenericObjectData>
	{
		public Guid ProjectId { get; private set; }

		/// <summary>
		/// Null until the first GetGenericObjectData call builds it from the current items; it is
		/// never rebuilt, so OnGenericObjectSaved updates it by hand alongside the list.
		/// </summary>
		private Dictionary<Guid, GenericObjectData> m_dictionary = null;

		public GenericObjectData GetGenericObjectData(Guid genericObjectId)
		{
			if (m_dictionary == null)
			{
				m_dictionary = new Dictionary<Guid, GenericObjectData>();

				foreach (var genericObject in this)
				{
					// Add throws if two items share an Id.
					m_dictionary.Add(genericObject.Id, genericObject);
				}
			}

			GenericObjectData genericObjectData = null;
			// An unknown id yields null rather than throwing.
			m_dictionary.TryGetValue(genericObjectId, out genericObjectData);
			return genericObjectData;
		}

		public void OnGenericObjectSaved(IGenericObject iGenericObject)
		{
			// Change events are muted and the read-only flag is lifted only for this edit, and the
			// finally block restores both even if the child fetch throws.
			RaiseListChangedEvents = false;
			IsReadOnly = false;

			try
			{
				var id = iGenericObject.Id;
				// This call also builds the dictionary if it is still null, so m_dictionary is
				// non-null for the Remove and the indexer below.
				var datumToRemove = GetGenericObjectData(id);
				if (datumToRemove != null)
				{
					m_dictionary.Remove(id);
					Remove(datumToRemove);
				}

				// The replacement is fetched from the saved object itself and appended, so a
				// re-saved object moves from its old position to the end of the list.
				var datum = DataPortal.FetchChild<GenericObjectData>(iGenericObject);
				Add(datum);
				// The indexer is used instead of Add, so the same line serves both an id that was
				// just removed and an id that is new.
				m_dictionary[id] = datum;
			}
			finally
			{
				IsReadOnly = true;
				RaiseListChangedEvents = true;
			}
		}

		#region Factory Methods

		public static ProjectGenericObjectDatas Get(Guid projectId)
		{
			return DataPortal.Fetch<ProjectGenericObjectDatas>(new Criteria(projectId));
		}

		public static async Task<ProjectGenericObjectDatas> GetAsync(Guid projectId)
		{
			return await DataPortal.FetchAsync<ProjectGenericObjectDatas>(new Criteria(projectId));
		}

		#endregion

		#region Data Access

		[Serializable]
		private class Criteria : CriteriaBase<Criteria>
		{
			public Guid ProjectId { get; private set; }
			public Criteria(Guid projectId)
			{
				this.ProjectId = projectId;
			}
		}


		private void DataPortal_Fetch(Criteria criteria)
		{
			RaiseListChangedEvents = false;

			using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				IsReadOnly = false;
				this.ProjectId = criteria.ProjectId;
				var db = dbContextManager.DbContext;

				// A raw command on the EF connection is used because the procedure returns several
				// result sets that are read one after another.
				using var cmd = db.Database.GetDbConnection().CreateCommand();
				cmd.CommandText = "dbo.ProjectGenericObjectsGet @projectId";
				var projectIdParameter = cmd.CreateParameter();
				projectIdParameter.ParameterName = "@projectId";
				projectIdParameter.Value = this.ProjectId;
				cmd.Parameters.Add(projectIdParameter);

				try
				{
					// The connection is opened explicitly and closed in the finally block whether
					// or not reading succeeds.
					db.Database.GetDbConnection().Open();
					using var reader = cmd.ExecuteReader();

					// The constructor reads every result set before any child is built, so each
					// child sees fully filled lookups.
					var data = new DalEfProjectGenericObjectsData(db, reader);

					foreach (var genericObject in data.GenericObjects)
					{
						// Each child receives its own row plus the shared data object for
						// resolving types, classes and property values.
						var childObj = DataPortal.FetchChild<GenericObjectData>(genericObject, data);
						Add(childObj);
					}
				}
				finally
				{
					db.Database.GetDbConnection().Close();
				}

				IsReadOnly = true;
			}

			RaiseListChangedEvents = true;
		}

		#endregion
	}


	public class DalEfProjectGenericObjectsData
	{
		public System.Data.Common.DbDataReader Reader { get; private set; }


		#region Fields
		public Dictionary<Guid, DalEf.CategoricalDataType> CategoricalDataTypes { get; private set; }
		public DalEfCategoricalDataTypeValueDictionary CategoricalDataTypeValues { get; private set; }
		public Dictionary<Guid, DalEf.UnitType> UnitTypes { get; private set; }
		public Dictionary<Guid, DalEf.PropertyType> PropertyTypes { get; private set; }
		public Dictionary<Guid, DalEf.GenericClass> GenericClasses { get; private set; }
		public Dictionary<Guid, DalEf.GenericClassProperty> GenericClassProperties { get; private set; }
		public DalEfGenericClassPropertiesDictionary GenericClassPropertiesGroupedByClass { get; private set; }
		/// <summary>
		/// A list rather than a dictionary keeps the procedure's row order, which becomes the order
		/// of the loaded list.
		/// </summary>
		public List<DalEf.GenericObject> GenericObjects { get; private set; }
		public DalEfGenericObjectPropertiesDictionary GenericObjectProperties { get; private set; }
		#endregion


		/// <summary>
		/// The calls must stay in this order because each one reads from the same reader in turn,
		/// matching the order in which the procedure returns its result sets.
		/// </summary>
		public DalEfProjectGenericObjectsData(DbContext db, System.Data.Common.DbDataReader reader)
		{
			this.Reader = reader;

			ProcessCategoricalDataTypes();
			ProcessCategoricalDataTypeValues();

			ProcessUnitTypes();

			ProcessPropertyTypes();

			ProcessGenericClasses();
			ProcessGenericClassProperties();

			ProcessGenericObjects();
			ProcessGenericObjectProperties();
		}

		private void ProcessCategoricalDataTypes()
		{
			var result = Reader.Translate<DalEf.CategoricalDataType>();
			this.CategoricalDataTypes = new Dictionary<Guid, DalEf.CategoricalDataType>();
			// Add throws on a duplicate Id.
			foreach (DalEf.CategoricalDataType cdt in result) this.CategoricalDataTypes.Add(cdt.Id, cdt);
		}
		private void ProcessCategoricalDataTypeValues()
		{
			var result = Reader.Translate<DalEf.CategoricalDataTypeValue>();
			this.CategoricalDataTypeValues = new DalEfCategoricalDataTypeValueDictionary(result);
		}

		private void ProcessUnitTypes()
		{
			var result = Reader.Translate<DalEf.UnitType>();
			this.UnitTypes = new Dictionary<Guid, DalEf.UnitType>();
			foreach (var ut in result) this.UnitTypes.Add(ut.Id, ut);
		}

		private void ProcessPropertyTypes()
		{
			var result = Reader.Translate<DalEf.PropertyType>();
			this.PropertyTypes = new Dictionary<Guid, DalEf.PropertyType>();
			foreach (var t in result) this.PropertyTypes.Add(t.Id, t);
		}

		private void ProcessGenericClasses()
		{
			var result = Reader.Translate<DalEf.GenericClass>();
			this.GenericClasses = new Dictionary<Guid, DalEf.GenericClass>();
			foreach (var t in result) this.GenericClasses.Add(t.Id, t);
		}

		private void ProcessGenericClassProperties()
		{
			var result = Reader.Translate<DalEf.GenericClassProperty>();
			this.GenericClassProperties = new Dictionary<Guid, DalEf.GenericClassProperty>();
			this.GenericClassPropertiesGroupedByClass = new DalEfGenericClassPropertiesDictionary();

			// Rows are grouped by watching for a change of class id, so they must arrive sorted by
			// class. For example, class ids A, A, B give A with two properties and B with one,
			// while A, B, A would try to add A twice and throw.
			Guid lastClassId = Guid.Empty;
			DalEfGenericClassProperties lastProps = null;

			foreach (var t in result)
			{
				if (t.GenericClassId != lastClassId)
				{
					lastClassId = t.GenericClassId;
					lastProps = new DalEfGenericClassProperties();
					this.GenericClassPropertiesGroupedByClass.Add(lastClassId, lastProps);
				}

				this.GenericClassProperties.Add(t.Id, t);
				lastProps.Add(t);
			}
		}

		private void ProcessGenericObjects()
		{
			var result = Reader.Translate<DalEf.GenericObject>();
			this.GenericObjects = new List<DalEf.GenericObject>();
			foreach (var genericObject in result) this.GenericObjects.Add(genericObject);
		}
		private void ProcessGenericObjectProperties()
		{
			var result = Reader.Translate<DalEf.GenericObjectProperty>();
			this.GenericObjectProperties = new DalEfGenericObjectPropertiesDictionary(result);
		}
	}



	public class DalEfCategoricalDataTypeValueDictionary : Dictionary<Guid, DalEfCategoricalDataTypeValues>
	{
		public DalEfCategoricalDataTypeValueDictionary(IEnumerable<DalEf.CategoricalDataTypeValue> values)
		{
			// Same sorted-run grouping as for class properties, here keyed by
			// CategoricalDataTypeId.
			Guid lastCategoricalDataTypeId = Guid.Empty;
			DalEfCategoricalDataTypeValues lastCategoricalDataTypeValues = null;

			foreach (var value in values)
			{
				if (value.CategoricalDataTypeId != lastCategoricalDataTypeId)
				{
					lastCategoricalDataTypeId = value.CategoricalDataTypeId;
					lastCategoricalDataTypeValues = new DalEfCategoricalDataTypeValues();
					Add(lastCategoricalDataTypeId, lastCategoricalDataTypeValues);
				}

				lastCategoricalDataTypeValues.Add(value);
			}
		}
	}


	public class DalEfCategoricalDataTypeValues : List<DalEf.CategoricalDataTypeValue>
	{
		/// <summary>
		/// For a non-flags type the first value whose Code equals code is returned, so code 2
		/// against codes 1 and 2 gives the value for 2. If nothing matches, or the type is a flags
		/// type, the Value of every entry passing code.IsFlagged is joined with commas instead.
		/// </summary>
		public string ToValue(bool isFlags, long code)
		{
			if (isFlags == false)
			{
				foreach (var value in this)
				{
					if (value.Code == code) return value.Value;
				}
			}

			var strs = new List<string>();
			foreach (var value in this)
			{
				if (code.IsFlagged(value.Code)) strs.Add(value.Value);
			}
			// This yields an empty string when no entry passes the flag test.
			string str = String.Join(", ", strs.ToArray());

			return str;
		}
	}
	#region Property Dictionaries

	public class DalEfGenericClassPropertiesDictionary : Dictionary<Guid, DalEfGenericClassProperties>
	{
	}

	public class DalEfGenericClassProperties : List<DalEf.GenericClassProperty>
	{
	}



	public class DalEfGenericObjectPropertiesDictionary : Dictionary<Guid, DalEfGenericObjectProperties>
	{
		/// <summary>
		/// Groups object properties into runs per GenericObjectId, which requires input sorted by
		/// that id.
		/// </summary>
		public DalEfGenericObjectPropertiesDictionary(IEnumerable<DalEf.GenericObjectProperty> values)
		{
			var lastId = Guid.Empty;
			DalEfGenericObjectProperties lastProps = null;

			foreach (var prop in values)
			{
				if (prop.GenericObjectId != lastId)
				{
					lastId = prop.GenericObjectId;
					lastProps = new DalEfGenericObjectProperties();

					Add(lastId, lastProps);
				}

				lastProps.Add(prop);
			}
		}
	}

	public class DalEfGenericObjectProperties : List<DalEf.GenericObjectProperty>
	{
		/// <summary>
		/// Linear search that returns the first property for the class property id, or null when
		/// none matches.
		/// </summary>
		internal DalEf.GenericObjectProperty Get(Guid genericClassPropertyId)
		{
			foreach (var prop in this)
			{
				if (prop.GenericClassPropertyId == genericClassPropertyId) return prop;
			}
			return null;
		}
	}
	#endregion

}
