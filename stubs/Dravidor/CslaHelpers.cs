// Stand-in for the maker's shared framework: validation texts, connection string, helpers and selection of Dravidor.Business.Csla.
namespace Dravidor.Business.Csla
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using global::Csla.Core;

	/// <summary>
	/// Validation messages. {0} is the friendly name of the property.
	/// </summary>
	public static class StringsVal
	{
		public const string IsInvalid = "{0} is invalid.";
		public const string IsRequired = "{0} is required.";
		/// <summary>{1} = the characters not allowed.</summary>
		public const string StringContainsInvalidChar = "{0} contains an invalid character. These characters are not allowed: {1}";
		/// <summary>{1} = the minimum.</summary>
		public const string MinValue = "{0} must be at least {1}.";
		/// <summary>{1} = the maximum.</summary>
		public const string MaxValue = "{0} must be at most {1}.";
		/// <summary>{1} = the minimum length, {2} = the maximum length.</summary>
		public const string StringLength = "{0} must be between {1} and {2} characters long.";
		public const string MustBeUnique = "{0} must be unique.";
		/// <summary>{1} = the first date, {2} = the last date.</summary>
		public const string RangeDate = "{0} must be between {1} and {2}.";
	}

	/// <summary>
	/// The connection string of the database, set by the caller.
	/// </summary>
	public static class ConnectionStringHelper
	{
		public static string ConnectionString { get; set; }
	}

	/// <summary>Flag helpers.</summary>
	public static class LongExtensions
	{
		/// <summary>True when every bit of <paramref name="flag"/> is set in <paramref name="value"/>; a zero flag is never set.</summary>
		public static bool IsFlagged(this long value, long flag) => flag != 0 && (value & flag) == flag;
	}

	/// <summary>An item that can be selected.</summary>
	public interface ISelectable
	{
		bool Selected { get; set; }
	}

	/// <summary>Items offered for selection.</summary>
	public interface ISelectables
	{
		/// <summary>All the items.</summary>
		IEnumerable Items { get; }

		/// <summary>The items selected now.</summary>
		object[] GetSelectedObjects();
	}

	public static class ISelectablesExtensions
	{
		/// <summary>Selects every item.</summary>
		public static void SelectAll(this ISelectables selectables)
		{
			foreach (object item in selectables.Items)
				if (item is ISelectable selectable) selectable.Selected = true;
		}
	}

	/// <summary>
	/// Items offered for selection, with the properties by which a user may pick or filter them.
	/// </summary>
	[Serializable]
	public class Selectables<V> : ISelectables where V : ISelectable
	{
		public Selectables(IPropertyInfo[] properties, IEnumerable<V> items)
		{
			Properties = properties;
			Items = items;
		}

		public IPropertyInfo[] Properties { get; }

		public IEnumerable<V> Items { get; }

		IEnumerable ISelectables.Items => Items;

		public object[] GetSelectedObjects() => Items.Where(i => i.Selected).Cast<object>().ToArray();
	}
}
