// Stand-in for the maker's shared framework: the editable business and list bases of Dravidor.Business.Csla, over the CSLA stand-in.
namespace Dravidor.Business.Csla
{
	using System;
	using System.Linq.Expressions;
	using global::Csla;

	/// <summary>Reads the property name out of a property lambda.</summary>
	internal static class PropertyName
	{
		public static string Of(LambdaExpression expression)
		{
			Expression body = expression.Body;
			if (body is UnaryExpression unary) body = unary.Operand;
			return ((MemberExpression)body).Member.Name;
		}
	}

	/// <summary>
	/// Base of the editable business objects: property registration with a friendly name, friendly type names and CheckRules.
	/// </summary>
	[Serializable]
	public abstract class CoreBusinessBase<T> : global::Csla.BusinessBase<T> where T : CoreBusinessBase<T>
	{
		/// <summary>Registers the property named by the lambda.</summary>
		protected static PropertyInfo<P> RP<P>(Expression<Func<T, P>> property, string friendlyName = null) =>
			RegisterProperty(new PropertyInfo<P>(PropertyName.Of(property), friendlyName));

		/// <summary>Registers the property named by the lambda as a property of type P.</summary>
		protected static PropertyInfo<P> RP<P>(Expression<Func<T, object>> property, string friendlyName = null) =>
			RegisterProperty(new PropertyInfo<P>(PropertyName.Of(property), friendlyName));

		/// <summary>Name of one object of this type.</summary>
		protected virtual string FriendlyNameSingular => typeof(T).Name;

		/// <summary>Name of several objects of this type.</summary>
		protected virtual string FriendlyNamePlural => FriendlyNameSingular + "s";

		/// <summary>Runs all the business rules of the object.</summary>
		public void CheckRules() => BusinessRules.CheckRules();
	}

	/// <summary>
	/// Business object with a Guid id and a LastChanged concurrency value, both kept in fields.
	/// </summary>
	[Serializable]
	public abstract class IdLastChangedBusinessBase<T> : CoreBusinessBase<T>, IHasId where T : IdLastChangedBusinessBase<T>
	{
		protected Guid m_id;
		protected DateTime m_lastChanged;

		public static readonly PropertyInfo<Guid> IdProperty = RP(p => p.Id, StringsBiz.Id);
		public Guid Id
		{
			get => GetProperty(IdProperty, m_id);
			protected set => SetProperty(IdProperty, ref m_id, value);
		}
	}

	/// <summary>
	/// Business object with a managed Guid id.
	/// </summary>
	[Serializable]
	public abstract class IdBusinessBaseMgd<T> : CoreBusinessBase<T>, IHasId where T : IdBusinessBaseMgd<T>
	{
		public static readonly PropertyInfo<Guid> IdProperty = RP(p => p.Id, StringsBiz.Id);
		public Guid Id
		{
			get => GetProperty(IdProperty);
			set => SetProperty(IdProperty, value);
		}
	}

	/// <summary>
	/// Business object with a category, kept in a field.
	/// </summary>
	[Serializable]
	public abstract class CategoryBusinessBase<T> : CoreBusinessBase<T> where T : CategoryBusinessBase<T>
	{
		protected string m_category = string.Empty;

		public static readonly PropertyInfo<string> CategoryProperty = RP(p => p.Category, StringsBiz.Category);
		public string Category
		{
			get => GetProperty(CategoryProperty, m_category);
			set => SetProperty(CategoryProperty, ref m_category, value);
		}
	}

	/// <summary>
	/// Business object with a position in its list. A new object has SortOrder -1 (no position yet).
	/// </summary>
	[Serializable]
	public abstract class SortOrderBusinessBase<T> : CoreBusinessBase<T> where T : SortOrderBusinessBase<T>
	{
		protected int m_sortOrder = -1;

		public static readonly PropertyInfo<int> SortOrderProperty = RP(p => p.SortOrder, StringsBiz.SortOrder);
		public int SortOrder
		{
			get => GetProperty(SortOrderProperty, m_sortOrder);
			set => SetProperty(SortOrderProperty, ref m_sortOrder, value);
		}
	}

	/// <summary>
	/// Base of the editable lists. A list may have the rules of all its items checked again after an item is inserted,
	/// removed or replaced, so rules that compare siblings (<see cref="UniqueValueRule{V}"/>) stay current.
	/// </summary>
	[Serializable]
	public abstract class CoreBusinessListBase<T, C> : global::Csla.BusinessListBase<T, C>
		where T : CoreBusinessListBase<T, C>
		where C : CoreBusinessBase<C>
	{
		/// <summary>When true, and while the list raises ListChanged events, item changes re-check all items' rules.</summary>
		protected virtual bool CheckRulesOnInsertRemoveOrSetItemIfRaiseListChangedEvents => false;

		protected override void InsertItem(int index, C item)
		{
			base.InsertItem(index, item);
			CheckItemRules();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			CheckItemRules();
		}

		protected override void SetItem(int index, C item)
		{
			base.SetItem(index, item);
			CheckItemRules();
		}

		private void CheckItemRules()
		{
			if (!CheckRulesOnInsertRemoveOrSetItemIfRaiseListChangedEvents || !RaiseListChangedEvents) return;
			foreach (C item in this)
				item.CheckRules();
		}
	}

	/// <summary>
	/// Editable list whose items are numbered by SortOrder.
	/// </summary>
	[Serializable]
	public abstract class SortOrderListBase<T, C> : CoreBusinessListBase<T, C>
		where T : SortOrderListBase<T, C>
		where C : SortOrderBusinessBase<C>
	{
		/// <summary>The slot after the highest SortOrder in the list (0 when no item has a position).</summary>
		public int NextSortOrder
		{
			get
			{
				int next = 0;
				foreach (C item in this)
					if (item.SortOrder >= next) next = item.SortOrder + 1;
				return next;
			}
		}

		/// <summary>Numbers the items 0..n-1 in their current order.</summary>
		public void NormaliseSortOrder()
		{
			for (int i = 0; i < Count; i++)
				this[i].SortOrder = i;
		}
	}

	/// <summary>
	/// Base of the commands.
	/// </summary>
	[Serializable]
	public abstract class CslaCommandBase<T> : global::Csla.CommandBase<T> where T : CslaCommandBase<T>
	{
	}
}
