// Stand-in for CSLA .NET (namespace Csla.Core): the interfaces and helpers shared by the business object bases.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Csla.Rules;

namespace Csla.Core
{
	/// <summary>Metadata of a registered property.</summary>
	public interface IPropertyInfo
	{
		string Name { get; }
		string FriendlyName { get; }
		Type Type { get; }
		RelationshipTypes RelationshipType { get; }
	}

	/// <summary>An object that holds child objects.</summary>
	public interface IParent
	{
		IParent Parent { get; }
		/// <summary>Called by a child when it or one of its own children changed.</summary>
		void ChildHasChanged(ChildChangedEventArgs e);
	}

	/// <summary>The edit state of an object.</summary>
	public interface ITrackStatus
	{
		bool IsNew { get; }
		bool IsDirty { get; }
		bool IsSelfDirty { get; }
		bool IsValid { get; }
		bool IsSelfValid { get; }
		bool IsDeleted { get; }
	}

	/// <summary>An editable business object (root or child).</summary>
	public interface IEditableBusinessObject : ITrackStatus
	{
		IParent Parent { get; }
		void Delete();
		object Save();
		Task<object> SaveAsync();
	}

	/// <summary>Tells a parent that one of its children changed.</summary>
	public class ChildChangedEventArgs : EventArgs
	{
		public ChildChangedEventArgs(object childObject, PropertyChangedEventArgs propertyArgs, ListChangedEventArgs listArgs = null)
		{
			ChildObject = childObject;
			PropertyChangedArgs = propertyArgs;
			ListChangedArgs = listArgs;
		}

		public object ChildObject { get; }
		public PropertyChangedEventArgs PropertyChangedArgs { get; }
		public ListChangedEventArgs ListChangedArgs { get; }
	}

	/// <summary>What the data portal and the parents do with an editable object or list.</summary>
	internal interface INode : ITrackStatus
	{
		void SetParent(IParent parent);
		void MarkChild();
		void SetNew();
		void SetOld();
		/// <summary>Marks a child deleted when its parent list removes it.</summary>
		void DeleteChild();
		/// <summary>Marks the object and everything under it old and clean.</summary>
		void MarkTreeOld();
		IEnumerable<BrokenRule> AllBrokenRules();
	}
}

namespace Csla.Core.FieldManager
{
	/// <summary>Holds the values of the managed properties of one object.</summary>
	public class FieldDataManager
	{
		private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

		public bool FieldExists(IPropertyInfo propertyInfo)
		{
			return m_values.ContainsKey(propertyInfo.Name);
		}

		internal bool TryGet(IPropertyInfo propertyInfo, out object value)
		{
			return m_values.TryGetValue(propertyInfo.Name, out value);
		}

		internal void Set(IPropertyInfo propertyInfo, object value)
		{
			m_values[propertyInfo.Name] = value;
		}

		/// <summary>The editable children held in managed properties.</summary>
		internal IEnumerable<INode> Children
		{
			get
			{
				foreach (var value in m_values.Values)
					if (value is INode node)
						yield return node;
			}
		}
	}
}
