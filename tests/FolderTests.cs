/*
 * Tests the folder and file-name editors and the folder-type enums behind them. FolderOwner holds
 * one editor of each kind and supplies OwnerFolder, the base that relative values resolve against;
 * it also records which property asked it for a default folder. AddSite writes site rows through
 * the EF context, and CurrentSiteConfiguration.SetCurrent chooses whose named folders resolve
 * site-relative values. Tests that set a site reset it to null in finally, so later tests start
 * without one. The tests cover type lists, validation messages, path resolution and the scanning
 * of absolute paths into relative forms.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Csla;
using Csla.Core;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	/// <summary>A caller's object holding a folder and a file-name editor, whose own folder they are relative to.</summary>
	[Serializable]
	public class FolderOwner : CoreBusinessBase<FolderOwner>, IOwnerFolder
	{
		/// <summary>
		/// Both editors are child properties of the owner; the tests reach them through Folder and
		/// File and check that they resolve against OwnerFolder.
		/// </summary>
		public static readonly PropertyInfo<FolderEditor> FolderProperty = RegisterProperty<FolderEditor>(p => p.Folder, "Folder");
		public static readonly PropertyInfo<FileNameEditor> FileProperty = RegisterProperty<FileNameEditor>(p => p.File, "File");

		public FolderOwner(string ownerFolder, FolderEditor folder, FileNameEditor file)
		{
			OwnerFolder = ownerFolder;
			LoadProperty(FolderProperty, folder);
			LoadProperty(FileProperty, file);
		}

		public FolderEditor Folder => ReadProperty(FolderProperty);
		public FileNameEditor File => ReadProperty(FileProperty);
		/// <summary>
		/// OwnerFolder is the base for project-relative values in both editors, as the "/r/Owner"
		/// checks show.
		/// </summary>
		public string OwnerFolder { get; }
		public string DefaultAskedFor { get; private set; }
		/// <summary>
		/// Keeps the property name an editor passes when it asks for a default folder; one test
		/// expects "DrawingFolder", the name of Prop.
		/// </summary>
		public void SetDefaultFolder(string propertyName) => DefaultAskedFor = propertyName;
	}

	public class FolderTests
	{
		/// <summary>
		/// Gives the property name "DrawingFolder" and the friendly name "Drawing folder" that the
		/// editors' messages use.
		/// </summary>
		static readonly PropertyInfo<string> Prop = new PropertyInfo<string>("DrawingFolder", "Drawing folder");

		/// <summary>Site rows as the installation keeps them; returns the site's id.</summary>
		internal static Guid AddSite(string name, params string[] nameAndFolder)
		{
			using (var db = new EfDbContext(ConnectionStringHelper.ConnectionString))
			{
				var site = new SiteConfiguration { Id = Guid.NewGuid(), Name = name };
				db.SiteConfigurations.Add(site);
				// nameAndFolder is read in pairs, a folder name and then its path, so it needs an
				// even count.
				for (int i = 0; i < nameAndFolder.Length; i += 2)
					db.SiteConfigurationFolders.Add(new SiteConfigurationFolder { Id = Guid.NewGuid(), SiteConfigurationId = site.Id, Name = nameAndFolder[i], Folder = nameAndFolder[i + 1] });
				db.SaveChanges();
				return site.Id;
			}
		}

		/// <summary>
		/// Renders a pick list as "Display=value; ..." with each value converted to a byte, so
		/// lists built from different enums compare by text and number alone.
		/// </summary>
		static string Types(DisplayValueItems list) => string.Join("; ", list.Select(i => i.Display + "=" + Convert.ToByte(i.Value)));

		[Fact]
		public void EditorsOfferTheFolderTypesTheirEnumAllows()
		{
			// Each editor family offers what its enum allows, named and sorted as the enum's own list.
			void Same<E>(DisplayValueItems enumList, E type)
			{
				// Reflection picks the factory overload whose last parameter is E, so each enum
				// family's own overload is the one tested.
				var folder = (FolderEditor)typeof(FolderEditor).GetMethod("NewFolderEditor", new[] { typeof(IPropertyInfo), typeof(bool), typeof(E) }).Invoke(null, new object[] { Prop, false, type });
				var file = (FileNameEditor)typeof(FileNameEditor).GetMethod("NewFileNameEditor", new[] { typeof(string), typeof(bool), typeof(E) }).Invoke(null, new object[] { "File", false, type });
				Assert.Equal(Types(enumList), Types(folder.GetFolderTypeList()));
				Assert.Equal(Types(enumList), Types(file.GetFolderTypeList()));
			}
			Same(FolderTypeAF.Absolute.GetList(), FolderTypeAF.Absolute);
			Same(FolderTypeAR.Absolute.GetList(), FolderTypeAR.Absolute);
			Same(FolderTypeARF.Absolute.GetList(), FolderTypeARF.Absolute);
			Same(FolderTypeAP.Absolute.GetList(), FolderTypeAP.Absolute);
			Same(FolderTypeAPS.Absolute.GetList(), FolderTypeAPS.Absolute);
			Same(FolderTypeAPJ.Absolute.GetList(), FolderTypeAPJ.Absolute);
			Same(FolderTypeAPF.Absolute.GetList(), FolderTypeAPF.Absolute);
			Same(FolderTypeAPSJ.Absolute.GetList(), FolderTypeAPSJ.Absolute);

			// Values use the common numbering: relative path and relative to project are both 1,
			// server 2, job 3 and site folder 4. Lists are sorted by display text, so "Relative to
			// job" comes before "Relative to project".
			Assert.Equal("Absolute path=0; Relative path=1", Types(FolderTypeAR.Absolute.GetList()));
			Assert.Equal("Absolute path=0; Relative path=1; Relative to site folder=4", Types(FolderTypeARF.Absolute.GetList()));
			Assert.Equal("Absolute path=0; Relative to job=3; Relative to project=1", Types(FolderTypePJ.Absolute.GetList()));
			Assert.Equal("Absolute path=0; Relative to job=3; Relative to project=1; Relative to server=2; Relative to site folder=4",
				Types(FolderEditor.NewFolderEditor(Prop, false, FolderTypeAPSJF.JobRelative).GetFolderTypeList()));

			// The full list names every member; a drive-relative one reads as relative to the folder whose drive it is.
			Assert.Equal(8, FolderTypeAPSJF.Absolute.GetList().Count);
			Assert.Equal("Relative to project", FolderTypeAPSJF.ProjectDriveRelative.GetFriendlyName());
			Assert.Equal("Relative to server", FolderTypeAPSJF.ServerDriveRelative.GetFriendlyName());
			Assert.Equal("Relative to job", FolderTypeAPSJF.JobDriveRelative.GetFriendlyName());

			// The editor keeps the given type on the common numbering.
			var editor = FolderEditor.NewFolderEditor(Prop, false, FolderTypeAPJ.JobRelative);
			// APJ JobRelative is held as APSJF JobRelative, whose byte is 3.
			Assert.Equal(FolderTypeAPSJF.JobRelative, editor.FolderType);
			Assert.Equal(3, editor.FolderTypeByte);
		}

		[Fact]
		public void EditorsValidateRequiredIllegalCharactersAndSlashes()
		{
			// Sets the type first and then the folder on the same editor, so each call sees the
			// rules for the new pair; an empty result means no broken rules.
			string Errors(FolderEditor e, FolderTypeAPSJF type, string folder)
			{
				e.FolderType = type;
				e.Folder = folder;
				return e.BrokenRulesCollection.ToString();
			}
			var required = FolderEditor.NewFolderEditor(Prop, true, FolderTypeAPSJF.Absolute);
			// A new required editor reports the missing folder before anything is set.
			Assert.Equal("Folder is required.", required.BrokenRulesCollection.ToString());
			// For Absolute, a folder that is not rooted is invalid, while "/rooted/folder" passes.
			Assert.Equal("Drawing folder is invalid.", Errors(required, FolderTypeAPSJF.Absolute, "not/rooted"));
			Assert.Equal("", Errors(required, FolderTypeAPSJF.Absolute, "/rooted/folder"));
			// An empty project-relative folder means the owner's folder itself.
			Assert.Equal("", Errors(required, FolderTypeAPSJF.ProjectRelative, ""));
			Assert.Equal("Drawing folder contains an invalid character. These characters are not allowed: : * ? < > | \"",
				Errors(required, FolderTypeAPSJF.ProjectRelative, "a:b"));
			// Either slash counts in these checks: "a/\\b" is a double slash, and a space right
			// before or after a slash is rejected, while a space elsewhere, as in "a\\b c", is
			// allowed.
			Assert.Equal("Drawing folder must not contain a double slash.", Errors(required, FolderTypeAPSJF.JobRelative, "a//b"));
			Assert.Equal("Drawing folder must not contain a double slash.", Errors(required, FolderTypeAPSJF.JobRelative, "a/\\b"));
			Assert.Equal("Drawing folder must not contain a space before a slash.", Errors(required, FolderTypeAPSJF.ServerRelative, "a \\b"));
			Assert.Equal("Drawing folder must not contain a space after a slash.", Errors(required, FolderTypeAPSJF.ServerRelative, "a\\ b"));
			Assert.Equal("", Errors(required, FolderTypeAPSJF.ServerRelative, "a\\b c"));
			// A site-relative folder needs the name of its site folder.
			Assert.Equal("Site folder name is required.", Errors(required, FolderTypeAPSJF.SiteFolderRelative, "a"));
			// An editor that is not required is valid when site-relative with no site folder name.
			Assert.True(FolderEditor.NewFolderEditor(Prop, false, FolderTypeAF.SiteFolderRelative).IsValid);

			// A file name is required whatever its type; its rules are the folder's.
			var file = FileNameEditor.NewFileNameEditor("Model file", true, FolderTypeAPSJF.ProjectRelative);
			// The required message says "File Name" rather than the given "Model file", while the
			// file editor's other messages use the given name.
			Assert.Equal("File Name is required.", file.BrokenRulesCollection.ToString());
			file.FileName = "m?.ifc";
			Assert.StartsWith("Model file contains an invalid character.", file.BrokenRulesCollection.ToString());
			file.FileName = "a//m.ifc";
			Assert.Equal("Model file must not contain a double slash.", file.BrokenRulesCollection.ToString());
			// While the file name breaks a rule, GetFilePath gives an empty string.
			Assert.Equal(string.Empty, file.GetFilePath());
			file.FileName = "a/m.ifc";
			Assert.True(file.IsValid);
		}

		[Fact]
		public void RelativeValuesResolveToPaths()
		{
			// These forward-slash paths stand for the project, server and job folders.
			string p = "/r/P", s = "/r/S", j = "/r/P/J";
			Assert.Equal("/x/y", FolderTypeAPSJF.Absolute.GetPath("/x/y", p, s, j, null));
			Assert.Equal("/r/P/a/b", FolderTypeAPSJF.ProjectRelative.GetPath("a/b", p, s, j, null));
			Assert.Equal("/r/S/a", FolderTypeAPSJF.ServerRelative.GetPath("a", p, s, j, null));
			Assert.Equal("/r/P/J/a", FolderTypeAPSJF.JobRelative.GetPath("a", p, s, j, null));
			// Resolved paths are normalised, so "a/../b" gives "/r/P/b".
			Assert.Equal("/r/P/b", FolderTypeAPSJF.ProjectRelative.GetPath("a/../b", p, s, j, null));
			// A rooted value stays as it is; a missing base leaves the value unresolved.
			Assert.Equal("/x/y", FolderTypeAPSJF.JobRelative.GetPath("/x/y", p, s, j, null));
			// With a null job base, the value comes back unchanged.
			Assert.Equal("a", FolderTypeAPSJF.JobRelative.GetPath("a", p, s, null, null));
			// A drive-relative value is joined to the drive of its folder.
			Assert.Equal("/Q/a", FolderTypeAPSJF.ProjectDriveRelative.GetPath("Q/a", p, s, j, null));

			// The narrower families hand their bases on in the right places.
			Assert.Equal("/r/S/a", FolderTypeAPS.ServerRelative.GetPath("a", p, s));
			// Each narrower GetPath takes only the bases its enum can use; AR and ARF resolve
			// Relative against the single base they are given.
			Assert.Equal("/r/P/J/a", FolderTypeAPJ.JobRelative.GetPath("a", p, j));
			Assert.Equal("/r/P/a", FolderTypeAR.Relative.GetPath("a", p));
			Assert.Equal("/r/P/a", FolderTypeARF.Relative.GetPath("a", p));
			Assert.Equal("/r/P/a", FolderTypeAPF.ProjectRelative.GetPath("a", p));

			// Editors resolve against their owner's folder.
			var owner = new FolderOwner("/r/Owner",
				FolderEditor.GetFolderEditor(Prop, false, FolderTypeAPF.ProjectRelative, "Sub"),
				FileNameEditor.GetFileNameEditor("File", false, FolderTypeAPF.ProjectRelative, "d/m.ifc"));
			// "Sub" resolves against OwnerFolder. The file editor gives both its folder and its
			// full path, and an absolute file name ignores the owner.
			Assert.Equal("/r/Owner/Sub", owner.Folder.GetFolderPathAPF());
			Assert.Equal(("/r/Owner/d", "/r/Owner/d/m.ifc"), (owner.File.GetFolderPath(), owner.File.GetFilePath()));
			owner.File.FileName = "/abs/d/m.ifc";
			Assert.Equal(("/abs/d", "/abs/d/m.ifc"), (owner.File.GetFolderPath(), owner.File.GetFilePath()));
		}

		[Fact]
		public void SiteFolderFormIsKeptReadAndResolved()
		{
			string root = TestDb.Fresh();
			// docs is the path of site London's folder named "Docs".
			string docs = Path.Combine(root, "London", "Docs");
			AddSite("London", "Docs", docs);
			CurrentSiteConfiguration.SetCurrent("London");
			try
			{
				// The stored form "<Docs>\\Sub" is split into the site folder name and the folder
				// under it, and SiteFolderNameSLASHFolder joins them back together.
				var editor = FolderEditor.GetFolderEditor(Prop, true, FolderTypeAF.SiteFolderRelative, "<Docs>\\Sub");
				Assert.Equal(("Docs", "Sub", "<Docs>\\Sub"), (editor.SiteFolderName, editor.Folder, editor.SiteFolderNameSLASHFolder));
				Assert.Equal(Path.Combine(docs, "Sub"), editor.GetFolderPath());
				// The editor, FolderAF and both static GetPath forms resolve the same stored value
				// through the current site; the APF form ignores its "/owner" base for a
				// site-relative value.
				Assert.Equal(Path.Combine(docs, "Sub"), new FolderAF(FolderTypeAF.SiteFolderRelative, "<Docs>\\Sub").FolderPath);
				Assert.Equal(Path.Combine(docs, "Sub"), FolderTypeAF.SiteFolderRelative.GetPath("<Docs>\\Sub"));
				Assert.Equal(Path.Combine(docs, "Sub"), FolderTypeAPF.SiteFolderRelative.GetPath("<Docs>\\Sub", "/owner"));

				// Leaving the site form for absolute keeps the resolved path; other types store the plain folder.
				editor.FolderType = FolderTypeAPSJF.Absolute;
				// Once the type is Absolute, the site folder name is empty, the combined form is
				// just the full path, and the editor is valid.
				Assert.Equal((Path.Combine(docs, "Sub"), "", Path.Combine(docs, "Sub"), true), (editor.Folder, editor.SiteFolderName, editor.SiteFolderNameSLASHFolder, editor.IsValid));

				var file = FileNameEditor.GetFileNameEditor("File", true, FolderTypeAPSJF.SiteFolderRelative, "<Docs>\\a\\b.txt");
				Assert.Equal(("Docs", "a\\b.txt", "<Docs>\\a\\b.txt"), (file.SiteFolderName, file.FileName, file.SiteFolderNameSLASHFileName));
				Assert.Equal(Path.Combine(docs, "x.txt"), FileNameEditor.GetFileNameEditor("File", true, FolderTypeAF.SiteFolderRelative, "<Docs>\\x.txt").GetFilePath());

				var folder = new FolderAF(FolderTypeAF.Absolute, "/abs/x");
				// An absolute FolderAF has no site folder name, and its path is the folder itself.
				Assert.Equal(("", "/abs/x", "/abs/x"), (folder.SiteFolderName, folder.Folder, folder.FolderPath));

				// With no current site a site-relative value stays unresolved.
				CurrentSiteConfiguration.SetCurrent(null);
				// Without a current site, the "<Docs>" prefix is dropped and only "Sub" is
				// returned.
				Assert.Equal("Sub", new FolderAF(FolderTypeAF.SiteFolderRelative, "<Docs>\\Sub").FolderPath);
			}
			finally { CurrentSiteConfiguration.SetCurrent(null); }
		}

		[Fact]
		public void AbsolutePathsAreScannedIntoRelativeForms()
		{
			string root = TestDb.Fresh();
			// own is the owner's folder and docs is the only site folder, so only paths under one
			// of these can be scanned into a relative form.
			string docs = Path.Combine(root, "Docs"), own = Path.Combine(root, "Owner");
			AddSite("London", "Docs", docs);
			CurrentSiteConfiguration.SetCurrent("London");
			try
			{
				var owner = new FolderOwner(own,
					FolderEditor.NewFolderEditor(Prop, false, FolderTypeAPSJF.ProjectRelative),
					FileNameEditor.NewFileNameEditor("File", false, FolderTypeAPF.Absolute));

				// Elsewhere: absolute, as typed.
				owner.Folder.SetFolderAndTryScanForRelativeFolder("/elsewhere/X");
				// The editor started as ProjectRelative; a path under no known base turns it into
				// Absolute.
				Assert.Equal((FolderTypeAPSJF.Absolute, "/elsewhere/X"), (owner.Folder.FolderType, owner.Folder.Folder));
				// Under the owner's folder: relative to it, whatever the type was.
				owner.Folder.SetFolderAndTryScanForRelativeFolder(Path.Combine(own, "Sub", "Deep"));
				// The scan sets ProjectRelative again and keeps the part below own, and the editor
				// stays valid.
				Assert.Equal((FolderTypeAPSJF.ProjectRelative, "Sub/Deep", true), (owner.Folder.FolderType, owner.Folder.Folder, owner.Folder.IsValid));

				// Choosing a site folder re-expresses an absolute folder under it; going back to absolute restores it.
				owner.Folder.Folder = Path.Combine(docs, "A");
				owner.Folder.FolderType = FolderTypeAPSJF.SiteFolderRelative;
				owner.Folder.SiteFolderName = "Docs";
				// Choosing SiteFolderRelative and then naming "Docs" rewrites the absolute docs/A
				// as "<Docs>\\A"; scanning docs/B keeps the site form.
				Assert.Equal("<Docs>\\A", owner.Folder.SiteFolderNameSLASHFolder);
				owner.Folder.SetFolderAndTryScanForRelativeFolder(Path.Combine(docs, "B"));
				Assert.Equal("<Docs>\\B", owner.Folder.SiteFolderNameSLASHFolder);
				owner.Folder.FolderType = FolderTypeAPSJF.Absolute;
				// Going back to Absolute turns "<Docs>\\B" into the full path again.
				Assert.Equal(Path.Combine(docs, "B"), owner.Folder.Folder);
				// A site folder name that does not hold the folder asks the owner for its default folder.
				owner.Folder.FolderType = FolderTypeAPSJF.SiteFolderRelative;
				owner.Folder.SiteFolderName = "Other";
				// London has no folder named "Other", so the editor calls SetDefaultFolder on its
				// owner with its property name.
				Assert.Equal("DrawingFolder", owner.DefaultAskedFor);

				// A file name becomes owner-relative when that type is chosen, and site-relative when scanned.
				owner.File.FileName = Path.Combine(own, "d", "m.ifc");
				owner.File.FolderType = FolderTypeAPSJF.ProjectRelative;
				// Switching the type to ProjectRelative rewrites an absolute name under own as
				// "d/m.ifc", and the full path stays the same.
				Assert.Equal("d/m.ifc", owner.File.FileName);
				Assert.Equal(Path.Combine(own, "d", "m.ifc"), owner.File.GetFilePath());
				owner.File.FolderType = FolderTypeAPSJF.SiteFolderRelative;
				owner.File.SiteFolderName = "Docs";
				// A scanned path under docs becomes "<Docs>\\f.txt"; a path under no base turns
				// the type into Absolute, and one under own turns it back into ProjectRelative.
				owner.File.SetFileNameAndTryScanForRelativeFolder(Path.Combine(docs, "f.txt"));
				Assert.Equal("<Docs>\\f.txt", owner.File.SiteFolderNameSLASHFileName);
				Assert.Equal(Path.Combine(docs, "f.txt"), owner.File.GetFilePath());
				owner.File.SetFileNameAndTryScanForRelativeFolder("/elsewhere/f.txt");
				Assert.Equal((FolderTypeAPSJF.Absolute, "/elsewhere/f.txt"), (owner.File.FolderType, owner.File.SiteFolderNameSLASHFileName));
				owner.File.SetFileNameAndTryScanForRelativeFolder(Path.Combine(own, "d", "m.ifc"));
				Assert.Equal((FolderTypeAPSJF.ProjectRelative, "d/m.ifc", Path.Combine(own, "d", "m.ifc")), (owner.File.FolderType, owner.File.FileName, owner.File.GetFilePath()));
			}
			finally { CurrentSiteConfiguration.SetCurrent(null); }

			// The type scans: job before project before server; a drive before its folder.
			FolderTypeAPSJF type;
			string rel;
			// The second argument is the project's drive, and the third, fifth and seventh are the
			// project, server and job folders. "/r/P/J/a" lies under both project and job, and the
			// job form wins.
			Assert.True(FolderTypeAPSJFExtensions.ScanForRelativePath("/r/P/J/a", null, "/r/P", null, "/s", null, "/r/P/J", out type, out rel));
			Assert.Equal((FolderTypeAPSJF.JobRelative, "a"), (type, rel));
			Assert.True(FolderTypeAPSJFExtensions.ScanForRelativePath("/s/a", null, "/r/P", null, "/s", null, "/r/P/J", out type, out rel));
			Assert.Equal((FolderTypeAPSJF.ServerRelative, "a"), (type, rel));
			// "/r/Q/a" is not under "/r/P" but is under its drive "/r", so the remainder "Q/a"
			// keeps the folder name.
			Assert.True(FolderTypeAPSJFExtensions.ScanForRelativePath("/r/Q/a", "/r", "/r/P", null, null, null, null, out type, out rel));
			Assert.Equal((FolderTypeAPSJF.ProjectDriveRelative, "Q/a"), (type, rel));
			// A sibling folder whose name starts with the base's is not under it.
			Assert.False(FolderTypeAPSJFExtensions.ScanForRelativePath("/r/Pro/a", null, "/r/P", null, null, null, null, out type, out rel));
			// When no base matches, the result is Absolute and the path comes back unchanged.
			Assert.False(FolderTypeAPSJFExtensions.ScanForRelativePath("/t/a", null, "/r/P", null, "/s", null, "/r/P/J", out type, out rel));
			Assert.Equal((FolderTypeAPSJF.Absolute, "/t/a"), (type, rel));

			// The APJ extension on string takes only project and job bases and returns the
			// narrower enum.
			Assert.True("/r/P/J/m.ifc".ScanForRelativePath(null, "/r/P", null, "/r/P/J", out FolderTypeAPJ apj, out rel));
			Assert.Equal((FolderTypeAPJ.JobRelative, "m.ifc"), (apj, rel));
		}

		[Fact]
		public async Task CurrentSitesNamedFoldersResolveSiteRelativePaths()
		{
			string root = TestDb.Fresh();
			string london = Path.Combine(root, "London"), paris = Path.Combine(root, "Paris");
			Guid londonId = AddSite("London", "Models", Path.Combine(london, "Models"), "Docs", Path.Combine(london, "Docs"));
			AddSite("Paris", "Docs", Path.Combine(paris, "Docs"));
			// Site names are matched without regard to case: "london" selects London.
			CurrentSiteConfiguration.SetCurrent("london");
			try
			{
				var current = CurrentSiteConfiguration.Instance;
				Assert.Equal(londonId, current.Id);
				// The current site's folders come sorted by name, Docs before Models, although
				// Models was added first.
				Assert.Equal(new[] { "Docs", "Models" }, current.Folders.Select(f => f.Name));
				var list = SiteConfigurationFolderList.Instance;
				// The folder list covers every site and matches site and folder names without
				// regard to case; an unknown folder gives null.
				Assert.Equal(Path.Combine(paris, "Docs"), list.GetSiteConfigurationFolderInfo("PARIS", "docs").Folder);
				Assert.Null(list.GetSiteConfigurationFolderInfo("London", "Nope"));
				// GetPath's last argument names the site folder; the other bases are null because
				// a site-relative value does not use them.
				Assert.Equal(Path.Combine(london, "Docs", "a"), FolderTypeAPSJF.SiteFolderRelative.GetPath("a", null, null, null, "Docs"));
				// A folder the current site does not have leaves the value unresolved.
				Assert.Equal("a", FolderTypeAPSJF.SiteFolderRelative.GetPath("a", null, null, null, "Archive"));

				// Changing the current site changes which "Docs" folder the same value resolves
				// to.
				CurrentSiteConfiguration.SetCurrent("Paris");
				Assert.Equal(Path.Combine(paris, "Docs", "a"), FolderTypeAPSJF.SiteFolderRelative.GetPath("a", null, null, null, "Docs"));

				// Rows added later are read when the list is loaded again.
				AddSite("Rome", "Docs", "/rome/docs");
				CurrentSiteConfiguration.SetCurrent("Rome");
				// The folder list was loaded before Rome's row existed, so "a" stays unresolved
				// until LoadInstanceAsync reads the rows again.
				Assert.Equal("a", FolderTypeAPSJF.SiteFolderRelative.GetPath("a", null, null, null, "Docs"));
				await SiteConfigurationFolderList.LoadInstanceAsync();
				Assert.Equal("/rome/docs/a", FolderTypeAPSJF.SiteFolderRelative.GetPath("a", null, null, null, "Docs"));

				CurrentSiteConfiguration.SetCurrent("Nowhere");
				// An unknown site gives an instance with an empty id and no folders, not null.
				Assert.Equal(Guid.Empty, CurrentSiteConfiguration.Instance.Id);
				Assert.Empty(CurrentSiteConfiguration.Instance.Folders);
			}
			finally { CurrentSiteConfiguration.SetCurrent(null); }
		}
	}
}
