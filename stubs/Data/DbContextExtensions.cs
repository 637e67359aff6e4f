// Stand-in for the maker's shared framework, Dravidor.Data.Ef: DbContext and DbDataReader helpers
// over EF Core (delete by key, the table an entity maps to, reading raw result sets into objects).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using Microsoft.EntityFrameworkCore;

namespace Dravidor.Data.Ef
{
	/// <summary>The table an entity type is mapped to.</summary>
	public class TableDefinition
	{
		public string TableName { get; set; }
		public string KeyColumnName { get; set; }
	}

	public static class DbContextExtensions
	{
		/// <summary>The table (and single key column) EF maps the entity type to.</summary>
		public static TableDefinition GetTableDefinition(this DbContext db, Type entityType)
		{
			var entity = db.Model.FindEntityType(entityType) ?? throw new ArgumentException(entityType.Name + " is not an entity of " + db.GetType().Name);
			var key = entity.FindPrimaryKey();
			return new TableDefinition
			{
				TableName = entity.GetTableName(),
				KeyColumnName = key != null && key.Properties.Count == 1 ? key.Properties[0].GetColumnName() : null,
			};
		}

		/// <summary>Deletes the row with the given key at once, without loading it.</summary>
		public static int DeleteByPK<E>(this DbContext db, Guid id) where E : class
		{
			var table = db.GetTableDefinition(typeof(E));
			return db.Database.ExecuteSqlRaw("DELETE FROM \"" + table.TableName + "\" WHERE \"" + table.KeyColumnName + "\" = {0}", id);
		}

		/// <summary>Deletes the row of the set with the given key at once, without loading it.</summary>
		public static int DeleteByPK<E>(this DbContext db, DbSet<E> set, Guid id) where E : class
		{
			return db.DeleteByPK<E>(id);
		}
	}

	public static class DbDataReaderExtensions
	{
		/// <summary>
		/// Reads the current result set into new E objects, filling each writable property from the
		/// column of the same name (columns without a property are skipped), then moves the reader to
		/// the next result set.
		/// </summary>
		public static IEnumerable<E> Translate<E>(this DbDataReader reader) where E : new()
		{
			var properties = new PropertyInfo[reader.FieldCount];
			for (int i = 0; i < reader.FieldCount; i++)
			{
				var p = typeof(E).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				properties[i] = p != null && p.CanWrite ? p : null;
			}

			var list = new List<E>();
			while (reader.Read())
			{
				var item = new E();
				for (int i = 0; i < properties.Length; i++)
				{
					if (properties[i] != null && !reader.IsDBNull(i))
						properties[i].SetValue(item, Convert(reader.GetValue(i), properties[i].PropertyType));
				}
				list.Add(item);
			}
			reader.NextResult();
			return list;
		}

		/// <summary>
		/// Converts a stored value to the property type: Guid from 16 bytes or text, DateTime from
		/// ticks or text, enums from their number, other types by Convert.
		/// </summary>
		private static object Convert(object value, Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type.IsInstanceOfType(value)) return value;
			if (type == typeof(Guid))
				return value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());
			if (type == typeof(DateTime))
				return value is string text ? DateTime.Parse(text, CultureInfo.InvariantCulture) : new DateTime(System.Convert.ToInt64(value));
			if (type.IsEnum)
				return Enum.ToObject(type, value);
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
