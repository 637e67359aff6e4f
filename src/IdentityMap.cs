/*
 * Maps a legacy integer id of a given type to its new Guid taken from the IdentityMaps table.
 * Every GetNewId overload funnels into a CSLA command run through the data portal, whose
 * DataPortal_Execute loads the whole table into a static dictionary keyed by type and old id. The
 * dictionary sits under a lock and is rebuilt only when a different connection string is asked
 * for.
 */
using System;
using System.Collections.Generic;
using Csla;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Csla.Data.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Dravidor.Cooperative.Business
{
	public class IdentityMap
	{
		#region Business Methods

		public static Guid GetNewId(IdentityMapType idType, int oldId)
		{
			return GetNewId(idType, oldId, null);
		}

		public static Guid GetNewId(IdentityMapType idType, int oldId, string connectionString)
		{
			return CommandGetNewId.Execute((int)idType, oldId, connectionString);
		}

		public static Guid GetNewId(int idType, int oldId)
		{
			return GetNewId(idType, oldId, null);
		}

		public static Guid GetNewId(int idType, int oldId, string connectionString)
		{
			return CommandGetNewId.Execute(idType, oldId, connectionString);
		}

		#endregion

		[Serializable]
		private class CommandGetNewId : Dravidor.Business.Csla.CslaCommandBase<CommandGetNewId>
		{
			/// <summary>
			/// Swapped in as a whole after a full load; lookups only read it.
			/// </summary>
			private static Dictionary<String, Guid> s_cache;
			private static String s_cacheConnectionString;
			private static readonly object s_cacheLock = new object();

			#region Factory Methods

			public static Guid Execute(int idType, int oldId, string connectionString)
			{
				CommandGetNewId command = new CommandGetNewId(idType, oldId, connectionString);
				// Result is read from the command the portal returns, not from the one passed in.
				command = DataPortal.Execute(command);
				return command.Result;
			}

			public static async Task<Guid> ExecuteAsync(int idType, int oldId, string connectionString)
			{
				CommandGetNewId cmd = new CommandGetNewId(idType, oldId, connectionString);
				cmd = await DataPortal.ExecuteAsync(cmd);
				return cmd.Result;
			}

			public int IdType { get; private set; }
			public int OldId { get; private set; }
			public String ConnectionString { get; private set; }
			public Guid Result { get; private set; }

			private void Create(int idType, int oldId, string connectionString)
			{
				IdType = idType;
				OldId = oldId;
				ConnectionString = connectionString;
			}

			private CommandGetNewId(int idType, int oldId, string connectionString = null)
			{
				Create(idType, oldId, connectionString);
			}

			public CommandGetNewId()
			{
			}

			#endregion

			#region Data Access

			protected override void DataPortal_Execute()
			{
				// The command's connection string, or the default one when none was passed.
				String connectionString = ConnectionString ?? ConnectionStringHelper.ConnectionString;
				lock (s_cacheLock)
				{
					// The first call, or a call for another database, rebuilds the cache;
					// alternating between two connection strings reloads the table on every
					// switch.
					if (s_cache == null || s_cacheConnectionString != connectionString)
					{
						// The cache is a static filled once for the database last asked for, so
						// mappings added later to it are not seen until restart.
						var cache = new Dictionary<string, Guid>();

						using (var dbContextManager = DbContextManager<EfDbContext>.GetManager(connectionString))
						{
							foreach (var dalEfIdentityMap in dbContextManager.DbContext.IdentityMaps)
							{
								// Add throws on a duplicate key, so two rows with the same Type and
								// OldId make the cache load fail; the cache is only kept once it
								// loaded whole.
								String key = GetKey(dalEfIdentityMap.Type, dalEfIdentityMap.OldId);
								cache.Add(key, dalEfIdentityMap.NewId);
							}
						}
						s_cache = cache;
						s_cacheConnectionString = connectionString;
					}


					Guid newId;
					String requestedKey = GetKey(IdType, OldId);
					// TryGetValue leaves newId as Guid.Empty when no row matches, so an unmapped
					// id yields Guid.Empty instead of an exception.
					s_cache.TryGetValue(requestedKey, out newId);
					Result = newId;
				}
			}

			private static String GetKey(int idType, int oldId)
			{
				// The space keeps pairs apart: type 1 with old id 23 gives "1 23", distinct from
				// type 12 with old id 3, which gives "12 3".
				return idType.ToString() + " " + oldId.ToString();
			}

			#endregion
		}
	}
}
