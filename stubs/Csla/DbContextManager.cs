// Stand-in for CSLA .NET (namespace Csla.Data.EntityFrameworkCore): DbContextManager<C>, which shares one EF Core context per connection string.
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace Csla.Data.EntityFrameworkCore
{
	/// <summary>
	/// Nested GetManager calls (on one thread) for one connection string share one <typeparamref name="C"/>, made through
	/// its constructor taking the connection string; it is disposed with the outermost manager.
	/// </summary>
	public class DbContextManager<C> : IDisposable where C : DbContext
	{
		[ThreadStatic] private static Dictionary<string, DbContextManager<C>> s_managers;

		private readonly string m_connectionString;
		private int m_refCount;

		private DbContextManager(string connectionString)
		{
			m_connectionString = connectionString;
			DbContext = (C)Activator.CreateInstance(typeof(C), connectionString);
		}

		public C DbContext { get; }

		public static DbContextManager<C> GetManager(string connectionString)
		{
			if (s_managers == null)
				s_managers = new Dictionary<string, DbContextManager<C>>();
			if (!s_managers.TryGetValue(connectionString, out var manager))
				s_managers[connectionString] = manager = new DbContextManager<C>(connectionString);
			manager.m_refCount++;
			return manager;
		}

		public void Dispose()
		{
			if (--m_refCount > 0)
				return;
			s_managers.Remove(m_connectionString);
			DbContext.Dispose();
		}
	}
}
