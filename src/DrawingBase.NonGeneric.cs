/*
 * Non-generic helpers for drawings that need only an id: Exists and GetJobId each wrap a private
 * CSLA command. Each static Execute builds the command, sends it through the data portal and reads
 * Result from the instance the portal returns. That returned copy is the one DataPortal_Execute
 * filled in.
 */
using Csla;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using System;
using System.Linq;

namespace Dravidor.Cooperative.Business
{
    public static class DrawingBase
    {
        #region Exists

        [Serializable]
        private class CommandExists : CslaCommandBase<CommandExists>
        {
            public static bool Execute(Guid id)
            {
                var cmd = new CommandExists(id);
                cmd = DataPortal.Execute<CommandExists>(cmd);

                return cmd.Result;
            }

            public static async System.Threading.Tasks.Task<bool> ExecuteAsync(Guid id)
            {
                var cmd = new CommandExists(id);
                cmd = await DataPortal.ExecuteAsync<CommandExists>(cmd);

                return cmd.Result;
            }

            public Guid Id { get; private set; }

            public bool Result { get; private set; }

            private void Create(Guid id)
            {
                Id = id;
            }

            private CommandExists(Guid id)
            {
                Create(id);
            }

            public CommandExists() { }

            protected override void DataPortal_Execute()
            {
                // Any() asks the database only whether a drawing with this Id exists; no row is
                // loaded.
                using (var manager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                    Result = manager.DbContext.DrawingBases.Where(d => d.Id == Id).Any();
            }
        }
        #endregion
        #region Exists

        /// <summary>
        /// Blocks on the data portal; ExistsAsync awaits the same command instead.
        /// </summary>
        public static bool Exists(Guid id)
        {
            return CommandExists.Execute(id);
        }

        public static async System.Threading.Tasks.Task<bool> ExistsAsync(Guid id)
        {
            return await CommandExists.ExecuteAsync(id);
        }
        #endregion
        #region GetJobId

        [Serializable]
        private class CommandGetJobId : CslaCommandBase<CommandGetJobId>
        {
            public static Guid Execute(Guid id)
            {
                var cmd = new CommandGetJobId(id);
                cmd = DataPortal.Execute<CommandGetJobId>(cmd);

                return cmd.Result;
            }

            public Guid Id { get; private set; }

            public Guid Result { get; private set; }

            private void Create(Guid id)
            {
                Id = id;
            }

            private CommandGetJobId(Guid id)
            {
                Create(id);
            }

            public CommandGetJobId() { }

            protected override void DataPortal_Execute()
            {
                // FirstOrDefault yields Guid.Empty when no drawing has this Id, so callers of
                // GetJobId cannot tell a missing drawing from an empty job id.
                using (var manager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                    Result = manager.DbContext.DrawingBases.Where(d => d.Id == Id).Select(d => d.JobId).FirstOrDefault();
            }
        }

        public static Guid GetJobId(Guid id)
        {
            return CommandGetJobId.Execute(id);
        }
        #endregion
    }
}
