// Stand-in for CSLA .NET (namespace Csla): property metadata, attributes of the data portal methods and the criteria base.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Csla.Core;

namespace Csla
{
	/// <summary>How a property relates to the object that owns it.</summary>
	[Flags]
	public enum RelationshipTypes
	{
		None = 0,
		Child = 1,
		LazyLoad = 2,
		PrivateField = 4,
	}

	/// <summary>Metadata of a registered property of type <typeparamref name="T"/>.</summary>
	public class PropertyInfo<T> : IPropertyInfo
	{
		public PropertyInfo(string name, string friendlyName = null, RelationshipTypes relationship = RelationshipTypes.None)
		{
			Name = name;
			FriendlyName = string.IsNullOrEmpty(friendlyName) ? name : friendlyName;
			RelationshipType = relationship;
		}

		public string Name { get; }
		public string FriendlyName { get; }
		public Type Type => typeof(T);
		public RelationshipTypes RelationshipType { get; }

		/// <summary>The value of a managed property that was never set: empty for a string, else default.</summary>
		public T DefaultValue => typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);

		public override string ToString() => Name;
	}

	/// <summary>The properties registered per type, and the registration helpers of the bases.</summary>
	internal static class PropertyRegistry
	{
		private static readonly Dictionary<Type, Dictionary<string, IPropertyInfo>> s_registry = new Dictionary<Type, Dictionary<string, IPropertyInfo>>();

		internal static PropertyInfo<P> Register<P>(Type owner, PropertyInfo<P> info)
		{
			lock (s_registry)
			{
				if (!s_registry.TryGetValue(owner, out var properties))
					s_registry[owner] = properties = new Dictionary<string, IPropertyInfo>();
				properties[info.Name] = info;
			}
			return info;
		}

		internal static PropertyInfo<P> Register<P>(Type owner, LambdaExpression expression, string friendlyName, RelationshipTypes relationship)
		{
			Expression body = expression.Body;
			if (body is UnaryExpression unary)
				body = unary.Operand;
			var member = body as MemberExpression ?? throw new ArgumentException("The expression must name a property.", nameof(expression));
			return Register(owner, new PropertyInfo<P>(member.Member.Name, friendlyName, relationship));
		}

		/// <summary>Finds the registered property of <paramref name="type"/> (or a base) with the name, or null.</summary>
		internal static IPropertyInfo Find(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				// The static fields that register the properties may not have run yet.
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				lock (s_registry)
				{
					if (s_registry.TryGetValue(t, out var properties) && properties.TryGetValue(name, out var info))
						return info;
				}
			}
			return null;
		}
	}

	/// <summary>Marks a data portal method that runs on the client; everything runs locally here.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RunLocalAttribute : Attribute
	{
	}

	/// <summary>The kind of transaction a data portal method runs in.</summary>
	public enum TransactionalTypes
	{
		Manual,
		TransactionScope,
	}

	/// <summary>Makes the data portal run the method inside a transaction.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class TransactionalAttribute : Attribute
	{
		public TransactionalAttribute(TransactionalTypes transactionType)
		{
			TransactionType = transactionType;
		}

		public TransactionalTypes TransactionType { get; }
	}

	/// <summary>Base of the criteria classes passed to the data portal.</summary>
	[Serializable]
	public abstract class CriteriaBase<T> where T : CriteriaBase<T>
	{
		protected CriteriaBase()
		{
		}
	}
}
