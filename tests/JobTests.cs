/*
 * Exercises the job business object against a fresh test database. Each test first calls
 * TestDb.Fresh, so it never sees rows left by another test. It then saves a project through
 * ProjectTests.NewProject, which puts the project at root\P1 with "Jobs" as its jobs folder, and
 * adds jobs under it. The tests cover the save, fetch, edit and delete cycle and the checks on the
 * job number. They also cover how a job's folder is derived from its number and name under the
 * project's jobs folder, and the static queries and lists that read stored job rows.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class JobTests
	{
		/// <summary>
		/// Builds an unsaved job for the given project; callers chain Save() when they need a
		/// stored row, and ProjectTests reuses it for its own job checks.
		/// </summary>
		internal static Job NewJob(Guid projectId, string number, string name)
		{
			var job = Job.NewJob(projectId);
			job.Number = number;
			job.Name = name;
			return job;
		}

		[Fact]
		public void JobIsSavedFetchedEditedAndDeleted()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			// Save returns the stored object, so the returned instance is kept rather than the one
			// built by NewJob.
			var job = NewJob(project.Id, "J1", "Deck").Save();
			// The folder made is project folder + jobs folder + "number name", here
			// root\P1\Jobs\J1 Deck.
			job.CreateFolder();
			Assert.True(Directory.Exists(Path.Combine(root, "P1", "Jobs", "J1 Deck")));

			var fetched = Job.GetJob(job.Id);
			Assert.Equal("J1 Deck", fetched.ToString());
			Assert.Equal(project.Id, fetched.ProjectId);
			fetched.InternalName = "Upper deck";
			fetched.Save();
			// The static query reads the saved row, so the edit to InternalName shows up as the
			// name part of "J1 Upper deck".
			Assert.Equal("J1 Upper deck", JobBase.GetNumberAndName(job.Id));

			JobBase.DeleteJob(job.Id);
			Assert.False(JobBase.Exists(job.Id));
		}

		[Fact]
		public void JobNumberIsValidated()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			var job = Job.NewJob(project.Id);
			job.Name = "Deck";
			// Rules run as properties are set, so the missing number is reported before any save
			// is tried.
			Assert.Equal("The Number field is required.", ProjectTests.Errors(job, "Number"));

			string message = "Number contains an invalid character. These characters are not allowed: " + JobBase.ILLEGAL_CHAR_WITH_SPACES;
			// Each illegal character is tried in the middle of a number, and each must give the
			// same message listing the characters.
			foreach (char c in JobBase.ILLEGAL_CHAR)
			{
				job.Number = "J" + c + "1";
				Assert.Equal(message, ProjectTests.Errors(job, "Number"));
			}
			// A hyphen is not among the illegal characters, so "J-1" clears the rule and the job
			// becomes valid.
			job.Number = "J-1";
			Assert.True(job.IsValid);
		}

		[Fact]
		public void JobDefaultFolderFollowsNumberAndNameUnderTheJobsFolder()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			var job = Job.NewJob(project.Id);
			// JobsFolderPath joins the project folder root\P1 with the project's JobsFolder value
			// "Jobs".
			Assert.Equal(Path.Combine(root, "P1", "Jobs"), job.JobsFolderPath);
			// The default lies under the jobs folder, so it is made relative even after absolute was chosen.
			job.Folder.FolderType = FolderTypeAPSJF.Absolute;
			job.Number = "J1";
			// With no name set yet, the default folder uses the placeholder name "New job".
			Assert.Equal("J1 New job", job.Folder.Folder);
			job.Name = "Deck";
			// The job's own FolderType uses a different enum from the folder's FolderType, and
			// here it reads back Relative.
			Assert.Equal(FolderTypeARF.Relative, job.FolderType);
			Assert.Equal("J1 Deck", job.Folder.Folder);
			Assert.Equal(Path.Combine(root, "P1", "Jobs", "J1 Deck"), job.FolderPath);

			// A folder typed by hand under the jobs folder is made relative, and then stays.
			job.Folder.SetFolderAndTryScanForRelativeFolder(Path.Combine(root, "P1", "Jobs", "Deck"));
			// The hand-typed path under the jobs folder is reduced to "Deck". Renaming the job to
			// "Pier" afterwards leaves it alone, unlike the default folder above.
			Assert.Equal("Deck", job.Folder.Folder);
			job.Name = "Pier";
			Assert.Equal("Deck", job.Folder.Folder);

			// Outside the jobs folder it stays absolute.
			var other = NewJob(project.Id, "J2", "Pier");
			other.Folder.SetFolderAndTryScanForRelativeFolder(Path.Combine(root, "Elsewhere"));
			// A path outside root\P1\Jobs cannot be made relative, so both the type and the full
			// path stay absolute.
			Assert.Equal(FolderTypeARF.Absolute, other.FolderType);
			Assert.Equal(Path.Combine(root, "Elsewhere"), other.FolderPath);
		}

		[Fact]
		public void JobQueriesAnswerFromStoredRows()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			// J3 is saved before J2, and a J1 goes to a second project P2. The list checks below
			// therefore test sorting by number and filtering by project, not insertion order.
			var j3 = NewJob(project.Id, "J3", "Pier").Save();
			var j2 = NewJob(project.Id, "J2", "Deck").Save();
			NewJob(ProjectTests.NewProject(root, "P2").Save().Id, "J1", "Other").Save();
			string j2Folder = Path.Combine(root, "P1", "Jobs", "J2 Deck");

			Assert.True(JobBase.Exists(j2.Id));
			Assert.Equal("J3 Pier", JobBase.GetNumberAndName(j3.Id));
			// Resolved against the project's jobs folder, as the job itself does.
			Assert.Equal(j2Folder, JobBase.GetFolderPath(j2.Id));
			Assert.Equal(j2.FolderPath, JobBase.GetFolderPath(j2.Id));

			var list = JobList.GetList(project.Id);
			// Only P1's two jobs come back, ordered J2 then J3; the parameterless GetList below
			// returns all three jobs from both projects.
			Assert.Equal(new[] { "J2 Deck", "J3 Pier" }, list.Select(j => j.ToString()));
			Assert.Equal(j2Folder, list.GetJobInfo(j2.Id).FolderPath);
			Assert.Equal(3, JobList.GetList().Count);

			// JobConfig carries the project id, the "number name" text, and both the project
			// folder and the resolved job folder.
			var config = JobConfig.GetJobConfig(j2.Id);
			Assert.Equal(new object[] { project.Id, "J2 Deck", Path.Combine(root, "P1"), j2Folder },
				new object[] { config.ProjectId, config.ToString(), config.ProjectFolderPath, config.FolderPath });

			// The report context for a project is named "Jobs" and its items are that project's
			// jobs in list order.
			var context = JobBase.GetReportContext(CoProjectInfo.GetCoProjectInfo(project.Id));
			Assert.Equal("Jobs", context.Name);
			Assert.Equal(new[] { j2.Id, j3.Id }, context.Items.Cast<JobInfo>().Select(j => j.Id));
			((JobList)context.BusinessObject).GetJobInfo(j2.Id).Selected = false;
			// Items is read from the list each time, so clearing Selected on J2 drops it from the
			// items without building a new context.
			Assert.Equal(new[] { j3.Id }, context.Items.Cast<JobInfo>().Select(j => j.Id));

			JobBase.DeleteJob(j3.Id);
			// After deleting J3, a fresh list holds only J2.
			Assert.Equal(new[] { j2.Id }, JobList.GetList(project.Id).Select(j => j.Id));
		}
	}
}
