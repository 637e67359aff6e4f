// Stand-in for CSLA .NET (namespace Csla): the data portal. Everything runs in this process, so it calls the object's own
// DataPortal_XYZ / Child_XYZ methods directly.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Transactions;
using Csla.Core;
using Csla.Rules;

namespace Csla
{
	/// <summary>
	/// Makes business objects (or takes the one given) and calls their data portal methods. The method called is the one
	/// of that name whose parameters fit the arguments (any access, on the class or else its nearest base); a method marked
	/// <c>[Transactional(TransactionalTypes.TransactionScope)]</c> runs in a TransactionScope completed when it returns.
	/// </summary>
	public static class DataPortal
	{
		private static readonly object[] s_noArgs = new object[0];

		#region Root objects

		/// <summary>Makes a new object and calls its DataPortal_Create.</summary>
		public static T Create<T>(params object[] criteria)
		{
			var obj = New<T>();
			(obj as INode)?.SetNew();
			Invoke(obj, "DataPortal_Create", Args(criteria), false);
			return obj;
		}

		public static Task<T> CreateAsync<T>(params object[] criteria) => Run(() => Create<T>(criteria));

		/// <summary>Makes an object and calls its DataPortal_Fetch; it is old while fetching, and left old and clean.</summary>
		public static T Fetch<T>(params object[] criteria)
		{
			var obj = New<T>();
			// Old already while it loads, so what DataPortal_Fetch adds is not taken as new.
			(obj as INode)?.SetOld();
			Invoke(obj, "DataPortal_Fetch", Args(criteria), false);
			(obj as INode)?.SetOld();
			return obj;
		}

		public static Task<T> FetchAsync<T>(params object[] criteria) => Run(() => Fetch<T>(criteria));

		/// <summary>Makes an object and calls its DataPortal_Delete.</summary>
		public static void Delete<T>(params object[] criteria)
		{
			Invoke(New<T>(), "DataPortal_Delete", Args(criteria), false);
		}

		public static Task DeleteAsync<T>(params object[] criteria) => Run(() => { Delete<T>(criteria); return true; });

		/// <summary>Calls the command's DataPortal_Execute and returns the command.</summary>
		public static T Execute<T>(T command)
		{
			Invoke(command, "DataPortal_Execute", s_noArgs, false);
			return command;
		}

		public static Task<T> ExecuteAsync<T>(T command) => Run(() => Execute(command));

		/// <summary>
		/// Saves a root object or list: deleted → DataPortal_DeleteSelf (unless new), new → DataPortal_Insert,
		/// else DataPortal_Update; afterwards the object and its children are old and clean.
		/// </summary>
		internal static void Update(object obj, bool isChild)
		{
			if (isChild)
				throw new InvalidOperationException("A child object can not be saved on its own; save its root object.");
			var node = (INode)obj;
			if (!node.IsDeleted && !node.IsValid)
				throw new ValidationException(string.Format("{0} is not valid and can not be saved:{1}{2}", obj.GetType().Name, Environment.NewLine,
					string.Join(Environment.NewLine, node.AllBrokenRules().Where(r => r.Severity == RuleSeverity.Error).Select(r => r.Description))));
			if (!node.IsDirty)
				return;
			if (node.IsDeleted)
			{
				if (!node.IsNew)
					Invoke(obj, "DataPortal_DeleteSelf", s_noArgs, false);
				node.SetNew();
				return;
			}
			Invoke(obj, node.IsNew ? "DataPortal_Insert" : "DataPortal_Update", s_noArgs, false);
			node.MarkTreeOld();
		}

		#endregion

		#region Child objects

		/// <summary>Makes a new child and calls its Child_Create.</summary>
		public static T CreateChild<T>(params object[] parameters)
		{
			var obj = New<T>();
			if (obj is INode node)
			{
				node.MarkChild();
				node.SetNew();
			}
			Invoke(obj, "Child_Create", Args(parameters), false);
			return obj;
		}

		/// <summary>Makes a child and calls its Child_Fetch; it is left old and clean.</summary>
		public static T FetchChild<T>(params object[] parameters)
		{
			var obj = New<T>();
			(obj as INode)?.MarkChild();
			Invoke(obj, "Child_Fetch", Args(parameters), false);
			(obj as INode)?.SetOld();
			return obj;
		}

		/// <summary>
		/// Saves a child that has changes: deleted → Child_DeleteSelf (unless new), new → Child_Insert, else Child_Update
		/// (a list's Child_Update saves its removed items, then its items). A child method that takes no parameters is
		/// called when none fits the arguments.
		/// </summary>
		public static void UpdateChild(object child, params object[] parameters)
		{
			var args = Args(parameters);
			if (!(child is INode node))
			{
				Invoke(child, "Child_Update", args, true);
				return;
			}
			if (!node.IsDirty)
				return;
			if (node.IsDeleted)
			{
				if (!node.IsNew)
					Invoke(child, "Child_DeleteSelf", args, true);
				node.SetNew();
				return;
			}
			Invoke(child, node.IsNew ? "Child_Insert" : "Child_Update", args, true);
			node.SetOld();
		}

		#endregion

		#region Dispatch

		/// <summary>Runs the call now and gives its result (or exception) as a finished task.</summary>
		internal static Task<R> Run<R>(Func<R> call)
		{
			try
			{
				return Task.FromResult(call());
			}
			catch (Exception ex)
			{
				return Task.FromException<R>(ex);
			}
		}

		/// <summary>
		/// The arguments of a params call. A single array argument of another element type (e.g. an entity array) is
		/// passed as the array itself by C#, so it is wrapped back into one argument; a lone null is one null argument.
		/// </summary>
		private static object[] Args(object[] parameters)
		{
			if (parameters == null || parameters.GetType() != typeof(object[]))
				return new object[] { parameters };
			return parameters;
		}

		private static T New<T>()
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}

		private static void Invoke(object obj, string name, object[] args, bool allowParameterless)
		{
			var type = obj.GetType();
			var method = FindMethod(type, name, args);
			if (method == null && allowParameterless && args.Length > 0)
			{
				method = FindMethod(type, name, s_noArgs);
				args = s_noArgs;
			}
			if (method == null)
				throw new MissingMethodException(string.Format("{0} has no {1}({2}).", type.FullName, name,
					string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name))));

			var parameters = method.GetParameters();
			var callArgs = IsParamArray(parameters) ? new object[] { args } : args;
			try
			{
				var transactional = method.GetCustomAttribute<TransactionalAttribute>(true);
				if (transactional != null && transactional.TransactionType == TransactionalTypes.TransactionScope)
				{
					using (var scope = new TransactionScope(TransactionScopeOption.Required))
					{
						method.Invoke(obj, callArgs);
						scope.Complete();
					}
				}
				else
					method.Invoke(obj, callArgs);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		/// <summary>The best fitting method of the name on the most derived type that has one that fits.</summary>
		private static MethodInfo FindMethod(Type type, string name, object[] args)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				MethodInfo best = null;
				int bestScore = -1;
				foreach (var method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name != name)
						continue;
					int score = Score(method.GetParameters(), args);
					if (score > bestScore)
					{
						best = method;
						bestScore = score;
					}
				}
				if (best != null)
					return best;
			}
			return null;
		}

		/// <summary>-1 when the arguments do not fit; otherwise higher for closer fits (exact types count most).</summary>
		private static int Score(ParameterInfo[] parameters, object[] args)
		{
			if (IsParamArray(parameters))
				return 0;
			if (parameters.Length != args.Length)
				return -1;
			int score = 1;
			for (int i = 0; i < args.Length; i++)
			{
				var type = parameters[i].ParameterType;
				var arg = args[i];
				var underlying = Nullable.GetUnderlyingType(type);
				if (arg == null)
				{
					if (type.IsValueType && underlying == null)
						return -1;
				}
				else if (arg.GetType() == type)
					score += 2;
				else if (type.IsInstanceOfType(arg) || (underlying != null && underlying.IsInstanceOfType(arg)))
					score += 1;
				else
					return -1;
			}
			return score;
		}

		private static bool IsParamArray(ParameterInfo[] parameters)
		{
			return parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]) && parameters[0].IsDefined(typeof(ParamArrayAttribute), false);
		}

		#endregion
	}
}
