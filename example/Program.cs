/*
 * Every business call reads ConnectionStringHelper.ConnectionString, so the string is set and the
 * schema created before the first object is made. Saves then run parent before child, because each
 * child's create reads its parent's stored row.
 */
using System;
using System.IO;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.Business;
using EfDbContext = Dravidor.Cooperative.DalEf.EfDbContext;

namespace Example
{
	/// <summary>
	/// Creates a database, then a project with a job, a drawing and a model, and prints what the
	/// library's queries give back.
	/// </summary>
	public static class Program
	{
		public static int Main()
		{
			string root = Path.Combine(Path.GetTempPath(), "cooperative-example");
			Directory.CreateDirectory(root);
			string dbFile = Path.Combine(root, "example.db");
			// File.Delete does nothing when the file is missing, and removing an old file leaves
			// CreateDatabase the new database it expects.
			File.Delete(dbFile);
			ConnectionStringHelper.ConnectionString = "Data Source=" + dbFile;
			EfDbContext.CreateDatabase(ConnectionStringHelper.ConnectionString);

			var project = Project.NewProject();
			project.Number = "P100";
			project.Name = "Bridge";
			project.Folder.FolderType = FolderTypeAPSJF.Absolute;
			project.Folder.Folder = Path.Combine(root, "P100");
			project.JobsFolder = "Jobs";
			// Save returns the saved object, so the result replaces the local one before its
			// folder is made and its Id is passed on.
			project = project.Save();
			project.CreateFolder();

			var job = Job.NewJob(project.Id);
			job.Number = "J1";
			job.Name = "Deck";
			job = job.Save();
			job.CreateFolder();

			var drawing = Drawing.NewDrawing(project.Id, job.Id);
			drawing.Number = "D1";
			// The saved drawing is not used afterwards, so Save's result is dropped.
			drawing.Save();

			var model = new ModelFactory().NewModel(project.Id, job.Id);
			model.FileName = Path.Combine(job.FolderPath, "deck.ifc");
			model = model.Save();

			Console.WriteLine("Project:   " + ProjectBase.GetNumberAndName(project.Id));
			Console.WriteLine("Folder:    " + ProjectBase.GetProjectFolder(project.Id).FolderPath);
			Console.WriteLine("Job:       " + JobBase.GetNumberAndName(job.Id) + " in " + JobBase.GetFolderPath(job.Id));
			foreach (var info in CoDrawingList.GetListByProject(project.Id))
				Console.WriteLine("Drawing:   " + info.NumberValue);
			Console.WriteLine("Model:     " + model.FolderType + " " + model.FileName + " -> " + ModelBase.GetFilePath(model.Id));
			Console.WriteLine("Projects:  " + CoProjectList.GetList(false).Count);
			return 0;
		}
	}
}
