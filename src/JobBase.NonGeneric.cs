/*
 * Provides static job operations: deleting a job, checking that it exists, resolving its folder
 * path and building its display name, plus a report context and a number validation rule. Each
 * database operation is a private serializable CSLA command. Its static Execute or ExecuteAsync
 * creates the command with the job id, runs it through the data portal and reads Result from the
 * instance the portal returns. The public static methods of JobBase only forward to these
 * commands. Every command opens the EF context through DbContextManager with the shared connection
 * string.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Data.EntityFrameworkCore;
using Csla.Rules;
using COOP = Dravidor.Cooperative.DalEf;
using Dravidor.Business;
using Dravidor.Business.Csla;

namespace Dravidor.Cooperative.Business
  {
  public class JobBase
    {
    #region Fields 

    /// <summary>
    /// Holds the same characters as ILLEGAL_CHAR with spaces between them, and is only passed as
    /// readable text to the validation error, so the two constants must list the same characters.
    /// </summary>
    public const string ILLEGAL_CHAR_WITH_SPACES = @"\ / : ; , * ? < > | = "" `";
    /// <summary>
    /// Verbatim string, so the doubled quote is a single double-quote character in the set that
    /// ValidateNumber rejects.
    /// </summary>
    public const string ILLEGAL_CHAR = @"\/:;,*?<>|=""`";

    #endregion

    #region Command methods
    
    /// <summary>
    /// Removes a job's extension data and then the job row inside one transaction.
    /// </summary>
    [Serializable]
    private class CommandDelete : CslaCommandBase<CommandDelete>
      {
      public static void Execute(Guid id)
        {
        var cmd = new CommandDelete(id);
        DataPortal.Execute(cmd);
        }

      public static async Task ExecuteAsync(Guid id)
        {
        // Uses the public parameterless constructor with an initializer instead of the private
        // constructor, which gives the same Id because the private setter is reachable inside the
        // class.
        var cmd = new CommandDelete {Id = id};
        await DataPortal.ExecuteAsync(cmd);
        }

      #region Factory Methods
      
      public Guid Id { get; private set; }

      private void Create(Guid id)
        {
        Id = id;
        }

      private CommandDelete(Guid id)
        {
        Create(id);
        }

      public CommandDelete()
        {
        }

      #endregion

      #region Data access
      
      /// <summary>
      /// The transaction scope makes the extension delete and the job delete commit or roll back
      /// together.
      /// </summary>
      [Transactional(TransactionalTypes.TransactionScope)]
      protected override void DataPortal_Execute()
        {
        using (var ctx = DbContextManager<COOP.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
          {
          var dbCtx = ctx.DbContext;
          // Removes the job's extension-table data by id before JobDelete removes the job row
          // itself.
          dbCtx.DeleteByExtensionStoredProcedure(COOP.EfDbContext.ExtensionTable.Job, Id);
          dbCtx.JobDelete(Id);
          }
        }

      #endregion
        }

    [Serializable]
    private class CommandExists : CslaCommandBase<CommandExists>
      {
      public static bool Execute(Guid id)
        {
        var cmd = new CommandExists(id);
        // The result must be read from the instance the data portal returns, because when the
        // portal runs remotely that can be a different copy from cmd.
        cmd = DataPortal.Execute(cmd);
        return cmd.Result;
        }

      public static async Task<bool> ExecuteAsync(Guid id)
        {
        var cmd = new CommandExists(id);
        cmd = await DataPortal.ExecuteAsync(cmd);
        return cmd.Result;
        }

      #region Factory Methods
      
      public Guid Id { get; private set; }

      private void Create(Guid id)
        {
        Id = id;
        }

      private CommandExists(Guid id)
        {
        Create(id);
        }

      public CommandExists()
        {
        }

      #endregion

      #region Properties

      public bool Result { get; private set; }

      #endregion

      #region Data access
      
      protected override void DataPortal_Execute()
        {
        using (var ctx = DbContextManager<COOP.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
          {
          // Any() is translated to an existence query, so no job entity is loaded.
          Result = ctx.DbContext.JobBases.Where(j => j.Id == Id).Any();
          }
        }

      #endregion
        }

    [Serializable]
    private class CommandGetFolder : CslaCommandBase<CommandGetFolder>
      {
      public static string Execute(Guid id)
        {
        var cmd = new CommandGetFolder(id);
        cmd = DataPortal.Execute(cmd);
        return cmd.Result;
        }

      public static async Task<string> ExecuteAsync(Guid id)
        {
        var cmd = new CommandGetFolder(id);
        cmd = await DataPortal.ExecuteAsync(cmd);
        return cmd.Result;
        }

      #region Factory Methods
      
      public Guid Id { get; private set; }

      private void Create(Guid id)
        {
        Id = id;
        }

      private CommandGetFolder(Guid id)
        {
        Create(id);
        }

      public CommandGetFolder()
        {
        }

      #endregion

      #region Properties

      public string Result { get; private set; }

      #endregion

      #region Data access
      
      protected override void DataPortal_Execute()
        {
        using (var ctx = DbContextManager<COOP.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
          {
          // Projects only the folder fields of the job and its project, casting the stored
          // FolderType integers to the FolderTypeARF and FolderTypeAF enums.
          var dbJob = ctx.DbContext.JobBases.Where(j => j.Id == Id)
            .Select(j => new
              {
              JobFolderType = (FolderTypeARF)j.FolderType,
              JobFolder = j.Folder,
              ProjectFolderType = (FolderTypeAF)j.ProjectBase.FolderType,
              ProjectFolder = j.ProjectBase.Folder,
              j.ProjectBase.JobsFolder
              })
            .FirstOrDefault();

          // An unknown id leaves Result null.
          if (dbJob == null) return;
          // The project's FolderPath, combined with its JobsFolder, forms the base path against
          // which the job folder type resolves the job folder.
          var dbProjectFolder = new FolderAF(dbJob.ProjectFolderType, dbJob.ProjectFolder);
          // The job folder is resolved against the project's jobs folder, as JobBase.FolderPath does.
          Result = dbJob.JobFolderType.GetPath(dbJob.JobFolder, System.IO.Path.Combine(dbProjectFolder.FolderPath, dbJob.JobsFolder));
          }
        }

      #endregion
        }

    [Serializable]
    private class CommandGetNumberAndName : CslaCommandBase<CommandGetNumberAndName>
      {
      public static string Execute(Guid id)
        {
        var cmd = new CommandGetNumberAndName(id);
        cmd = DataPortal.Execute(cmd);
        return cmd.Result;
        }

      public static async Task<string> ExecuteAsync(Guid id)
        {
        var cmd = new CommandGetNumberAndName(id);
        cmd = await DataPortal.ExecuteAsync(cmd);
        return cmd.Result;
        }

      #region Factory Methods
      
      public Guid Id { get; private set; }

      private void Create(Guid id)
        {
        Id = id;
        }

      private CommandGetNumberAndName(Guid id)
        {
        Create(id);
        }

      public CommandGetNumberAndName()
        {
        }

      #endregion

      #region Properties

      public string Result { get; private set; }

      #endregion

      #region Data access
      
      protected override void DataPortal_Execute()
        {
        using (var ctx = DbContextManager<COOP.EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
          {
          // Single() throws when no job has this id, whereas CommandGetFolder returns null in that
          // case.
          var dbJob = ctx.DbContext.JobBases.Where(j => j.Id == Id)
            .Select(j => new
              {
              j.Number,
              j.Name,
              j.InternalName
              })
            .Single();

          // isNew is passed as false, so a job whose name and internal name are both blank shows
          // StringsScb.Job rather than the new-object text.
          Result = GetNumberAndName(false, dbJob.Number, dbJob.Name, dbJob.InternalName);
          }
        }

      #endregion
        }

    #endregion

    #region Public static methods
    
    #region NewJobName

    public static string NewJobName
      {
      // Inserts the lower-cased job word into the StringsBiz.NewObject format.
      get { return string.Format(StringsBiz.NewObject, StringsScb.Job.ToLower()); }
      }

    #endregion

    #region DeleteJob

    public static void DeleteJob(Guid id)
      {
      CommandDelete.Execute(id);
      }

    public static async Task DeleteJobAsync(Guid id)
      {
      await CommandDelete.ExecuteAsync(id);
      }

    #endregion

    #region Exists

    public static bool Exists(Guid id)
      {
      return CommandExists.Execute(id);
      }

    public static async Task<bool> ExistsAsync(Guid id)
      {
      return await CommandExists.ExecuteAsync(id);
      }

    #endregion

    #region GetFolderPath

    public static string GetFolderPath(Guid id)
      {
      return CommandGetFolder.Execute(id);
      }

    public static async Task<string> GetFolderPathAsync(Guid id)
      {
      return await CommandGetFolder.ExecuteAsync(id);
      }

    #endregion

    #region GetNameOrDefault

    /// <summary>
    /// Prefers the trimmed internal name, then the trimmed name, then a default. For example,
    /// internalName "  " and name " Pump " give "Pump". With both blank, it gives NewJobName if
    /// isNew and StringsScb.Job otherwise. Null arguments throw on Trim.
    /// </summary>
    public static string GetNameOrDefault(bool isNew, string name, string internalName)
      {
      internalName = internalName.Trim();
      if (internalName != string.Empty) return internalName;

      name = name.Trim();
      if (name != string.Empty) return name;

      if (isNew) return NewJobName;

      return StringsScb.Job;
      }

    #endregion

    #region GetNameOrInternalName

    /// <summary>
    /// Unlike GetNameOrDefault, this returns name untrimmed when the internal name is blank, so the
    /// result can be empty or padded.
    /// </summary>
    public static string GetNameOrInternalName(string name, string internalName)
      {
      internalName = internalName.Trim();
      if (internalName != string.Empty) return internalName;
      return name;
      }

    #endregion

    #region GetNumberAndName

    /// <summary>
    /// Trims the number and joins it to the resolved name with one space. For example, number " 12
    /// " with name "Pump" and a blank internal name gives "12 Pump". A blank number returns only
    /// the name.
    /// </summary>
    public static string GetNumberAndName(bool isNew, string number, string name, string internalName)
      {
      number = number.Trim();
      string n = GetNameOrDefault(isNew, name, internalName);
      if (number != string.Empty) return number + " " + n;

      return n;
      }

    public static string GetNumberAndName(Guid id)
      {
      return CommandGetNumberAndName.Execute(id);
      }

    public static async Task<string> GetNumberAndNameAsync(Guid id)
      {
      return await CommandGetNumberAndName.ExecuteAsync(id);
      }

    #endregion

    #region GetReportContext

    /// <summary>
    /// Loads the project's jobs and lets the report select them by number, name or internal name.
    /// </summary>
    public static ReportContext GetReportContext(IProjectInfo project)
      {
      var jobs = JobList.GetList(project.Id);
      var selectable = new Selectables<JobInfo>(
        new IPropertyInfo[] {JobInfo.NumberProperty, JobInfo.NameProperty, JobInfo.InternalNameProperty},
        jobs);
      var reportContext = new ReportContext(project.Id, StringsScb.Jobs, jobs, selectable);
      return reportContext;
      }

    #endregion 

    #region ValidateNumber

    /// <summary>
    /// Adds an invalid-character error for the property when value contains any character of
    /// ILLEGAL_CHAR. An empty value passes, and a null value throws.
    /// </summary>
    public static void ValidateNumber(IRuleContext context, IPropertyInfo propertyInfo, string value)
      {
      if (value.IndexOfAny(ILLEGAL_CHAR.ToCharArray()) >= 0) context.AddErrorResultStringContainsInvalidChar(propertyInfo, ILLEGAL_CHAR_WITH_SPACES);
      }

    #endregion

    #endregion
    }
  }
