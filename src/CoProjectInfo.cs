/*
 * Builds a read-only summary of one project, loaded either on its own or as a child row of a list.
 * A single load runs the nested command through the data portal, which queries ProjectBases by id
 * and passes the selected columns to Child_Fetch. Child_Fetch works out FolderPath from the folder
 * type and folder. OnObjectSaved copies values from a saved editable project so an existing
 * summary can be updated without a database round trip. Equality and hashing are based on identity
 * alone.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Csla;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class CoProjectInfo : ReadOnlyBaseHasId<CoProjectInfo>, IHasProjectId, IProjectInfo, IHasId
    {
        public SortValueItem Number { get; private set; }

        public string Name { get; private set; }

        public string InternalName { get; private set; }

        public FolderTypeAF FolderType { get; private set; }

        public string Folder { get; private set; }

        public string FolderPath { get; private set; }

        public bool IsArchived { get; private set; }

        #region IProject

        Guid IHasProjectId.ProjectId => this.Id;
        /// <summary>
        /// Returns InternalName when it is non-empty, otherwise Name; for example, InternalName ""
        /// and Name "Alpha" give "Alpha".
        /// </summary>
        public string NameOrInternalName => !string.IsNullOrEmpty(InternalName) ? InternalName : Name;

        /// <summary>
        /// Explicit interface member that exposes the number as text through
        /// SortValueItem.ToString, while the public Number stays a SortValueItem.
        /// </summary>
        string IProjectInfo.Number => this.Number.ToString();
        /// <summary>
        /// Formatting is left to ProjectBase.GetNumberAndName, which also receives IsNew along with
        /// the raw number value and both names.
        /// </summary>
        public string NumberAndName => ProjectBase.GetNumberAndName(IsNew, Number.Value, Name, InternalName);

        /// <summary>
        /// CoProjectList.GetCoProjectInfo(string) matches items against this text, so changing the
        /// format changes that lookup.
        /// </summary>
        public override string ToString() => this.NumberAndName;

        #endregion

        #region IEquatable

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Checking the type first makes any other type return false instead of failing on the
            // cast below.
            if (!(obj is CoProjectInfo))
                return false;
            return this.Equals((CoProjectInfo)obj);
        }

        /// <summary>
        /// Only Id is compared, so two summaries of the same project with different names are
        /// equal, and null is never equal.
        /// </summary>
        public bool Equals(CoProjectInfo projectInfo) => 
            projectInfo != null && Id == projectInfo.Id;

        /// <summary>
        /// The hash comes from GetIdValue rather than from the Id property, and an
        /// ArgumentException is thrown if that value is null.
        /// </summary>
        public override int GetHashCode()
        {
            object value = this.GetIdValue();
            if (value == null)
                throw new ArgumentException("GetIdValue must not return null");
            return value.GetHashCode();
        }

        #endregion

        #region IHasId

        /// <summary>
        /// A summary whose Id reports IsEmpty counts as new, and this flag feeds NumberAndName.
        /// </summary>
        public bool IsNew => Id.IsEmpty();

        #endregion

        #region UI Logic

        /// <summary>
        /// Overwrites this read-only object in place from a saved project; Folder and FolderPath
        /// are taken from the project as they are, not worked out with GetPath as Child_Fetch does.
        /// </summary>
        public void OnObjectSaved<T>(T project)
            where T : ProjectBase<T>
        {
            this.Id = project.Id;
            this.Number = new SortValueItem(project.Number);
            this.Name = project.Name;
            this.InternalName = project.InternalName;
            this.FolderType = project.Folder.FolderTypeAF;
            this.Folder = project.Folder.SiteFolderNameSLASHFolder;
            this.FolderPath = project.FolderPath;
            this.IsArchived = project.IsArchived;
        }

        #endregion

        #region Friendly Name

        protected override string FriendlyNameSingular => StringsBiz.Project;
        protected override string FriendlyNamePlural => StringsBiz.Projects;

        #endregion

        #region PropertyInfo

        /// <summary>
        /// Each entry registers a property with RP from a lambda and a display label;
        /// FolderProperty and FolderPathProperty share the label StringsBiz.Folder.
        /// </summary>
        public static readonly PropertyInfo<SortValueItem> NumberProperty = RP<SortValueItem>(p => p.Number, StringsBiz.Number);
        public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);
        public static readonly PropertyInfo<string> InternalNameProperty = RP<string>(p => p.InternalName, StringsScb.InternalName);
        public static readonly PropertyInfo<string> NameOrInternalNameProperty = RP<string>(p => p.NameOrInternalName, StringsScb.NameSlashInternalName);
        public static readonly PropertyInfo<FolderTypeAF> FolderTypeProperty = RP<FolderTypeAF>(p => p.FolderType, StringsScb.FolderType);
        public static readonly PropertyInfo<string> FolderProperty = RP<string>(p => p.Folder, StringsBiz.Folder);
        public static readonly PropertyInfo<string> FolderPathProperty = RP<string>(p => p.FolderPath, StringsBiz.Folder);
        public static readonly PropertyInfo<bool> IsArchivedProperty = RP<bool>(p => p.IsArchived, StringsBiz.Archived);

        #endregion
        #region Factory Methods

        /// <summary>
        /// Blocks until the command has run through the data portal and returns the summary it
        /// built.
        /// </summary>
        public static CoProjectInfo GetCoProjectInfo(Guid id)
        {
            return CommandGetInfo.Execute(id);
        }

        public static async Task<CoProjectInfo> GetCoProjectInfoAsync(Guid id)
        {
            return await CommandGetInfo.ExecuteAsync(id);
        }
        #endregion
        #region Data Access

        #region CommandGetInfo
        /// <summary>
        /// Carries the requested Id into the data portal and the built summary back out in Result.
        /// </summary>
        [Serializable]
        private class CommandGetInfo : CslaCommandBase<CommandGetInfo>
        {
            public static CoProjectInfo Execute(Guid id)
            {
                var cmd = new CommandGetInfo(id);
                // The data portal returns the executed command instance, so cmd must be reassigned
                // before Result can be read.
                cmd = DataPortal.Execute(cmd);
                return cmd.Result;
            }
            public static async Task<CoProjectInfo> ExecuteAsync(Guid id)
            {
                var cmd = new CommandGetInfo(id);
                cmd = await DataPortal.ExecuteAsync(cmd);
                return cmd.Result;
            }
            public Guid Id { get; private set; }
            public CoProjectInfo Result { get; private set; }

            private void Create(Guid id)
            {
                this.Id = id;
            }
            private CommandGetInfo(Guid id) { Create(id); }

            public CommandGetInfo() { }

            protected override void DataPortal_Execute()
            {
                // Gets a context manager for the configured connection string, and the using block
                // disposes it when the fetch ends.
                using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
                {
                    // Projects only the columns the summary needs and casts the stored folder type
                    // to FolderTypeAF; Single throws if no row, or more than one row, has this Id.
                    var info =
                    (from b in ctx.DbContext.ProjectBases
                     where b.Id == this.Id
                     select new
                     {
                         b.Id,
                         b.Number,
                         b.Name,
                         b.InternalName,
                         FolderType = (FolderTypeAF)b.FolderType,
                         b.Folder,
                         b.IsArchived,
                     }).Single();

                    // FetchChild passes these values to Child_Fetch, so they must stay in the same
                    // order as its parameters.
                    Result = DataPortal.FetchChild<CoProjectInfo>
                        (
                            info.Id,
                            info.Number,
                            info.Name,
                            info.InternalName,
                            info.FolderType,
                            info.Folder,
                            info.IsArchived
                        );
                }
            }
        }
        #endregion
        #region Child_Fetch

        /// <summary>
        /// Wraps the number string in a SortValueItem and works out FolderPath with
        /// folderType.GetPath(folder); all other values are stored as given.
        /// </summary>
        private void Child_Fetch(
            Guid id, string number, string name, string internalName, 
            FolderTypeAF folderType, string folder,
            bool isArchived
            )
        {
            Id = id;
            Number = new SortValueItem(number);
            Name = name;
            InternalName = internalName;
            FolderType = folderType;
            Folder = folder;
            FolderPath = folderType.GetPath(folder);
            IsArchived = isArchived;
        }

        #endregion

        #endregion
    }
}
