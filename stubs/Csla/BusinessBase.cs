// Stand-in for CSLA .NET (namespace Csla): BusinessBase<T>, the base of editable business objects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Csla.Core;
using Csla.Core.FieldManager;
using Csla.Rules;

namespace Csla
{
	/// <summary>
	/// An editable business object: registered properties (backing fields or managed fields), business rules,
	/// new/dirty/deleted state, child objects and the data portal methods.
	/// </summary>
	[Serializable]
	public abstract class BusinessBase<T> : IEditableBusinessObject, IParent, INode, INotifyPropertyChanged where T : BusinessBase<T>
	{
		private bool m_isNew = true;
		private bool m_isDirty = true;
		private bool m_isDeleted;
		private bool m_isChild;
		private int m_bypassPropertyChecks;
		[NonSerialized] private IParent m_parent;
		[NonSerialized] private BusinessRules m_businessRules;
		[NonSerialized] private FieldDataManager m_fieldManager;

		protected BusinessBase()
		{
		}

		#region Property registration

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

		#endregion

		#region Property access

		/// <summary>The values of the managed properties.</summary>
		protected FieldDataManager FieldManager => m_fieldManager ?? (m_fieldManager = new FieldDataManager());

		/// <summary>While the returned object is not disposed, SetProperty only stores values: no rules, no dirty, no events.</summary>
		protected IDisposable BypassPropertyChecks
		{
			get
			{
				m_bypassPropertyChecks++;
				return new OnDispose(() => m_bypassPropertyChecks--);
			}
		}

		protected bool IsBypassingPropertyChecks => m_bypassPropertyChecks > 0;

		protected P GetProperty<P>(PropertyInfo<P> propertyInfo, P field)
		{
			return field;
		}

		protected P GetProperty<P>(PropertyInfo<P> propertyInfo)
		{
			return ReadProperty(propertyInfo);
		}

		protected P ReadProperty<P>(PropertyInfo<P> propertyInfo)
		{
			return FieldManager.TryGet(propertyInfo, out var value) ? (P)value : propertyInfo.DefaultValue;
		}

		/// <summary>Stores a managed value without rules or dirty marking; a child object gets this object as its parent.</summary>
		protected void LoadProperty<P>(PropertyInfo<P> propertyInfo, P newValue)
		{
			FieldManager.Set(propertyInfo, newValue);
			if (newValue is INode child)
				child.SetParent(this);
		}

		/// <summary>Returns the managed value, creating it with <paramref name="valueGenerator"/> on first use.</summary>
		protected P LazyGetProperty<P>(PropertyInfo<P> propertyInfo, Func<P> valueGenerator)
		{
			if (!FieldManager.FieldExists(propertyInfo))
				LoadProperty(propertyInfo, valueGenerator());
			return ReadProperty(propertyInfo);
		}

		protected void SetProperty<P>(PropertyInfo<P> propertyInfo, ref P field, P newValue)
		{
			if (IsBypassingPropertyChecks)
			{
				field = newValue;
				return;
			}
			if (EqualityComparer<P>.Default.Equals(field, newValue))
				return;
			field = newValue;
			PropertyHasChanged(propertyInfo);
		}

		protected void SetProperty<P>(PropertyInfo<P> propertyInfo, P newValue)
		{
			var oldValue = ReadProperty(propertyInfo);
			LoadProperty(propertyInfo, newValue);
			if (!IsBypassingPropertyChecks && !EqualityComparer<P>.Default.Equals(oldValue, newValue))
				PropertyHasChanged(propertyInfo);
		}

		/// <summary>Marks the object dirty, runs the property's rules (and those of its dependent properties) and raises PropertyChanged.</summary>
		protected virtual void PropertyHasChanged(IPropertyInfo propertyInfo)
		{
			MarkDirty();
			foreach (var property in BusinessRules.CheckRules(propertyInfo))
				OnPropertyChanged(property);
		}

		#endregion

		#region Events

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		[field: NonSerialized]
		public event EventHandler<ChildChangedEventArgs> ChildChanged;

		protected virtual void OnPropertyChanged(IPropertyInfo propertyInfo)
		{
			OnPropertyChanged(propertyInfo.Name);
		}

		/// <summary>Raises PropertyChanged; the parent hears of it as a child change.</summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			var args = new PropertyChangedEventArgs(propertyName);
			PropertyChanged?.Invoke(this, args);
			m_parent?.ChildHasChanged(new ChildChangedEventArgs(this, args));
		}

		/// <summary>Raises ChildChanged and passes the change on to the parent.</summary>
		protected virtual void OnChildChanged(ChildChangedEventArgs e)
		{
			ChildChanged?.Invoke(this, e);
			m_parent?.ChildHasChanged(e);
		}

		void IParent.ChildHasChanged(ChildChangedEventArgs e) => OnChildChanged(e);

		#endregion

		#region Rules

		/// <summary>The object's rules; <see cref="AddBusinessRules"/> runs on first use.</summary>
		protected BusinessRules BusinessRules
		{
			get
			{
				if (m_businessRules == null)
				{
					m_businessRules = new BusinessRules(this);
					AddBusinessRules();
				}
				return m_businessRules;
			}
		}

		/// <summary>Adds the object's rules; the base adds one per DataAnnotations attribute of the class's properties.</summary>
		protected virtual void AddBusinessRules()
		{
			BusinessRules.AddDataAnnotations();
		}

		public virtual BrokenRulesCollection BrokenRulesCollection => BusinessRules.BrokenRules;

		#endregion

		#region Status

		public IParent Parent => m_parent;
		public bool IsChild => m_isChild;
		public virtual bool IsNew => m_isNew;
		public virtual bool IsDeleted => m_isDeleted;
		public virtual bool IsSelfDirty => m_isDirty;
		public virtual bool IsDirty => IsSelfDirty || FieldManager.Children.Any(c => c.IsDirty);
		public virtual bool IsSelfValid => BrokenRulesCollection.ErrorCount == 0;
		public virtual bool IsValid => IsSelfValid && FieldManager.Children.All(c => c.IsValid);

		protected virtual void MarkNew()
		{
			m_isNew = true;
			m_isDeleted = false;
			MarkDirty();
		}

		protected virtual void MarkOld()
		{
			m_isNew = false;
			MarkClean();
		}

		protected void MarkDirty() => m_isDirty = true;
		protected void MarkClean() => m_isDirty = false;
		protected void MarkAsChild() => m_isChild = true;

		protected void MarkDeleted()
		{
			m_isDeleted = true;
			MarkDirty();
		}

		/// <summary>Marks the object for deletion; the next Save deletes it.</summary>
		public virtual void Delete() => MarkDeleted();

		void INode.SetParent(IParent parent) => m_parent = parent;
		void INode.MarkChild() => MarkAsChild();
		void INode.SetNew() => MarkNew();
		void INode.SetOld() => MarkOld();
		void INode.DeleteChild() => MarkDeleted();

		void INode.MarkTreeOld()
		{
			MarkOld();
			foreach (var child in FieldManager.Children)
				child.MarkTreeOld();
		}

		IEnumerable<BrokenRule> INode.AllBrokenRules() => BrokenRulesCollection.Concat(FieldManager.Children.SelectMany(c => c.AllBrokenRules()));

		#endregion

		#region Save and data portal methods

		/// <summary>
		/// Saves a root object through the data portal (DataPortal_Insert, _Update or _DeleteSelf) and returns it.
		/// Throws <see cref="ValidationException"/> when the object is not valid.
		/// </summary>
		public virtual T Save()
		{
			DataPortal.Update(this, m_isChild);
			return (T)this;
		}

		public virtual Task<T> SaveAsync() => DataPortal.Run(Save);

		object IEditableBusinessObject.Save() => Save();

		async Task<object> IEditableBusinessObject.SaveAsync() => await SaveAsync();

		/// <summary>Runs the rules, so that a new object shows its broken rules.</summary>
		protected virtual void DataPortal_Create() => BusinessRules.CheckRules();
		protected virtual void DataPortal_Insert() => throw new NotSupportedException(GetType().Name + " does not implement DataPortal_Insert.");
		protected virtual void DataPortal_Update() => throw new NotSupportedException(GetType().Name + " does not implement DataPortal_Update.");
		protected virtual void DataPortal_DeleteSelf() => throw new NotSupportedException(GetType().Name + " does not implement DataPortal_DeleteSelf.");
		/// <summary>Runs the rules, so that a new child shows its broken rules.</summary>
		protected virtual void Child_Create() => BusinessRules.CheckRules();

		#endregion
	}

	/// <summary>Runs an action when disposed.</summary>
	internal sealed class OnDispose : IDisposable
	{
		private Action m_action;

		internal OnDispose(Action action)
		{
			m_action = action;
		}

		public void Dispose()
		{
			m_action?.Invoke();
			m_action = null;
		}
	}
}
