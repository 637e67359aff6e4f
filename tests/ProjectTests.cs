using System;
using System.IO;
using Csla.Rules;
using Example;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class ProjectTests
	{
		static Project NewProject(string root, string number = "P1", string name = "Bridge")
		{
			var project = Project.NewProject();
			project.Number = number;
			project.Name = name;
			project.Folder.FolderType = FolderTypeAPSJF.Absolute;
			project.Folder.Folder = Path.Combine(root, number);
			project.JobsFolder = "Jobs";
			return project;
		}

		[Fact]
		public void ProjectIsSavedFetchedEditedAndDeleted()
		{
			string root = TestDb.Fresh();
			var project = NewProject(root).Save();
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
	}
}
