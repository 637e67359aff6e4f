// Stand-in for the maker's shared framework: the value and display items of Dravidor.Business.
namespace Dravidor.Business
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// A string that sorts naturally: runs of digits compare by their number, so "D2" comes before "D10".
	/// </summary>
	[Serializable]
	public class SortValueItem : IComparable, IComparable<SortValueItem>
	{
		public SortValueItem(string value)
		{
			Value = value ?? string.Empty;
		}

		public string Value { get; }

		public static explicit operator SortValueItem(string value) => new SortValueItem(value);

		public int CompareTo(SortValueItem other) => other == null ? 1 : Compare(Value, other.Value);

		public int CompareTo(object obj)
		{
			if (obj == null) return 1;
			return obj is SortValueItem item ? CompareTo(item) : Compare(Value, obj.ToString());
		}

		public override string ToString() => Value;

		/// <summary>
		/// Natural comparison: digit runs by value, other runs by current culture ignoring case; ties are broken ordinally.
		/// </summary>
		public static int Compare(string a, string b)
		{
			a = a ?? string.Empty;
			b = b ?? string.Empty;
			int i = 0, j = 0;
			while (i < a.Length && j < b.Length)
			{
				bool da = IsDigit(a[i]), db = IsDigit(b[j]);
				int si = i, sj = j;
				while (i < a.Length && IsDigit(a[i]) == da) i++;
				while (j < b.Length && IsDigit(b[j]) == db) j++;
				string ra = a.Substring(si, i - si), rb = b.Substring(sj, j - sj);
				int c;
				if (da && db)
				{
					ra = ra.TrimStart('0');
					rb = rb.TrimStart('0');
					c = ra.Length != rb.Length ? ra.Length.CompareTo(rb.Length) : string.CompareOrdinal(ra, rb);
				}
				else
					c = string.Compare(ra, rb, StringComparison.CurrentCultureIgnoreCase);
				if (c != 0) return c;
			}
			if (i < a.Length) return 1;
			if (j < b.Length) return -1;
			return Math.Sign(string.CompareOrdinal(a, b));
		}

		private static bool IsDigit(char c) => c >= '0' && c <= '9';
	}

	/// <summary>
	/// A sort key of two values: ordered by the first, then by the second. Shows as the first.
	/// </summary>
	[Serializable]
	public class MultiValueSortItem : IComparable, IComparable<MultiValueSortItem>
	{
		private readonly IComparable m_first;
		private readonly IComparable m_second;

		public MultiValueSortItem(SortValueItem first, IComparable second)
		{
			m_first = first;
			m_second = second;
		}

		public MultiValueSortItem(string first, IComparable second) : this(new SortValueItem(first), second) { }

		public MultiValueSortItem(string first, string second) : this(new SortValueItem(first), new SortValueItem(second)) { }

		public int CompareTo(MultiValueSortItem other)
		{
			if (other == null) return 1;
			int c = Compare(m_first, other.m_first);
			return c != 0 ? c : Compare(m_second, other.m_second);
		}

		public int CompareTo(object obj)
		{
			if (obj == null) return 1;
			return obj is MultiValueSortItem item ? CompareTo(item) : Compare(m_first, obj as IComparable);
		}

		private static int Compare(IComparable a, IComparable b) => a == null ? (b == null ? 0 : -1) : a.CompareTo(b);

		public override string ToString() => m_first?.ToString() ?? string.Empty;
	}

	/// <summary>
	/// Natural sorting of values by their text.
	/// </summary>
	public class SortValueItemsBase<T>
	{
		/// <summary>Returns the values sorted naturally ("D2" before "D10") by their text.</summary>
		public static T[] GetSortedValues(IEnumerable<T> values)
		{
			var list = values.ToList();
			list.Sort((x, y) => SortValueItem.Compare(x?.ToString(), y?.ToString()));
			return list.ToArray();
		}
	}

	/// <summary>
	/// Tags held in one string, separated by ';' or ','.
	/// </summary>
	[Serializable]
	public class TagsValueItem : IComparable
	{
		public TagsValueItem(string value)
		{
			Value = value ?? string.Empty;
			Tags = Value.Split(new[] { ';', ',' }).Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();
		}

		public string Value { get; }

		public string[] Tags { get; }

		public static implicit operator TagsValueItem(string value) => value == null ? null : new TagsValueItem(value);

		public int CompareTo(object obj) => obj == null ? 1 : SortValueItem.Compare(ToString(), obj.ToString());

		public override string ToString() => string.Join("; ", Tags);
	}

	/// <summary>
	/// The display texts of a yes/no value.
	/// </summary>
	public sealed class BoolDisplay
	{
		public static readonly BoolDisplay TrueFalse = new BoolDisplay(StringsBiz.True, StringsBiz.False);
		public static readonly BoolDisplay YesNo = new BoolDisplay(StringsBiz.Yes, StringsBiz.No);
		public static readonly BoolDisplay OnOff = new BoolDisplay(StringsBiz.On, StringsBiz.Off);

		private readonly string m_true;
		private readonly string m_false;

		private BoolDisplay(string trueText, string falseText)
		{
			m_true = trueText;
			m_false = falseText;
		}

		public string GetDisplay(bool value) => value ? m_true : m_false;
	}

	/// <summary>
	/// A display text and its value, for pick lists.
	/// </summary>
	[Serializable]
	public class DisplayValueItem
	{
		public DisplayValueItem(string display, object value)
		{
			Display = display;
			Value = value;
		}

		public string Display { get; }

		public object Value { get; }

		public override string ToString() => Display;
	}

	/// <summary>
	/// A list of display/value pairs, for pick lists.
	/// </summary>
	[Serializable]
	public class DisplayValueItems : List<DisplayValueItem>
	{
		public void Add<E>(string display, E value) => Add(new DisplayValueItem(display, value));

		/// <summary>Sorts the items by display text (current culture).</summary>
		public void SortByDisplay()
		{
			var sorted = this.OrderBy(i => i.Display, StringComparer.CurrentCulture).ToList();
			Clear();
			AddRange(sorted);
		}

		/// <summary>Every value of the enum, in value order, with the text the function gives it.</summary>
		public static DisplayValueItems GetList<E>(Func<E, string> getDisplay) where E : struct, Enum
		{
			var list = new DisplayValueItems();
			foreach (E value in Enum.GetValues(typeof(E)))
				list.Add(getDisplay(value), value);
			return list;
		}

		/// <summary>As <see cref="GetList{E}"/>, sorted by display text.</summary>
		public static DisplayValueItems GetSortedList<E>(Func<E, string> getDisplay) where E : struct, Enum
		{
			var list = GetList(getDisplay);
			list.SortByDisplay();
			return list;
		}
	}
}
