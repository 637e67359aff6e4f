/*
 * Exercises the project business object, its static queries and the CoProjectList read-only list
 * against a fresh test database. NewProject builds the standard test project: an absolute folder
 * at root\number with "Jobs" as its jobs folder. JobTests also uses this helper, and the Errors
 * helper reads one property's broken rules. The tests cover validation, the site-folder-relative
 * folder that follows number and name while the project is new, and the rejection of a stale copy
 * on save. They also check that deleting a project removes its jobs, drawings, models and generic
 * objects but not another project's rows.
 */
using System;
using System.IO;
using System.Linq;
using Csla.Rules;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Example;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class ProjectTests
	{
		/// <summary>
		/// The folder is built from the number alone, so NewProject(root, "P2") lands in root\P2
		/// whatever the name is.
		/// </summary>
		internal static Project NewProject(string root, string number = "P1", string name = "Bridge")
		{
			var project = Project.NewProject();
			project.Number = number;
			project.Name = name;
			project.Folder.FolderType = FolderTypeAPSJF.Absolute;
			project.Folder.Folder = Path.Combine(root, number);
			project.JobsFolder = "Jobs";
			return project;
		}

		/// <summary>The broken rules of one property, joined by '|'.</summary>
		internal static string Errors<T>(Csla.BusinessBase<T> obj, string property) where T : Csla.BusinessBase<T> =>
			string.Join("|", obj.BrokenRulesCollection.Where(r => r.Property == property).Select(r => r.Description));

		[Fact]
		public void ProjectIsSavedFetchedEditedAndDeleted()
		{
			string root = TestDb.Fresh();
			var project = NewProject(root).Save();
			// The absolute folder chosen by NewProject is created on disk.
			project.CreateFolder();
			Assert.True(Directory.Exists(Path.Combine(root, "P1")));

			var fetched = Project.GetProject(project.Id);
			Assert.Equal("P1 Bridge", fetched.NumberAndName);
			fetched.Name = "Tunnel";
			fetched.Save();
			Assert.Equal("P1 Tunnel", ProjectBase.GetNumberAndName(project.Id));

			ProjectBase.DeleteProject(project.Id);
			Assert.False(ProjectBase.Exists(project.Id));
		}

		[Fact]
		public void ProjectNumberAndJobsFolderAreValidated()
		{
			TestDb.Fresh();
			var project = Project.NewProject();
			// A new project with no number or name shows as "New project".
			Assert.Equal("New project", project.ToString());
			project.Name = "Bridge";
			Assert.Equal("The Number field is required.", Errors(project, "Number"));
			// Save refuses an object with broken rules by throwing ValidationException, so nothing
			// is written.
			Assert.Throws<ValidationException>(() => project.Save());

			string message = "Number contains an invalid character. These characters are not allowed: " + ProjectBase.ILLEGAL_CHAR_WITH_SPACES;
			foreach (char c in ProjectBase.ILLEGAL_CHAR)
			{
				project.Number = "P" + c + "1";
				Assert.Equal(message, Errors(project, "Number"));
			}
			// Surrounding spaces do not break the number rule, and the hyphen is not an illegal
			// character.
			project.Number = " P-1 ";
			Assert.Equal("", Errors(project, "Number"));

			// The jobs folder has its own rule that rejects a double slash anywhere in the value.
			project.JobsFolder = "Jobs//2020";
			Assert.Equal("Jobs folder must not contain a double slash.", Errors(project, "JobsFolder"));
		}

		[Fact]
		public void SiteFolderRelativeProjectFolderFollowsNumberAndNameWhileNew()
		{
			string root = TestDb.Fresh();
			// A site named "London" with a folder named "Projects" is written directly, so
			// site-relative folders have a root to resolve against.
			using (var db = new EfDbContext(ConnectionStringHelper.ConnectionString))
			{
				var site = new SiteConfiguration { Id = Guid.NewGuid(), Name = "London" };
				db.SiteConfigurations.Add(site);
				db.SiteConfigurationFolders.Add(new SiteConfigurationFolder { Id = Guid.NewGuid(), SiteConfigurationId = site.Id, Name = "Projects", Folder = Path.Combine(root, "Projects") });
				db.SaveChanges();
			}
			// The current site is global state, so the finally block resets it to null for later
			// tests.
			CurrentSiteConfiguration.SetCurrent("London");
			try
			{
				var project = Project.NewProject();
				project.Folder.FolderType = FolderTypeAPSJF.SiteFolderRelative;
				project.Folder.SiteFolderName = "Projects";
				Assert.Equal("New project", project.Folder.Folder);
				project.Number = "P1";
				project.Name = "Bridge";
				project.JobsFolder = "Jobs";
				// While the project is new and its folder untouched, the relative folder tracks
				// "number name".
				Assert.Equal("P1 Bridge", project.Folder.Folder);
				Assert.Equal(Path.Combine(root, "Projects", "P1 Bridge"), project.FolderPath);

				project = project.Save();
				var fetched = Project.GetProject(project.Id);
				// The stored project folder names the site folder in angle brackets, followed by a
				// backslash and the relative part.
				Assert.Equal("<Projects>\\P1 Bridge", ProjectBase.GetProjectFoldersDto(project.Id).ProjectFolder);
				Assert.Equal(Path.Combine(root, "Projects", "P1 Bridge"), fetched.FolderPath);

				// A job resolves through its project's site folder, or through its own.
				string jobFolder = Path.Combine(root, "Projects", "P1 Bridge", "Jobs", "J1 Deck");
				var job = JobTests.NewJob(project.Id, "J1", "Deck");
				// A job with the default folder resolves through the project's resolved folder,
				// its "Jobs" folder and "J1 Deck".
				Assert.Equal(jobFolder, job.FolderPath);
				job.Folder.FolderType = FolderTypeAPSJF.SiteFolderRelative;
				job.Folder.SiteFolderName = "Projects";
				// Switching the job to the same site folder makes its folder relative to that site
				// folder. The resolved path is therefore the same as before the switch.
				Assert.Equal(Path.Combine("P1 Bridge", "Jobs", "J1 Deck"), job.Folder.Folder);
				job = job.Save();
				Assert.Equal(jobFolder, JobBase.GetFolderPath(job.Id));
				Assert.Equal(jobFolder, Job.GetJob(job.Id).FolderPath);

				// A folder typed by hand no longer follows the name, nor does any folder once saved.
				var other = Project.NewProject();
				other.Folder.FolderType = FolderTypeAPSJF.SiteFolderRelative;
				other.Folder.SiteFolderName = "Projects";
				other.Folder.Folder = "Mine";
				other.Number = "P2";
				// A folder typed by hand is kept when the number changes afterwards.
				Assert.Equal("Mine", other.Folder.Folder);
				fetched.Number = "P9";
				// The fetched project is already saved, so a new number leaves its folder at "P1
				// Bridge".
				Assert.Equal("P1 Bridge", fetched.Folder.Folder);
			}
			finally
			{
				CurrentSiteConfiguration.SetCurrent(null);
			}
		}

		[Fact]
		public void SavingAStaleCopyOfAProjectFails()
		{
			string root = TestDb.Fresh();
			var project = NewProject(root).Save();
			// Two copies are fetched from the same row before either is changed.
			var first = Project.GetProject(project.Id);
			var stale = Project.GetProject(project.Id);
			first.Name = "Tunnel";
			first.Save();
			stale.Name = "Road";
			// The first copy's save changed the stored row, so saving the older copy throws and
			// the stored name stays "Tunnel".
			Assert.Throws<DbUpdateConcurrencyException>(() => stale.Save());
			Assert.Equal("P1 Tunnel", ProjectBase.GetNumberAndName(project.Id));
		}

		[Fact]
		public void DeletingAProjectTakesItsJobsDrawingsModelsAndGenericObjects()
		{
			string root = TestDb.Fresh();
			var project = NewProject(root).Save();
			// A second project with its own job, also numbered J1, shows that the delete is
			// limited to the deleted project's rows.
			var keep = NewProject(root, "P2").Save();
			var job = JobTests.NewJob(project.Id, "J1", "Deck").Save();
			var keptJob = JobTests.NewJob(keep.Id, "J1", "Deck").Save();
			var drawing = Drawing.NewDrawing(project.Id, job.Id);
			drawing.Number = "D1";
			drawing = drawing.Save();
			var model = Model.NewModel(project.Id, job.Id);
			model.FileName = "deck.ifc";
			model = model.Save();
			var genericObject = ProjectGenericObject.NewProjectGenericObject(project.Id, GenericClass.GetProjectExtendedDataGenericClass(), Guid.Empty);
			genericObject.Name = "Site";
			genericObject = genericObject.Save();

			ProjectBase.DeleteProject(project.Id);

			Assert.False(ProjectBase.Exists(project.Id));
			Assert.False(JobBase.Exists(job.Id));
			Assert.False(DrawingBase.Exists(drawing.Id));
			// The model is checked through GetFilePath, where null shows its row is gone.
			Assert.Null(ModelBase.GetFilePath(model.Id));
			using (var db = new EfDbContext(ConnectionStringHelper.ConnectionString))
				Assert.False(db.GenericObjects.Any(o => o.Id == genericObject.Id));
			Assert.True(ProjectBase.Exists(keep.Id));
			Assert.True(JobBase.Exists(keptJob.Id));
		}

		[Fact]
		public void ProjectQueriesAnswerFromStoredRows()
		{
			string root = TestDb.Fresh();
			// P10 is saved before P2, yet GetNumbers returns P2 first. This differs from both
			// insertion order and plain string order, where "P10" would come before "P2".
			var p10 = NewProject(root, "P10", "Tunnel").Save();
			var p2 = NewProject(root, "P2").Save();

			Assert.True(ProjectBase.Exists(p2.Id));
			Assert.False(ProjectBase.Exists(Guid.NewGuid()));
			Assert.Equal("P10 Tunnel", ProjectBase.GetNumberAndName(p10.Id));
			Assert.Equal(new[] { "P2", "P10" }, ProjectBase.GetNumbers());
			Assert.Equal(Path.Combine(root, "P2"), ProjectBase.GetProjectFolder(p2.Id).FolderPath);
			var dto = ProjectBase.GetProjectFoldersDto(p2.Id);
			// The folders DTO gives the folder type as a FolderTypeAF value, along with the
			// absolute folder and the jobs folder text.
			Assert.Equal(new object[] { p2.Id, FolderTypeAF.Absolute, Path.Combine(root, "P2"), "Jobs" },
				new object[] { dto.Id, dto.ProjectFolderType, dto.ProjectFolder, dto.JobsFolder });

			var list = CoProjectList.GetList(false);
			Assert.Equal(p10.Id, ProjectBase.GetProjectId(p10));
			// GetProjectId accepts a project, a list (matching the list's first entry here) or
			// null, which yields Guid.Empty.
			Assert.Equal(list[0].Id, ProjectBase.GetProjectId(list));
			Assert.Equal(Guid.Empty, ProjectBase.GetProjectId(null));

			var info = CoProjectInfo.GetCoProjectInfo(p10.Id);
			Assert.Equal("P10 Tunnel", info.ToString());
			Assert.Equal(Path.Combine(root, "P10"), info.FolderPath);
			var context = ProjectBase.GetReportContext(info);
			// The report context for one project is named "Project" and uses the info object
			// itself as its business object.
			Assert.Equal(new object[] { p10.Id, "Project", info }, new[] { context.ProjectId, context.Name, context.BusinessObject });
		}

		[Fact]
		public void CoProjectListLeavesOutArchivedProjectsUnlessAsked()
		{
			string root = TestDb.Fresh();
			var p10 = NewProject(root, "P10").Save();
			var p2 = NewProject(root, "P2");
			// P2 is archived before its first save, so the active list below leaves it out.
			p2.IsArchived = true;
			p2 = p2.Save();
			var p3 = NewProject(root, "P3", "Road").Save();

			var active = CoProjectList.GetList(false);
			Assert.Equal(new[] { "P10 Bridge", "P3 Road" }, active.Select(p => p.ToString()));
			Assert.Equal(new[] { "P10", "P2", "P3" }, CoProjectList.GetList(true).Select(p => p.Number.Value));
			// The ids are passed as P3, P2 but the projects come back as P2, P3, so the result
			// does not follow the order of the ids passed in.
			Assert.Equal(new[] { p2.Id, p3.Id }, CoProjectList.GetListAsync(new[] { p3.Id, p2.Id }).Result.Select(p => p.Id));

			// Lookups by id and by "number name" return the very instance held in the list, and an
			// archived project is not found.
			Assert.Same(active[1], active.GetCoProjectInfo(p3.Id));
			Assert.Same(active[1], active.GetCoProjectInfo("P3 Road"));
			Assert.Null(active.GetCoProjectInfo(p2.Id));

			var archived = CoProjectInfo.GetCoProjectInfo(p2.Id);
			active.ForceAdd(archived);
			// ForceAdd puts the archived project in even though the list is read-only; adding it a
			// second time does not add it again. The count is 3: two active projects and one
			// archived.
			active.ForceAdd(archived);
			Assert.Equal(3, active.Count);
			Assert.True(active.IsReadOnly);

			p3.Name = "Rail";
			p3 = p3.Save();
			// OnObjectSaved refreshes the entry from the saved project, so its text becomes "P3
			// Rail" without refetching the list.
			active[1].OnObjectSaved(p3);
			Assert.Equal("P3 Rail", active[1].ToString());
		}
	}
}
