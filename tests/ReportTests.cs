/*
 * Holds the test assembly's report extension and tests report templates, report contexts, the
 * extension loader and enum display lists. TestReportTemplateTypes and TestReporters are MEF
 * exports. ReportInterfaceConsumer finds them once this assembly's path is written under the
 * registry key used in the extension test. A ReportTemplate is built from a ReportTemplateType,
 * copying its fields and options. It is saved, then fetched against a type, and on fetch the
 * stored rows are matched to that type's current fields and options. ListReporter writes plain
 * text, so the report output can be checked line by line.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Csla.Core;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using Microsoft.Win32;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	// The tests' own extension: template types and a reporter exported through MEF.

	[Export(typeof(IReportTemplateTypeProvider))]
	public class TestReportTemplateTypes : IReportTemplateTypeProvider
	{
		/// <summary>
		/// The two template-type keys; ListReporter and the tests choose behaviour by these values.
		/// </summary>
		public const int DrawingRegisterKey = 7001, JobListKey = 7002;

		/// <summary>
		/// Field 2 has a header that differs from its name, and field 3 is passed false. A new
		/// template shows it as the only hidden field, as the Fields string in the first template
		/// test traces.
		/// </summary>
		public static ReportTemplateType DrawingRegister() => new ReportTemplateType(DrawingRegisterKey, "Drawing register",
			new ReportTemplateFieldTypes { new ReportTemplateFieldType(1, "Number"), new ReportTemplateFieldType(2, "Title", true, "Drawing title"), new ReportTemplateFieldType(3, "Revision", false) },
			new ReportTemplateOptionTypes { new ReportTemplateOptionType(1, "Show revisions", "true"), new ReportTemplateOptionType(2, "Group by", "Job") });

		public ReportTemplateTypes GetReportTemplateTypes() => new ReportTemplateTypes { DrawingRegister(), new ReportTemplateType(JobListKey, "Job list") };
	}

	[Export(typeof(IReporterProvider))]
	public class TestReporters : IReporterProvider
	{
		public Reporters GetReporters() => new Reporters { new ListReporter() };
	}

	/// <summary>Reports a drawing register on any context with items, a job list on a context named "Jobs".</summary>
	public class ListReporter : IReporter
	{
		/// <summary>
		/// A drawing register needs at least one item in the context, and Items counts only
		/// selected entries. A job list needs a context named "Jobs"; other keys are refused.
		/// </summary>
		public bool CanCreateReport(int key, ReportContext context) =>
			key == TestReportTemplateTypes.DrawingRegisterKey ? context.Items.Length > 0 : key == TestReportTemplateTypes.JobListKey && context.Name == "Jobs";

		/// <summary>
		/// Writes the headers of the visible fields in sort order and then one line per item, for
		/// example "Number", "Drawing title", "D1", "D3".
		/// </summary>
		public void CreateReport(ReportContext context, string fileName, ReportTemplate template) =>
			File.WriteAllLines(fileName, template.Fields.GetSortedVisibleFields().Select(f => f.Header).Concat(context.Items.Select(i => i.ToString())));

		/// <summary>
		/// This reporter offers no contexts of its own.
		/// </summary>
		public ReportContexts GetReportContexts(IProjectInfo project) => new ReportContexts();
	}

	/// <summary>
	/// A minimal selectable item with a project id, used to feed report contexts; the context's
	/// items depend on its Selected value.
	/// </summary>
	public class Pick : ISelectable, IHasProjectId
	{
		public Pick(string name, Guid projectId) { Name = name; ProjectId = projectId; }
		public string Name { get; }
		public Guid ProjectId { get; }
		public bool Selected { get; set; }
		public override string ToString() => Name;
	}

	public class ReportTests
	{
		/// <summary>
		/// Formats each field as field:sortorder:header:alignment:visible, ordered by sort order,
		/// so a whole template compares as one string.
		/// </summary>
		static string Fields(ReportTemplate t) => string.Join("|", t.Fields.OrderBy(f => f.SortOrder)
			.Select(f => f.Field + ":" + f.SortOrder + ":" + f.Header + ":" + f.AlignmentHorizontal + ":" + f.IsVisible));

		static string Options(ReportTemplate t) => string.Join(";", t.Options.OrderBy(o => o.Option).Select(o => o.Option + "=" + o.Value));

		[Fact]
		public void ReportTemplateIsMadeFromItsTypeSavedFetchedCopiedAndDeleted()
		{
			TestDb.Fresh();
			var type = TestReportTemplateTypes.DrawingRegister();
			var template = ReportTemplate.NewReportTemplate(type);
			Assert.Equal("Drawing register", template.Name);
			// Sort orders run 0, 1, 2 in the type's field order, and only field 3 starts hidden.
			Assert.Equal("1:0:Number:Default:True|2:1:Drawing title:Default:True|3:2:Revision:Default:False", Fields(template));
			Assert.Equal("1=true;2=Job", Options(template));

			template.Title = " Register ";
			template.PaperSize = PaperSizeEnum.A3;
			template.Fields.GetField(1).Header = "No.";
			template.Fields.GetField(1).AlignmentHorizontal = AlignmentHorizontal.Right;
			template.Fields.GetField(3).IsVisible = true;
			template.Options.GetOption(2).Value = "Model";
			template = template.Save();

			var fetched = ReportTemplate.GetReportTemplate(template.Id, type);
			Assert.Equal(("Drawing register", "Register", PaperSizeEnum.A3, PageOrientationEnum.Portrait),
				(fetched.Name, fetched.Title, fetched.PaperSize, fetched.PageOrientation));
			Assert.Equal("1:0:No.:Right:True|2:1:Drawing title:Default:True|3:2:Revision:Default:True", Fields(fetched));
			Assert.Equal("1=true;2=Model", Options(fetched));

			// Copying gives a new id and the name suffix " - copy", and keeps the field order,
			// visibility and options.
			var copy = ReportTemplate.NewReportTemplate(fetched).Save();
			Assert.NotEqual(template.Id, copy.Id);
			copy = ReportTemplate.GetReportTemplate(copy.Id, type);
			Assert.Equal("Drawing register - copy", copy.Name);
			Assert.Equal("1:0:True|2:1:True|3:2:True", string.Join("|", copy.Fields.OrderBy(f => f.SortOrder).Select(f => f.Field + ":" + f.SortOrder + ":" + f.IsVisible)));
			Assert.Equal(Options(fetched), Options(copy));

			// Deleting takes the template's fields and options with it; the copy stays.
			ReportTemplate.DeleteReportTemplate(template.Id);
			// Fetching a deleted template throws InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => ReportTemplate.GetReportTemplate(template.Id, type));
			using (var db = new EfDbContext(ConnectionStringHelper.ConnectionString))
			{
				// No field or option rows remain for the deleted template, while the copy still
				// has its three field rows.
				Assert.Equal(0, db.ReportTemplateFields.Count(f => f.ReportTemplateId == template.Id) + db.ReportTemplateOptions.Count(o => o.ReportTemplateId == template.Id));
				Assert.Equal(3, db.ReportTemplateFields.Count(f => f.ReportTemplateId == copy.Id));
			}
			Assert.Equal("Drawing register - copy", ReportTemplate.GetReportTemplate(copy.Id, type).Name);
		}

		[Fact]
		public void FetchedTemplateFollowsItsTypesFieldsAndOptions()
		{
			TestDb.Fresh();
			var template = ReportTemplate.NewReportTemplate(TestReportTemplateTypes.DrawingRegister()).Save();

			// The type has since lost field 1 and option 1, and gained field 4 and option 3.
			var changed = new ReportTemplateType(TestReportTemplateTypes.DrawingRegisterKey, "Drawing register",
				new ReportTemplateFieldTypes { new ReportTemplateFieldType(2, "Title"), new ReportTemplateFieldType(3, "Revision"), new ReportTemplateFieldType(4, "Status") },
				new ReportTemplateOptionTypes { new ReportTemplateOptionType(2, "Group by", "Job"), new ReportTemplateOptionType(3, "Page break", "no") });
			// Against the changed type, field 1 and option 1 are dropped and the sort orders close
			// up to 0, 1, 2. Field 4 comes in hidden, although a two-argument field was visible in
			// a new template. Option 3 takes its default "no".
			var fetched = ReportTemplate.GetReportTemplate(template.Id, changed);
			Assert.Equal("2:0:Title:Default:True|3:1:Revision:Default:False|4:2:Status:Default:False", Fields(fetched));
			Assert.Equal("2=Job;3=no", Options(fetched));

			// Saving drops the stale rows for good.
			fetched.Save();
			using (var db = new EfDbContext(ConnectionStringHelper.ConnectionString))
			{
				// After the save only rows for fields 2, 3 and 4 and options 2 and 3 remain
				// stored.
				Assert.Equal(new[] { 2, 3, 4 }, db.ReportTemplateFields.Where(f => f.ReportTemplateId == template.Id).OrderBy(f => f.SortOrder).Select(f => f.Field).ToArray());
				Assert.Equal(new[] { 2, 3 }, db.ReportTemplateOptions.Where(o => o.ReportTemplateId == template.Id).OrderBy(o => o.Option).Select(o => o.Option).ToArray());
			}
			Assert.Equal(Fields(fetched), Fields(ReportTemplate.GetReportTemplate(template.Id, changed)));
		}

		[Fact]
		public void TemplateFieldsAnswerByFieldNumberAndOrder()
		{
			TestDb.Fresh();
			var template = ReportTemplate.NewReportTemplate(TestReportTemplateTypes.DrawingRegister());
			var fields = template.Fields;
			// A field number the type lacks, such as 9, gives false or an empty name rather than
			// throwing.
			Assert.Equal((true, false), (fields.HasField(2), fields.HasField(9)));
			Assert.Equal((true, false, false), (fields.IsFieldVisible(1), fields.IsFieldVisible(3), fields.IsFieldVisible(9)));
			Assert.Equal(("Title", ""), (fields.GetFieldName(2), fields.GetFieldName(9)));
			// With no title set, TitleOrName falls back to the name.
			Assert.Equal("Drawing register", template.TitleOrName);

			fields.GetField(1).SortOrder = 1;
			fields.GetField(2).SortOrder = 0;
			((ISelectable)fields.GetField(3)).Selected = true;
			// Field 2 now sorts first, and setting Selected through ISelectable makes the hidden
			// field 3 visible, so it joins the list last.
			Assert.Equal(new[] { 2, 1, 3 }, fields.GetSortedVisibleFields().Select(f => f.Field));

			var title = fields.GetField(2);
			title.Header = "Sheet title";
			Assert.True(title.IsCustomHeader);
			// UseDefaultHeader restores the type's header and clears the custom flag.
			title.UseDefaultHeader();
			Assert.Equal(("Drawing title", false), (title.Header, title.IsCustomHeader));
			title.AlignmentHorizontal = AlignmentHorizontal.Centre;
			Assert.Equal("Centre", title.AlignmentHorizontalDisplay);

			// A header typed back to its default is kept as the default.
			title.Header = "Drawing title";
			template = template.Save();
			// After save and fetch, the header typed back to its default does not count as custom.
			Assert.False(ReportTemplate.GetReportTemplate(template.Id, TestReportTemplateTypes.DrawingRegister()).Fields.GetField(2).IsCustomHeader);
		}

		[Fact]
		public void ExtensionsRegisteredInTheRegistryProvideTypesAndReporters()
		{
			string root = TestDb.Fresh();
			const string vendorKey = @"Software\Dravidor";
			// Notes whether the vendor key existed, so cleanup removes the whole vendor key only
			// when this test created it and otherwise only the tests' subkey; writing under
			// LocalMachine needs write access.
			bool existed = Registry.LocalMachine.OpenSubKey(vendorKey) != null;
			string testsKey = @"Software\Dravidor\Cooperative\Extensions\CooperativeTests";
			using (var key = Registry.LocalMachine.CreateSubKey(testsKey + @"\Assemblies\Tests"))
				key.SetValue("InstallPath", typeof(TestReporters).Assembly.Location);
			try
			{
				var consumer = ReportInterfaceConsumer.Instance;
				// Both template types from the export are listed by name, and a key that no type
				// uses, such as 1, gives null.
				Assert.Equal(new[] { "Drawing register", "Job list" }, consumer.ReportTemplateTypes.Select(t => t.Name));
				Assert.Equal("Job list", consumer.GetReportTemplateType(TestReportTemplateTypes.JobListKey).Name);
				Assert.Null(consumer.GetReportTemplateType(1));

				Guid projectId = Guid.NewGuid();
				var picks = new[] { new Pick("D1", projectId), new Pick("D2", projectId), new Pick("D3", projectId) };
				var contexts = new ReportContexts();
				// Add returns the new context, whose items are the selected picks.
				var context = contexts.Add(projectId, "Drawings", picks, new Selectables<Pick>(new IPropertyInfo[0], picks));
				Assert.Equal(3, context.Items.Length);
				picks[1].Selected = false;
				Assert.Equal(new object[] { picks[0], picks[2] }, context.Items);

				context.Option = "Issued";
				context.Area = "North";
				// Split makes one context per selected item. Each copy keeps the project, name,
				// option and area, and has no selectable items of its own.
				var split = context.Split();
				Assert.Equal(new object[] { picks[0], picks[2] }, split.Select(c => c.Items.Single()));
				Assert.All(split, c => Assert.Equal((projectId, "Drawings", (ISelectables)null, (object)"Issued", "North"), (c.ProjectId, c.Name, c.SelectableItems, c.Option, c.Area)));

				Assert.IsType<ListReporter>(consumer.GetReporter(TestReportTemplateTypes.DrawingRegisterKey, context));
				// The job list needs the name "Jobs", so no reporter accepts it for a context
				// named "Drawings".
				Assert.Null(consumer.GetReporter(TestReportTemplateTypes.JobListKey, context));
				// GetReportLinks pairs each template type with a reporter that accepts the
				// context; only the drawing register qualifies here.
				var link = Assert.Single(consumer.GetReportLinks(context));
				Assert.Equal("Drawing register", link.TemplateType.Name);
				string file = Path.Combine(root, "register.txt");
				// A new template from the type hides Revision, so the file holds two headers and
				// then the selected picks D1 and D3.
				link.Reporter.CreateReport(link.Context, file, ReportTemplate.NewReportTemplate(link.TemplateType));
				Assert.Equal(new[] { "Number", "Drawing title", "D1", "D3" }, File.ReadAllLines(file));

				// A context with no items still matches the job list by its name.
				var jobs = contexts.Add(projectId, "Jobs", null, null);
				Assert.Equal(2, contexts.Count);
				Assert.Equal("Job list", Assert.Single(consumer.GetReportLinks(jobs)).TemplateType.Name);

				// Contexts made from a business object take its project; ids become the items.
				var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
				var byIds = new ReportContext(picks, ids);
				Assert.Equal(projectId, byIds.ProjectId);
				Assert.Equal(ids.Cast<object>(), byIds.Items);
				// A null id array gives an empty Items rather than null.
				Assert.Empty(new ReportContext(picks, (object[])null).Items);
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(existed ? testsKey : vendorKey);
			}
		}

		[Fact]
		public void DisplayListsNameEveryMember()
		{
			Assert.Equal("Categorical, Date, Decimal, Image URL, Integer, Multiline Text, On/Off, Text, True/False, Unique Identifier, URL, Yes/No",
				string.Join(", ", DataTypeEnum.Text.GetList().Select(i => i.Display)));
			Assert.Equal(DataTypeEnum.BoolYesNo, DataTypeEnum.Text.GetList().Single(i => i.Display == "Yes/No").Value);
			Assert.Equal("", ((DataTypeEnum)1).GetFriendlyName());
			Assert.Equal("Text MultilineText Url ImageUrl",
				string.Join(" ", Enum.GetValues(typeof(DataTypeEnum)).Cast<DataTypeEnum>().Where(t => t.IsString())));

			Assert.Equal("Default=Default, Left=Left, Centre=Centre, Right=Right",
				string.Join(", ", AlignmentHorizontalExtensions.GetList().Select(i => i.Display + "=" + i.Value)));
		}
	}
}
