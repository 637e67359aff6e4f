// Stand-in for CSLA .NET (namespace Csla): BusinessListBase<T,C>, the base of editable lists of business objects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Csla.Core;
using Csla.Rules;

namespace Csla
{
	/// <summary>
	/// An editable list: items added become its children; an item removed that is not new is kept in
	/// <see cref="DeletedList"/> until the list is saved.
	/// </summary>
	[Serializable]
	public abstract class BusinessListBase<T, C> : BindingList<C>, IParent, INode
		where T : BusinessListBase<T, C>
		where C : IEditableBusinessObject
	{
		[NonSerialized] private IParent m_parent;
		private bool m_isChild;

		protected BusinessListBase()
		{
		}

		/// <summary>Removed items that are waiting to be deleted.</summary>
		protected List<C> DeletedList { get; } = new List<C>();

		public IParent Parent => m_parent;
		public bool IsChild => m_isChild;
		public virtual bool IsDirty => DeletedList.Count > 0 || this.Any(c => c.IsDirty);
		public virtual bool IsValid => this.All(c => c.IsValid);

		bool ITrackStatus.IsNew => false;
		bool ITrackStatus.IsDeleted => false;
		bool ITrackStatus.IsSelfDirty => IsDirty;
		bool ITrackStatus.IsSelfValid => IsValid;

		#region Items

		protected override void InsertItem(int index, C item)
		{
			Adopt(item);
			base.InsertItem(index, item);
		}

		protected override void SetItem(int index, C item)
		{
			var old = this[index];
			Adopt(item);
			base.SetItem(index, item);
			if (!ReferenceEquals(old, item))
				Deleted(old);
		}

		protected override void RemoveItem(int index)
		{
			var item = this[index];
			base.RemoveItem(index);
			Deleted(item);
		}

		/// <summary>Removes the items one by one, so that each is kept for deletion.</summary>
		protected override void ClearItems()
		{
			for (int i = Count - 1; i >= 0; i--)
				RemoveItem(i);
		}

		private void Adopt(C item)
		{
			if (item is INode node)
			{
				node.SetParent(this);
				node.MarkChild();
			}
		}

		private void Deleted(C item)
		{
			if (item is INode node)
			{
				node.DeleteChild();
				if (!item.IsNew)
					DeletedList.Add(item);
			}
		}

		#endregion

		#region Events

		[field: NonSerialized]
		public event EventHandler<ChildChangedEventArgs> ChildChanged;

		/// <summary>Items added or removed reach the parent as a child change (an item's own changes come through ChildHasChanged).</summary>
		protected override void OnListChanged(ListChangedEventArgs e)
		{
			base.OnListChanged(e);
			if (e.ListChangedType != ListChangedType.ItemChanged)
				m_parent?.ChildHasChanged(new ChildChangedEventArgs(this, null, e));
		}

		protected virtual void OnChildChanged(ChildChangedEventArgs e)
		{
			ChildChanged?.Invoke(this, e);
			m_parent?.ChildHasChanged(e);
		}

		void IParent.ChildHasChanged(ChildChangedEventArgs e) => OnChildChanged(e);

		#endregion

		#region Status

		void INode.SetParent(IParent parent) => m_parent = parent;
		void INode.MarkChild() => m_isChild = true;
		void INode.SetNew() { }
		void INode.SetOld() { }
		void INode.DeleteChild() { }

		void INode.MarkTreeOld()
		{
			DeletedList.Clear();
			foreach (var item in this)
				(item as INode)?.MarkTreeOld();
		}

		IEnumerable<BrokenRule> INode.AllBrokenRules() => this.OfType<INode>().SelectMany(c => c.AllBrokenRules());

		#endregion

		#region Save and data portal methods

		/// <summary>Saves a root list through DataPortal_Update and returns it. Throws <see cref="ValidationException"/> when an item is not valid.</summary>
		public virtual T Save()
		{
			DataPortal.Update(this, m_isChild);
			return (T)this;
		}

		public virtual Task<T> SaveAsync() => DataPortal.Run(Save);

		protected virtual void Child_Create()
		{
		}

		/// <summary>Saves the items as children: the removed ones first (then forgets them), then the others.</summary>
		protected virtual void Child_Update(params object[] parameters)
		{
			var raiseListChangedEvents = RaiseListChangedEvents;
			RaiseListChangedEvents = false;
			try
			{
				foreach (var item in DeletedList)
					DataPortal.UpdateChild(item, parameters);
				DeletedList.Clear();
				foreach (var item in this)
					DataPortal.UpdateChild(item, parameters);
			}
			finally
			{
				RaiseListChangedEvents = raiseListChangedEvents;
			}
		}

		protected virtual void DataPortal_Update() => Child_Update();

		#endregion
	}
}
