/*
 * Gathers static helpers for projects: they compose a display label from number, name and internal
 * name, find the project id carried by an arbitrary object and build a report context, and a set
 * of private CSLA command objects reaches the database. Each public data method, sync or async,
 * only creates the matching command, sends it through the CSLA DataPortal and returns the Result
 * of the instance the portal hands back. Inside each command, DataPortal_Execute opens an
 * EfDbContext through DbContextManager with the shared connection string, runs its query and
 * stores the outcome on the command before the manager is disposed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dravidor.Cooperative.DalEf;
using System.Security.Principal;
using Csla;
using Csla.Core;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Business.Csla;

namespace Dravidor.Cooperative.Business
{
    public static class ProjectBase
    {
        /// <summary>
        /// Builds the label from the trimmed number, a space, then the name chosen by
        /// GetNameOrDefault; a blank number returns only the name. Example: number " P12 ", name
        /// "Bridge" and an empty internal name give "P12 Bridge". number must not be null, since
        /// Trim is called on it.
        /// </summary>
        public static string GetNumberAndName(bool isNew, string number, string name, string internalName)
        {
            number = number.Trim();
            string nameOrDefault = GetNameOrDefault(isNew, name, internalName);

            if (number != string.Empty) return number + " " + nameOrDefault;
            else return nameOrDefault;
        }

        /// <summary>
        /// Returns the first non-blank of internalName and name, both trimmed, so an internal name
        /// wins over the name. When both are blank, new projects get NewProjectName and existing
        /// ones get StringsBiz.Project. internalName must not be null, and name must not be null
        /// whenever internalName is blank, because Trim is called on them.
        /// </summary>
        static string GetNameOrDefault(bool isNew, string name, string internalName)
        {
            internalName = internalName.Trim();
            if (internalName != string.Empty) return internalName;

            name = name.Trim();
            if (name != string.Empty) return name;
            else if (isNew) return NewProjectName;
            else return StringsBiz.Project;
        }

        public static string NewProjectName
        {
            // Fills the StringsBiz.NewObject format with the lowercased StringsBiz.Project text,
            // recomputed from the resource strings on every read.
            get { return string.Format(StringsBiz.NewObject, StringsBiz.Project.ToLower()); }
        }

        /// <summary>
        /// Holds the same characters as ILLEGAL_CHAR with a space between each; in both constants
        /// the double quote is appended as a separate literal.
        /// </summary>
        public const string ILLEGAL_CHAR_WITH_SPACES = "\\ / : ; , * ? < > | = " + "\"" + " `";
        public const string ILLEGAL_CHAR = "\\/:;,*?<>|=" + "\"" + "`";

        public static void DeleteProject(Guid id)
        {
            CommandDelete.Execute(id);
        }

        public static async Task DeleteProjectAsync(Guid id)
        {
            await CommandDelete.ExecuteAsync(id);
        }

        /// <summary>
        /// True if the project exists
        /// </summary>
        public static bool Exists(Guid id)
        {
            return CommandExists.Execute(id);
        }

        public static async Task<bool> ExistsAsync(Guid id)
        {
            return await CommandExists.ExecuteAsync(id);
        }

        public static string GetNumberAndName(Guid id)
        {
            return CommandGetNumberAndName.Execute(id);
        }

        public static async Task<string> GetNumberAndNameAsync(Guid id)
        {
            return await CommandGetNumberAndName.ExecuteAsync(id);
        }

        public static string[] GetNumbers()
        {
            return CommandGetNumbers.Execute();
        }

        public static async Task<string[]> GetNumbersAsync()
        {
            return await CommandGetNumbers.ExecuteAsync();
        }

        public static FolderAF GetProjectFolder(Guid id)
        {
            return CommandGetProjectFolder.Execute(id);
        }

        public static async Task<FolderAF> GetProjectFolderAsync(Guid id)
        {
            return await CommandGetProjectFolder.ExecuteAsync(id);
        }

        public static CoProjectFoldersDto GetProjectFoldersDto(Guid id)
        {
            return CommandGetProjectFoldersDto.Execute(id);
        }

        public static async Task<CoProjectFoldersDto> GetProjectFoldersDtoAsync(Guid id)
        {
            return await CommandGetProjectFoldersDto.ExecuteAsync(id);
        }

        /// <summary>
        /// Finds the project id carried by obj, checking in this order: obj itself implementing
        /// IHasProjectId; for an enumerable, its first element that implements it; for an
        /// IFilterable, its source list searched the same way. A null obj, an enumerable with no
        /// such element and any other object all give Guid.Empty. Example: a list whose first item
        /// lacks IHasProjectId but whose second has it yields the second item's id.
        /// </summary>
        public static Guid GetProjectId(object obj)
        {
            if (obj is IHasProjectId) return ((IHasProjectId)obj).ProjectId;

            if (obj is System.Collections.IEnumerable)
            {
                foreach (object item in (System.Collections.IEnumerable)obj)
                {
                    IHasProjectId hasParentId = item as IHasProjectId;
                    if (hasParentId != null) return hasParentId.ProjectId;
                }
            }

            // Also reached when obj is enumerable but none of its elements carries a project id,
            // so a filtered list can still resolve through its source list.
            IFilterable filter = obj as IFilterable;
            if (filter != null) return GetIFilterableProjectId(filter);

            return Guid.Empty;
        }

        /// <summary>
        /// Recurses into GetProjectId with the filter's SourceList; a null source list gives
        /// Guid.Empty.
        /// </summary>
        static Guid GetIFilterableProjectId(IFilterable filter)
        {
            System.Collections.IEnumerable sourceItems = filter.SourceList;
            if (sourceItems != null) return GetProjectId(sourceItems);
            return Guid.Empty;
        }

        /// <summary>
        /// Get the report context of the project
        /// </summary>
        public static ReportContext GetReportContext(IProjectInfo project)
        {
            // Takes the project's own Id rather than deriving it, names the context with
            // StringsBiz.Project and passes no selectable items, so the context's Items starts as
            // an empty array.
            ReportContext context = new ReportContext(project.Id, StringsBiz.Project, project, null);
            return context;
        }

        #region CommandDelete

        /// <summary>
        /// Deletes a project by id on the data portal side; Execute and ExecuteAsync only wrap the
        /// id in a command and run it.
        /// </summary>
        [Serializable()]
        class CommandDelete : CslaCommandBase<CommandDelete>
        {
            public static void Execute(Guid id)
            {
                var cmd = new CommandDelete(id);
                DataPortal.Execute(cmd);
            }
            public static async Task ExecuteAsync(Guid id)
            {
                var cmd = new CommandDelete { Id = id };
                await DataPortal.ExecuteAsync(cmd);
            }

            public Guid Id { get; private set; }

            void Create(Guid id)
            {
                Id = id;
            }

            private CommandDelete(Guid id)
            {
                Create(id);
            }

            /// <summary>
            /// Public parameterless constructor, also used by ExecuteAsync, which then sets Id
            /// through an object initializer.
            /// </summary>
            public CommandDelete() { }

            /// <summary>
            /// Both deletes run inside one TransactionScope, so if either fails neither is
            /// committed.
            /// </summary>
            [Transactional(TransactionalTypes.TransactionScope)]
            protected override void DataPortal_Execute()
            {
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    var context = ctx.DbContext;

                    // Rows for this id in the COJobProject extension table are removed through the
                    // extension stored procedure before the project row itself is deleted.
                    context.DeleteByExtensionStoredProcedure(EfDbContext.ExtensionTable.COJobProject, Id);
                    context.ProjectDelete(Id);
                }
            }
        }

        #endregion CommandDelete

        #region CommandExists

        /// <summary>
        /// Reports whether a project row with the given id exists; the answer travels back on
        /// Result.
        /// </summary>
        [Serializable()]
        class CommandExists : CslaCommandBase<CommandExists>
        {
            /// <summary>
            /// True if the project exists
            /// </summary>
            public static bool Execute(Guid id)
            {
                CommandExists cmd = new CommandExists(id);
                // The data portal returns a command instance that may not be the one passed in, so
                // Result is read from the returned object.
                cmd = DataPortal.Execute(cmd);
                return cmd.Result;
            }
            public static async Task<bool> ExecuteAsync(Guid id)
            {
                var cmd = new CommandExists(id);
                cmd = await DataPortal.ExecuteAsync(cmd);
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
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    var context = ctx.DbContext;

                    // Any on the filtered query asks the database for existence without loading
                    // the project; no match gives false.
                    Result = context.ProjectBases.Where(p => p.Id == Id).Any();
                }
            }
        }

        #endregion CommandExists

        #region CommandGetNumberAndName

        /// <summary>
        /// Returns the display label of one stored project, as built by GetNumberAndName.
        /// </summary>
        [Serializable()]
        class CommandGetNumberAndName : CslaCommandBase<CommandGetNumberAndName>
        {
            /// <summary>
            /// Get the project number and name
            /// </summary>
            public static string Execute(Guid id)
            {
                CommandGetNumberAndName cmd = new CommandGetNumberAndName(id);
                cmd = DataPortal.Execute(cmd);
                return cmd.Result;
            }
            public static async Task<string> ExecuteAsync(Guid id)
            {
                var cmd = new CommandGetNumberAndName(id);
                cmd = await DataPortal.ExecuteAsync(cmd);
                return cmd.Result;
            }

            public Guid Id { get; private set; }

            /// <summary>
            /// Get the project number and name
            /// </summary>
            public string Result { get; private set; }

            private void Create(Guid id)
            {
                Id = id;
            }

            private CommandGetNumberAndName(Guid id)
            {
                Create(id);
            }

            public CommandGetNumberAndName() { }

            protected override void DataPortal_Execute()
            {
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    var context = ctx.DbContext;

                    var projectQuery = context.ProjectBases.Where(p => p.Id == Id);

                    // Only Number, Name and InternalName are fetched; Single throws
                    // InvalidOperationException when no project has this id.
                    var item = projectQuery.Select(p => new { p.Number, p.Name, p.InternalName }).Single();

                    // isNew is false because the project is already stored, so a project with
                    // blank names falls back to StringsBiz.Project rather than NewProjectName.
                    Result = GetNumberAndName(false, item.Number, item.Name, item.InternalName);
                }
            }
        }

        #endregion CommandGetNumberAndName

        #region CommandGetNumbers

        /// <summary>
        /// Collects the distinct project numbers across all projects.
        /// </summary>
        [Serializable]
        class CommandGetNumbers : CslaCommandBase<CommandGetNumbers>
        {
            /// <summary>
            /// Get the project numbers
            /// </summary>
            public static string[] Execute()
            {
                CommandGetNumbers cmd = new CommandGetNumbers();
                cmd = DataPortal.Execute(cmd);
                return cmd.Result;
            }
            public static async Task<string[]> ExecuteAsync()
            {
                var cmd = new CommandGetNumbers();
                cmd = await DataPortal.ExecuteAsync(cmd);
                return cmd.Result;
            }

            public string[] Result { get; private set; }

            protected override void DataPortal_Execute()
            {
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    var context = ctx.DbContext;

                    // Distinct is part of the query, so duplicate numbers are dropped before the
                    // query is passed to SortValueItemsBase<string>.GetSortedValues, whose array
                    // becomes Result.
                    var projectQuery = context.ProjectBases.Select(p => p.Number).Distinct();

                    Result = SortValueItemsBase<string>.GetSortedValues(projectQuery);
                }
            }
        }

        #endregion CommandGetNumbers

        #region CommandGetProjectFolder

        /// <summary>
        /// Reads one project's folder type and folder path and returns them as a FolderAF.
        /// </summary>
        [Serializable()]
        class CommandGetProjectFolder : CslaCommandBase<CommandGetProjectFolder>
        {
            /// <summary>
            /// get the project folder
            /// </summary>
            public static FolderAF Execute(Guid id)
            {
                CommandGetProjectFolder cmd = new CommandGetProjectFolder(id);
                cmd = DataPortal.Execute(cmd);
                return cmd.Result;
            }
            public static async Task<FolderAF> ExecuteAsync(Guid id)
            {
                CommandGetProjectFolder cmd = new CommandGetProjectFolder(id);
                cmd = await DataPortal.ExecuteAsync(cmd);
                return cmd.Result;
            }

            public Guid Id { get; private set; }

            /// <summary>
            /// Get the project folder
            /// </summary>
            public FolderAF Result { get; private set; }

            private void Create(Guid id)
            {
                Id = id;
            }

            private CommandGetProjectFolder(Guid id)
            {
                Create(id);
            }

            public CommandGetProjectFolder() { }

            protected override void DataPortal_Execute()
            {
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    var context = ctx.DbContext;

                    var projectQuery = context.ProjectBases.Where(p => p.Id == Id);
                    // The stored FolderType value is cast to FolderTypeAF inside the projection;
                    // Single throws when the id matches no project.
                    var item = projectQuery.Select(p => new { FolderType = (FolderTypeAF)p.FolderType, p.Folder }).Single();
                    Result = new FolderAF(item.FolderType, item.Folder);
                }
            }
        }

        #endregion CommandGetProjectFolder

        #region CommandGetProjectFoldersDto

        /// <summary>
        /// Loads the folder settings of one project, including its jobs folder, as a
        /// CoProjectFoldersDto.
        /// </summary>
        [Serializable()]
        class CommandGetProjectFoldersDto : CslaCommandBase<CommandGetProjectFoldersDto>
        {
            /// <summary>
            /// Get the project FoldersDto
            /// </summary>
            public static CoProjectFoldersDto Execute(Guid id)
            {
                var cmd = new CommandGetProjectFoldersDto(id);
                cmd = DataPortal.Execute(cmd);
                return cmd.Result;
            }
            /// <summary>
            /// Get the project FoldersDto
            /// </summary>
            public static async Task<CoProjectFoldersDto> ExecuteAsync(Guid id)
            {
                var cmd = new CommandGetProjectFoldersDto(id);
                cmd = await DataPortal.ExecuteAsync(cmd);
                return cmd.Result;
            }

            public Guid Id { get; private set; }

            /// <summary>Get the project FoldersDto</summary>
            public CoProjectFoldersDto Result { get; private set; }

            private void Create(Guid id)
            {
                Id = id;
            }

            private CommandGetProjectFoldersDto(Guid id)
            {
                Create(id);
            }

            public CommandGetProjectFoldersDto() { }

            protected override void DataPortal_Execute()
            {
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    var context = ctx.DbContext;

                    IQueryable<Dravidor.Cooperative.DalEf.ProjectBase> query = context.ProjectBases.Where(p => p.Id == Id);

                    // The DTO is filled inside the query projection, so only these four columns
                    // are read; Single throws when no project matches.
                    Result = query.Select(p => new CoProjectFoldersDto()
                    {
                        Id = p.Id,
                        ProjectFolderType = (FolderTypeAF)p.FolderType,
                        ProjectFolder = p.Folder,
                        JobsFolder = p.JobsFolder,
                    }).Single();
                }
            }
        }

        #endregion CommandGetProjectFoldersDto
    }
}
