/*
 * Tests drawings and models against a fresh database. Each test makes a project and jobs with the
 * ProjectTests and JobTests helpers, saves drawings and models under them, and checks what the
 * static lookups on DrawingBase and ModelBase return. Model file names are given as full paths;
 * the tests check how these are stored in job- or project-relative form and rebuilt into full
 * paths under the project folder. Two helpers read LastChanged straight from the EF context. One
 * test writes a drawing row through that context so that the drawing carries a model.
 */
using System;
using System.IO;
using System.Linq;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Example;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class DrawingModelTests
	{
		/// <summary>
		/// Returns the saved instance; the tests use it for its Id.
		/// </summary>
		static Drawing NewDrawing(Guid projectId, Guid jobId, string number)
		{
			var drawing = Drawing.NewDrawing(projectId, jobId);
			drawing.Number = number;
			return drawing.Save();
		}

		[Fact]
		public void DrawingIsSavedFetchedListedAndDeleted()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			var job = JobTests.NewJob(project.Id, "J1", "Deck").Save();
			var drawing = NewDrawing(project.Id, job.Id, "D1");

			var fetched = Drawing.GetDrawing(drawing.Id);
			// A drawing made without a model reads back with a null ModelId.
			Assert.Equal(new object[] { "D1", job.Id, project.Id, null }, new object[] { fetched.Number, fetched.JobId, fetched.ProjectId, fetched.ModelId });
			fetched.Number = "D1a";
			fetched.Save();
			Assert.Equal(job.Id, DrawingBase.GetJobId(drawing.Id));

			var list = CoDrawingList.GetListByJob(job.Id);
			// Contains checks drawing numbers, so the list holds the renamed "D1a" and no longer
			// "D1".
			Assert.True(list.Contains("D1a"));
			Assert.False(list.Contains("D1"));
			Assert.Equal(project.Id, list.GetCoDrawingInfo(drawing.Id).ProjectId);

			fetched = Drawing.GetDrawing(drawing.Id);
			// Delete only marks the object; its row goes when Save is called.
			fetched.Delete();
			fetched.Save();
			Assert.False(DrawingBase.Exists(drawing.Id));
			// For a deleted drawing, GetJobId gives Guid.Empty rather than failing.
			Assert.Equal(Guid.Empty, DrawingBase.GetJobId(drawing.Id));
		}

		[Fact]
		public void DrawingListsAreInJobNumberThenDrawingNumberOrder()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			var j2 = JobTests.NewJob(project.Id, "J2", "Pier").Save();
			var j1 = JobTests.NewJob(project.Id, "J1", "Deck").Save();
			NewDrawing(project.Id, j2.Id, "D1");
			NewDrawing(project.Id, j1.Id, "D10");
			NewDrawing(project.Id, j1.Id, "D2");
			var other = ProjectTests.NewProject(root, "P2").Save();
			// The drawing in a second project checks that GetListByProject keeps to the project it
			// is given.
			NewDrawing(other.Id, JobTests.NewJob(other.Id, "J1", "Other").Save().Id, "D3");

			var byProject = CoDrawingList.GetListByProject(project.Id);
			// J2 was saved before J1, yet the list comes back in job-number order.
			Assert.Equal(new[] { "J1", "J1", "J2" }, byProject.Select(d => d.JobNumber.ToString()));
			// The job-number sort key orders by job, then by drawing number, "D2" before "D10".
			Assert.Equal(new[] { "D2", "D10", "D1" }, byProject.OrderBy(d => d.JobNumber).Select(d => d.NumberValue));
			Assert.Equal(new[] { "D1" }, CoDrawingList.GetListByJob(j2.Id).Select(d => d.NumberValue));
		}

		[Fact]
		public void ModelIsCreatedThroughTheFactorySavedFetchedAndDeleted()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			var job = JobTests.NewJob(project.Id, "J1", "Deck").Save();
			var factory = new ModelFactory();
			// The factory's folder lookups must agree with the FolderPath of the saved project and
			// job.
			Assert.Equal(project.FolderPath, factory.GetProjectFolder(project.Id));
			Assert.Equal(job.FolderPath, factory.GetJobFolder(job.Id));

			var model = factory.NewModel(project.Id, job.Id);
			// A full path directly in the job folder is stored as JobRelative with only the file
			// name. FilePath rebuilds it from the project folder root/P1, the Jobs folder and the
			// job folder "J1 Deck".
			model.FileName = Path.Combine(job.FolderPath, "deck.ifc");
			model.Tags = "steel; deck";
			model = model.Save();

			var fetched = Model.GetModel(model.Id);
			Assert.Equal(new object[] { FolderTypeAPJ.JobRelative, "deck.ifc", "steel; deck", project.Id },
				new object[] { fetched.FolderType, fetched.FileName, fetched.Tags, fetched.ProjectId });
			Assert.Equal(Path.Combine(root, "P1", "Jobs", "J1 Deck", "deck.ifc"), fetched.FilePath);
			Assert.Equal(fetched.FilePath, ModelBase.GetFilePath(model.Id));
			Assert.Equal(job.Id, ModelBase.GetJobId(model.Id));

			// After DeleteModel, GetJobId gives Guid.Empty and GetFilePath gives null.
			ModelBase.DeleteModel(model.Id);
			Assert.Equal(Guid.Empty, ModelBase.GetJobId(model.Id));
			Assert.Null(ModelBase.GetFilePath(model.Id));
		}

		[Fact]
		public void TypedModelFileNameIsScannedIntoJobOrProjectRelativeForm()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			var job = JobTests.NewJob(project.Id, "J1", "Deck").Save();
			var model = Model.NewModel(project.Id, job.Id);

			// A path in the project folder becomes ProjectRelative with the bare name; a path
			// outside root/P1 stays Absolute, and FilePath returns it as given.
			model.FileName = Path.Combine(root, "P1", "site.ifc");
			Assert.Equal(FolderTypeAPJ.ProjectRelative, model.FolderType);
			Assert.Equal("site.ifc", model.FileName);
			Assert.Equal(Path.Combine(root, "P1", "site.ifc"), model.FilePath);

			string outside = Path.Combine(root, "Elsewhere", "x.ifc");
			model.FileName = outside;
			Assert.Equal(FolderTypeAPJ.Absolute, model.FolderType);
			Assert.Equal(outside, model.FilePath);

			// A file in a subfolder of the job folder keeps that subfolder in its relative name.
			model.FileName = Path.Combine(root, "P1", "Jobs", "J1 Deck", "sub", "deck.ifc");
			Assert.Equal(FolderTypeAPJ.JobRelative, model.FolderType);
			Assert.Equal(Path.Combine("sub", "deck.ifc"), model.FileName);
			model = model.Save();
			Assert.Equal(Path.Combine(root, "P1", "Jobs", "J1 Deck", "sub", "deck.ifc"), ModelBase.GetFilePath(model.Id));
			// The static overload rebuilds the same path from its parts: the model's type and file
			// name, the project folder and its type, the jobs folder name, and the job folder with
			// its type.
			Assert.Equal(ModelBase.GetFilePath(model.Id), ModelBase.GetFilePath(FolderTypeAPJ.JobRelative, Path.Combine("sub", "deck.ifc"),
				FolderTypeAF.Absolute, Path.Combine(root, "P1"), "Jobs", FolderTypeARF.Relative, "J1 Deck"));
		}

		[Fact]
		public void SavingAnUnchangedModelOrJobLeavesLastChanged()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			var job = JobTests.NewJob(project.Id, "J1", "Deck").Save();
			var model = Model.NewModel(project.Id, job.Id);
			model.FileName = "deck.ifc";
			model = model.Save();
			// These timestamps from the first save are the baseline for the checks below.
			DateTime modelChanged = model.LastChanged;
			DateTime jobChanged = JobLastChanged(job.Id);

			// Edited and put back: the object is dirty, but its saved values are unchanged.
			model.Notes = "draft";
			// Putting Notes back leaves the object dirty, so Save does run; even so, the stored
			// LastChanged must stay as it was, both on the returned object and in the row.
			model.Notes = "";
			Assert.True(model.IsDirty);
			model = model.Save();
			job.Name = "Pier";
			job.Name = "Deck";
			// The job gets the same edit-and-restore treatment, and its stored LastChanged must
			// not move either.
			job = job.Save();
			Assert.Equal(modelChanged, model.LastChanged);
			Assert.Equal(modelChanged, ModelLastChanged(model.Id));
			Assert.Equal(jobChanged, JobLastChanged(job.Id));

			model.Notes = "final";
			model = model.Save();
			// A real change moves LastChanged forward, and the object and the stored row agree on
			// the new value.
			Assert.True(model.LastChanged > modelChanged);
			Assert.Equal(model.LastChanged, ModelLastChanged(model.Id));
		}

		/// <summary>
		/// Reads the stored value through a new context, so the result comes from the database and
		/// not from a business object.
		/// </summary>
		static DateTime ModelLastChanged(Guid id)
		{
			using (var db = new EfDbContext(ConnectionStringHelper.ConnectionString))
				return db.ModelBases.Single(m => m.Id == id).LastChanged;
		}

		static DateTime JobLastChanged(Guid id)
		{
			using (var db = new EfDbContext(ConnectionStringHelper.ConnectionString))
				return db.JobBases.Single(j => j.Id == id).LastChanged;
		}

		[Fact]
		public void UpdateJobIdMovesModelsAndTheirDrawings()
		{
			string root = TestDb.Fresh();
			var project = ProjectTests.NewProject(root).Save();
			var j1 = JobTests.NewJob(project.Id, "J1", "Deck").Save();
			var j2 = JobTests.NewJob(project.Id, "J2", "Pier").Save();
			// Three models are made in J1; models 0 and 1 are then moved, and model 2 stays as the
			// control.
			Guid[] models = new Guid[3];
			for (int i = 0; i < 3; i++)
			{
				var model = Model.NewModel(project.Id, j1.Id);
				model.FileName = Path.Combine(j1.FolderPath, "m" + i + ".ifc");
				models[i] = model.Save().Id;
			}
			// A drawing made from model 1 (the caller's Drawing class takes no model).
			var drawingId = Guid.NewGuid();
			using (var db = new EfDbContext(ConnectionStringHelper.ConnectionString))
			{
				// The row has JobId j1 and the ModelId of model 1, so moving that model should
				// take this drawing with it.
				db.DrawingBases.Add(new DalEf.DrawingBase { Id = drawingId, JobId = j1.Id, ModelId = models[1], Number = "D1" });
				db.SaveChanges();
			}
			var unmoved = NewDrawing(project.Id, j1.Id, "D2");

			// Only models 0 and 1 move. The drawing made from model 1 follows them, while D2,
			// which has no model, stays in J1. Model 1's job-relative file now resolves under J2's
			// folder.
			ModelBase.UpdateJobId(j2.Id, new[] { models[0], models[1] });

			Assert.Equal(new[] { j2.Id, j2.Id, j1.Id }, models.Select(ModelBase.GetJobId));
			Assert.Equal(j2.Id, DrawingBase.GetJobId(drawingId));
			Assert.Equal(j1.Id, DrawingBase.GetJobId(unmoved.Id));
			Assert.Equal(Path.Combine(root, "P1", "Jobs", "J2 Pier", "m1.ifc"), ModelBase.GetFilePath(models[1]));

			// Deleting a model takes the drawings made from it.
			ModelBase.DeleteModel(models[1]);
			// Only the drawing made from the deleted model is removed.
			Assert.False(DrawingBase.Exists(drawingId));
			Assert.True(DrawingBase.Exists(unmoved.Id));
		}
	}
}
