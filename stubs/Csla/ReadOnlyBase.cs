// Stand-in for CSLA .NET (namespace Csla): ReadOnlyBase<T>, ReadOnlyListBase<T,C> and CommandBase<T>.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Csla.Core;
using Csla.Core.FieldManager;

namespace Csla
{
	/// <summary>A read-only business object.</summary>
	[Serializable]
	public abstract class ReadOnlyBase<T> : INotifyPropertyChanged where T : ReadOnlyBase<T>
	{
		[NonSerialized] private FieldDataManager m_fieldManager;

		protected ReadOnlyBase()
		{
		}

		protected static PropertyInfo<P> RegisterProperty<P>(PropertyInfo<P> info)
		{
			return PropertyRegistry.Register(typeof(T), info);
		}

		protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, P>> propertyLambdaExpression, string friendlyName = null, RelationshipTypes relationship = RelationshipTypes.None)
		{
			return PropertyRegistry.Register<P>(typeof(T), propertyLambdaExpression, friendlyName, relationship);
		}

		protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> propertyLambdaExpression, string friendlyName = null, RelationshipTypes relationship = RelationshipTypes.None)
		{
			return PropertyRegistry.Register<P>(typeof(T), propertyLambdaExpression, friendlyName, relationship);
		}

		protected FieldDataManager FieldManager => m_fieldManager ?? (m_fieldManager = new FieldDataManager());

		/// <summary>
		/// Gives back the field as passed, with no read-authorization check, unlike CSLA, which
		/// returns the property's default value when reading the property is not allowed.
		/// </summary>
		protected P GetProperty<P>(PropertyInfo<P> propertyInfo, P field) => field;

		protected P GetProperty<P>(PropertyInfo<P> propertyInfo) => ReadProperty(propertyInfo);

		protected P ReadProperty<P>(PropertyInfo<P> propertyInfo)
		{
			return FieldManager.TryGet(propertyInfo, out var value) ? (P)value : propertyInfo.DefaultValue;
		}

		protected void LoadProperty<P>(PropertyInfo<P> propertyInfo, P newValue)
		{
			FieldManager.Set(propertyInfo, newValue);
		}

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>A read-only list: adding, replacing or removing items throws while <see cref="IsReadOnly"/> is true.</summary>
	[Serializable]
	public abstract class ReadOnlyListBase<T, C> : BindingList<C> where T : ReadOnlyListBase<T, C>
	{
		protected ReadOnlyListBase()
		{
		}

		/// <summary>True (the default) locks the list; the class unlocks it while it fills it.</summary>
		public bool IsReadOnly { get; protected set; } = true;

		protected override void InsertItem(int index, C item)
		{
			ThrowIfReadOnly();
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, C item)
		{
			ThrowIfReadOnly();
			base.SetItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			ThrowIfReadOnly();
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			ThrowIfReadOnly();
			base.ClearItems();
		}

		private void ThrowIfReadOnly()
		{
			if (IsReadOnly)
				throw new NotSupportedException(GetType().Name + " is read-only.");
		}
	}

	/// <summary>A command run through the data portal (<see cref="DataPortal.Execute{T}(T)"/>).</summary>
	[Serializable]
	public abstract class CommandBase<T> where T : CommandBase<T>
	{
		protected CommandBase()
		{
		}

		protected virtual void DataPortal_Execute() => throw new NotSupportedException(GetType().Name + " does not implement DataPortal_Execute.");
	}
}
