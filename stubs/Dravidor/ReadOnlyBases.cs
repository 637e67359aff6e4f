// Stand-in for the maker's shared framework: the read-only bases of Dravidor.Business.Csla, over the CSLA stand-in.
namespace Dravidor.Business.Csla
{
	using System;
	using System.Linq.Expressions;
	using global::Csla;

	/// <summary>
	/// Read-only object with a Guid id.
	/// </summary>
	[Serializable]
	public abstract class ReadOnlyBaseHasId<T> : global::Csla.ReadOnlyBase<T>, IHasId where T : ReadOnlyBaseHasId<T>
	{
		/// <summary>Registers the property named by the lambda.</summary>
		protected static PropertyInfo<P> RP<P>(Expression<Func<T, P>> property, string friendlyName = null) =>
			RegisterProperty(new PropertyInfo<P>(PropertyName.Of(property), friendlyName));

		/// <summary>Registers the property named by the lambda as a property of type P.</summary>
		protected static PropertyInfo<P> RP<P>(Expression<Func<T, object>> property, string friendlyName = null) =>
			RegisterProperty(new PropertyInfo<P>(PropertyName.Of(property), friendlyName));

		public Guid Id { get; protected set; }

		/// <summary>The identifying value (the Id).</summary>
		protected virtual object GetIdValue() => Id;

		/// <summary>Name of one object of this type.</summary>
		protected virtual string FriendlyNameSingular => typeof(T).Name;

		/// <summary>Name of several objects of this type.</summary>
		protected virtual string FriendlyNamePlural => FriendlyNameSingular + "s";
	}

	/// <summary>
	/// Read-only object with a Guid id that can be selected.
	/// </summary>
	[Serializable]
	public abstract class SelectableReadOnlyBase<T> : ReadOnlyBaseHasId<T>, ISelectable where T : SelectableReadOnlyBase<T>
	{
		public bool Selected { get; set; }
	}

	/// <summary>
	/// Read-only list of objects with a Guid id.
	/// </summary>
	[Serializable]
	public abstract class ReadOnlyListBaseHasId<T, C> : global::Csla.ReadOnlyListBase<T, C>
		where T : ReadOnlyListBaseHasId<T, C>
		where C : IHasId
	{
		/// <summary>True when an item has this id.</summary>
		public bool Contains(Guid id)
		{
			foreach (C item in this)
				if (item.Id == id) return true;
			return false;
		}
	}

	/// <summary>
	/// Read-only list of selectable objects with a Guid id.
	/// </summary>
	[Serializable]
	public abstract class SelectableReadOnlyListBase<T, C> : ReadOnlyListBaseHasId<T, C>
		where T : SelectableReadOnlyListBase<T, C>
		where C : IHasId, ISelectable
	{
	}
}
