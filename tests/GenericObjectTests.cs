/*
 * Tests for project generic objects built on the class that PumpClass sets up. They cover
 * creating, fetching, saving and deleting objects; how written values convert per data type;
 * keeping the old value when a conversion fails; the limit rules; copies with and without the copy
 * suffix; copying a subtree; moving and deleting within the tree; and saving several objects
 * through one list. PumpClass.Create stores the unit, the categorical types, the property types
 * and the class before the project. The numbered properties Property00 to Property07 therefore
 * line up with the eight class properties in their order. Add saves one object per call, so tests
 * build trees by passing the ids of earlier objects as parents.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Csla.Rules;
using Example;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	/// <summary>
	/// A project and the class "Pump" made through the business objects: Name (text, 1–20 long), Built (date),
	/// Active (yes/no), Count (integer 0–10), Length (decimal 0–5.5, in metres), Ref (guid), Colour (categorical
	/// Red 0, Green 1, Blue 2) and Options (flags A 1, B 2, C 4), in that order.
	/// </summary>
	class PumpClass
	{
		/// <summary>
		/// Both fields are set only by Create.
		/// </summary>
		public Project Project;
		public GenericClass Class;

		/// <summary>
		/// Saves in dependency order. The metre unit and both categorical types come first, because
		/// the property types store their ids. The property types follow, then the class that uses
		/// them, and the project comes last.
		/// </summary>
		public static PumpClass Create(string root, string projectNumber = "P1")
		{
			var units = UnitTypes.GetUnitTypes();
			// IBindingList.AddNew creates the unit and adds it to units, so the units.Save below
			// stores it.
			var metre = (UnitType)((System.ComponentModel.IBindingList)units).AddNew();
			metre.Name = "metre";
			metre.Symbol = "m";
			units.Save();

			var colour = CategoricalDataType.NewCategoricalDataType();
			colour.Name = "Colour";
			foreach (var text in new[] { "Red", "Green", "Blue" })
				((CategoricalDataTypeValue)((System.ComponentModel.IBindingList)colour.Values).AddNew()).Value = text;
			colour = colour.Save();
			var options = CategoricalDataType.NewCategoricalDataType();
			options.Name = "Options";
			// With IsFlags set, A, B and C act as the bits 1, 2 and 4. A stored 5 therefore reads
			// back as "A, C", and 3 as "A, B".
			options.IsFlags = true;
			foreach (var text in new[] { "A", "B", "C" })
				((CategoricalDataTypeValue)((System.ComponentModel.IBindingList)options.Values).AddNew()).Value = text;
			options = options.Save();

			var types = PropertyTypes.GetPropertyTypes();
			// The categorical and unit ids default to Guid.Empty. Only Length gets the unit, and
			// only Colour and Options get categorical ids.
			void AddType(string name, DataTypeEnum dataType, Guid categoricalId = default(Guid), Guid unitId = default(Guid))
			{
				var type = (PropertyType)((System.ComponentModel.IBindingList)types).AddNew();
				type.Name = name;
				type.DataType = dataType;
				type.CategoricalDataTypeId = categoricalId;
				type.UnitTypeId = unitId;
			}
			AddType("Name", DataTypeEnum.Text);
			AddType("Built", DataTypeEnum.Date);
			AddType("Active", DataTypeEnum.BoolYesNo);
			AddType("Count", DataTypeEnum.Integer);
			AddType("Length", DataTypeEnum.Decimal, unitId: metre.Id);
			AddType("Ref", DataTypeEnum.Guid);
			AddType("Colour", DataTypeEnum.Categorical, colour.Id);
			AddType("Options", DataTypeEnum.Categorical, options.Id);
			// types is replaced by the saved collection, so GetPropertyType returns types that
			// carry stored ids.
			types = types.Save();

			var pump = GenericClass.NewGenericClass();
			pump.Name = "Pump";
			foreach (var name in new[] { "Name", "Built", "Active", "Count", "Length", "Ref", "Colour", "Options" })
				pump.Properties.AddNew(types.GetPropertyType(name));
			// Only Name, Count and Length get limits here. The rule test expects Count and Length
			// to refuse values below 0.
			pump.Properties[0].MinStringLength = 1;
			pump.Properties[0].MaxStringLength = 20;
			pump.Properties[3].MaxIntegerValue = 10;
			pump.Properties[4].MaxDecimalValue = 5.5;
			pump = pump.Save();

			// Class holds a fresh fetch of the saved class, not the object that Save returned.
			return new PumpClass { Project = NewProject(root, projectNumber), Class = GenericClass.GetGenericClass(pump.Id) };
		}

		/// <summary>
		/// The project folder is root joined with the number, such as root\P2 for the second
		/// project.
		/// </summary>
		public static Project NewProject(string root, string number)
		{
			var project = Project.NewProject();
			project.Number = number;
			project.Name = "Plant";
			project.Folder.FolderType = FolderTypeAPSJF.Absolute;
			project.Folder.Folder = Path.Combine(root, number);
			project.JobsFolder = "Jobs";
			return project.Save();
		}

		/// <summary>A saved pump (or folder, when class is null) of the project, under the given parent.</summary>
		public ProjectGenericObject Add(string name, Guid parent = default(Guid), string first = "Alpha", GenericClass cls = null, Guid projectId = default(Guid))
		{
			// A projectId of Guid.Empty means this helper's project. first is written only when
			// cls is null, that is, when the object uses Class.
			var obj = ProjectGenericObject.NewProjectGenericObject(projectId == Guid.Empty ? Project.Id : projectId, cls ?? Class, parent);
			obj.Name = name;
			if (cls == null)
				obj.Property00 = first;
			return obj.Save();
		}

		/// <summary>
		/// Each access fetches the system folder class again.
		/// </summary>
		public static GenericClass Folder => GenericClass.GetGenericClass(GenericClass.FOLDER_ID);
	}

	public class GenericObjectTests
	{
		[Fact]
		public void ProjectGenericObjectIsCreatedSavedFetchedAndDeleted()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			// Type 0 makes the base factories return a ProjectGenericObject, which both casts in
			// this test depend on.
			var pump = (ProjectGenericObject)GenericObjectBase.NewGenericObject(0, pumps.Project.Id, pumps.Class, Guid.Empty);
			pump.Name = "Feed pump";
			pump.Property00 = "P-101";
			pump.Property03 = 4;
			pump = pump.Save();

			var fetched = (ProjectGenericObject)GenericObjectBase.GetGenericObject(pump.Id, 0);
			Assert.Equal(pumps.Project.Id, fetched.ProjectId);
			Assert.Equal("Feed pump", fetched.Name);
			Assert.Equal("Pump", fetched.GenericObject.GenericClassName);
			Assert.Equal("P-101", fetched.Property00);
			// Integers read back as long, so 4 is compared with 4L.
			Assert.Equal(4L, fetched.Property03);
			// Property08 lies past the eighth class property and reads null.
			Assert.Null(fetched.Property08);
			Assert.Equal(new[] { "Name", "Built", "Active", "Count", "Length", "Ref", "Colour", "Options" },
				fetched.GetNumberedProperties().Select(p => p.FriendlyName));
			// GetNumberedProperties lists one entry per class property, with the type name as
			// FriendlyName and the static PropertyInfo of the same number.
			Assert.Same(ProjectGenericObject.Property07Property, fetched.GetNumberedProperties()[7].PropertyInfo);

			fetched.Name = "Return pump";
			fetched.Save();
			Assert.Equal("Return pump", ProjectGenericObject.GetProjectGenericObject(pump.Id).Name);

			// Delete followed by Save removes the object. DeleteProjectGenericObject removes an
			// object by its id alone.
			fetched.Delete();
			fetched.Save();
			Assert.Empty(GenericObjectList.GetListByProject(pumps.Project.Id));
			var other = pumps.Add("Spare");
			ProjectGenericObject.DeleteProjectGenericObject(other.Id);
			Assert.Empty(GenericObjectList.GetListByProject(pumps.Project.Id));
		}

		[Fact]
		public void NumberedPropertiesConvertWhatIsWrittenForEachDataType()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			var reference = Guid.NewGuid();
			var pump = ProjectGenericObject.NewProjectGenericObject(pumps.Project.Id, pumps.Class, Guid.Empty);
			pump.Name = "Pump";
			// Each write is converted to the property's data type. The number 101 becomes the text
			// "101", and the strings parse to a date, a bool, a long, a double and a Guid. The
			// categorical "1" stores index 1, and the flags value 5 reads back as the names of
			// bits 1 and 4.
			pump.Property00 = 101;
			pump.Property01 = "2020-05-17";
			pump.Property02 = "true";
			pump.Property03 = "7";
			pump.Property04 = "2.5";
			pump.Property05 = reference.ToString();
			pump.Property06 = "1";
			pump.Property07 = 5;
			Assert.Equal("101", pump.Property00);
			Assert.Equal(new DateTime(2020, 5, 17), pump.Property01);
			Assert.Equal(true, pump.Property02);
			Assert.Equal(7L, pump.Property03);
			Assert.Equal(2.5, pump.Property04);
			Assert.Equal(reference, pump.Property05);
			Assert.Equal(1L, pump.Property06);
			Assert.Equal("A, C", pump.Property07);
			pump = pump.Save();

			var fetched = ProjectGenericObject.GetProjectGenericObject(pump.Id);
			Assert.Equal("101", fetched.Property00);
			Assert.Equal(new DateTime(2020, 5, 17), fetched.Property01);
			Assert.Equal(true, fetched.Property02);
			Assert.Equal(7L, fetched.Property03);
			Assert.Equal(2.5, fetched.Property04);
			Assert.Equal(reference, fetched.Property05);
			Assert.Equal(1L, fetched.Property06);
			Assert.Equal("A, C", fetched.Property07);
			// GetValueString shows the categorical name, Green for 1, and GetDisplayValue shows
			// the yes/no value true as Yes.
			Assert.Equal("Green", fetched.GenericObject.Properties[6].GetValueString("-"));
			Assert.Equal("Yes", fetched.GenericObject.Properties[2].GetDisplayValue());
		}

		[Fact]
		public void FailedConversionsKeepTheOldValue()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			var reference = Guid.NewGuid();
			var pump = ProjectGenericObject.NewProjectGenericObject(pumps.Project.Id, pumps.Class, Guid.Empty);
			pump.Property01 = new DateTime(2021, 1, 2);
			pump.Property02 = true;
			pump.Property03 = 3;
			pump.Property04 = 1.5;
			pump.Property05 = reference;
			pump.Property06 = 2;

			// Strings that don't convert leave each typed value as it was. This includes "Blue",
			// which the categorical property doesn't accept by name.
			pump.Property01 = "not a date";
			pump.Property02 = "maybe";
			pump.Property03 = "three";
			pump.Property04 = "abc";
			pump.Property05 = "no guid";
			pump.Property06 = "Blue";
			// A null is ignored by number and reference fields and clears a text field.
			pump.Property03 = pump.Property04 = pump.Property05 = pump.Property06 = null;
			pump.Property00 = "P-1";
			pump.Property00 = null;
			// A cleared text reads back as an empty string, not null.
			Assert.Equal("", pump.Property00);
			Assert.Equal(new DateTime(2021, 1, 2), pump.Property01);
			Assert.Equal(true, pump.Property02);
			Assert.Equal(3L, pump.Property03);
			Assert.Equal(1.5, pump.Property04);
			Assert.Equal(reference, pump.Property05);
			Assert.Equal(2L, pump.Property06);
		}

		[Fact]
		public void ValuesOutsideTheClassPropertyLimitsAreRefused()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			var pump = ProjectGenericObject.NewProjectGenericObject(pumps.Project.Id, pumps.Class, Guid.Empty);
			// Joins the descriptions of one property's broken rules with " | ", so an empty string
			// means that property has no broken rules.
			string Errors(int index) => string.Join(" | ", pump.GenericObject.Properties[index].BrokenRulesCollection.Select(r => r.Description));
			// Before a name is set, the object's own rules report the missing Name and nothing
			// else.
			Assert.Equal("The Name field is required.", string.Join(" | ", pump.GenericObject.BrokenRulesCollection.Select(r => r.Description)));
			pump.Name = "Pump";
			Assert.Empty(pump.GenericObject.BrokenRulesCollection);

			// This message comes from the minimum length of 1 set in PumpClass.Create. The object
			// stays invalid even though its own rules now pass.
			Assert.Equal("Name is required.", Errors(0));
			Assert.False(pump.IsValid);
			// 21 characters, 11 and 5.6 are each one step past the limits 20, 10 and 5.5.
			pump.Property00 = new string('x', 21);
			pump.Property03 = 11;
			pump.Property04 = 5.6;
			Assert.Equal("Name must be between 1 and 20 characters long.", Errors(0));
			Assert.Equal("Count must be at most 10.", Errors(3));
			Assert.Equal("Length must be at most 5.5.", Errors(4));
			// -1 and -0.1 fall just below the minimum of 0.
			pump.Property03 = -1;
			pump.Property04 = -0.1;
			Assert.Equal("Count must be at least 0.", Errors(3));
			Assert.Equal("Length must be at least 0.", Errors(4));
			// Save throws ValidationException, and its message carries the property messages.
			var refused = Assert.Throws<ValidationException>(() => pump.Save());
			Assert.Contains("Count must be at least 0.", refused.Message);

			pump.Property00 = "P-1";
			// Values exactly at the limits are accepted, so the maxima are inclusive.
			pump.Property03 = 10;
			pump.Property04 = 5.5;
			Assert.True(pump.IsValid);
			pump.Save();
			Assert.Equal(10L, ProjectGenericObject.GetProjectGenericObject(pump.Id).Property03);
		}

		[Fact]
		public void CopiesTakeTheValuesAndMarkOrDropTheCopySuffix()
		{
			string root = TestDb.Fresh();
			var pumps = PumpClass.Create(root);
			var folder = pumps.Add("Plant room", cls: PumpClass.Folder);
			var source = ProjectGenericObject.NewProjectGenericObject(pumps.Project.Id, pumps.Class, folder.Id);
			source.Name = "Pump A";
			source.Property00 = "Alpha";
			source.Property03 = 3;
			source = source.Save();

			var copy = ProjectGenericObject.NewProjectGenericObject(pumps.Project.Id, pumps.Class, Guid.Empty);
			// With true, CopyFrom keeps the name as it is, adds " - Copy" to the first text value
			// and takes the integer unchanged.
			copy.CopyFrom(source, true);
			Assert.Equal("Pump A", copy.Name);
			Assert.Equal("Alpha - Copy", copy.Property00);
			Assert.Equal(3L, copy.Property03);
			var otherClass = ProjectGenericObject.NewProjectGenericObject(pumps.Project.Id, PumpClass.Folder, Guid.Empty);
			// When the source has another class, the name is not copied and stays empty.
			otherClass.CopyFrom(source, true);
			Assert.Equal("", otherClass.Name);

			// The plain copy gets a new id but keeps the source's parent folder and its text as
			// they were. Passing true as the last argument adds the suffix instead.
			var plain = (ProjectGenericObject)GenericObjectBase.CreateNewCopyAndSaveIgnoreChildren(source.Id, 0, pumps.Project.Id);
			Assert.NotEqual(source.Id, plain.Id);
			Assert.Equal("Alpha", plain.Property00);
			Assert.Equal(folder.Id, plain.GenericObject.ParentGenericObjectId);
			var marked = GenericObjectBase.CreateNewCopyAndSaveIgnoreChildren(source.Id, 0, pumps.Project.Id, true);
			Assert.Equal("Alpha - Copy", ProjectGenericObject.GetProjectGenericObject(marked.Id).Property00);

			var other = PumpClass.NewProject(root, "P2");
			// A copy into another project lands at that project's top level and keeps its values.
			var moved = (ProjectGenericObject)GenericObjectBase.CreateNewCopyAndSaveIgnoreChildren(source.Id, 0, other.Id);
			Assert.Equal(other.Id, ProjectGenericObject.GetProjectGenericObject(moved.Id).ProjectId);
			Assert.Equal(Guid.Empty, moved.GenericObject.ParentGenericObjectId);
			Assert.Equal(3L, moved.Property03);
		}

		[Fact]
		public async Task CopyingASubtreeNamesTheRootCopyAfterTheCopiesBeforeIt()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			var folder = pumps.Add("Plant room", cls: PumpClass.Folder);
			var bay = pumps.Add("Bay", folder.Id, cls: PumpClass.Folder);
			pumps.Add("Pump A", folder.Id);
			pumps.Add("Pump B", bay.Id, "Beta");

			// The first copy is named "Plant room - Copy" and the second "Plant room - Copy (2)".
			// Bay, Pump A and Pump B are copied beneath each one, which gives the twelve paths
			// expected below.
			var copy = await GenericObjectBase.CreateNewCopyAndSaveAsync(folder.Id, 0, true, GenericObjectList.GetListByProject(pumps.Project.Id));
			var second = await GenericObjectBase.CreateNewCopyAndSaveAsync(folder.Id, 0, true, GenericObjectList.GetListByProject(pumps.Project.Id), true);

			var list = GenericObjectList.GetListByProject(pumps.Project.Id);
			var expected = new[] { "Plant room", "Plant room - Copy", "Plant room - Copy (2)",
				"Plant room - Copy (2)\\Bay", "Plant room - Copy (2)\\Pump A", "Plant room - Copy (2)\\Bay\\Pump B",
				"Plant room - Copy\\Bay", "Plant room - Copy\\Pump A", "Plant room - Copy\\Bay\\Pump B",
				"Plant room\\Bay", "Plant room\\Pump A", "Plant room\\Bay\\Pump B" };
			// Both sides are sorted ordinally, so the paths are compared as a set whatever the
			// list's own order.
			Assert.Equal(expected.OrderBy(p => p, StringComparer.Ordinal), list.Select(i => i.Path).OrderBy(p => p, StringComparer.Ordinal));
			var pumpB = list.Single(i => i.Path == "Plant room - Copy\\Bay\\Pump B");
			Assert.True(pumpB.IsAncestor(copy.Id));
			// The copied Pump B lies under the first copy. StartsWith accepts its text whether or
			// not a suffix was added to "Beta".
			Assert.StartsWith("Beta", (string)ProjectGenericObject.GetProjectGenericObject(pumpB.Id).Property00);
			Assert.Equal(pumps.Project.Id, ((ProjectGenericObject)second).ProjectId);
		}

		[Fact]
		public void ObjectsMoveUnderAnotherParentAndAreDeletedWithTheirSubtree()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			var room = pumps.Add("Room", cls: PumpClass.Folder);
			var bay = pumps.Add("Bay", room.Id, cls: PumpClass.Folder);
			var pump = pumps.Add("Pump", bay.Id);
			var spare = pumps.Add("Spare");

			// Moving Bay takes Pump with it, giving the path Spare\Bay\Pump. Guid.Empty then moves
			// Bay back to the top level.
			GenericObject.UpdateParentGenericObjectId(bay.Id, spare.Id);
			Assert.Equal("Spare\\Bay\\Pump", GenericObjectList.GetListByProject(pumps.Project.Id).GetGenericObjectInfo(pump.Id).Path);
			GenericObject.UpdateParentGenericObjectId(bay.Id, Guid.Empty);
			Assert.Equal("Bay\\Pump", GenericObjectList.GetListByProject(pumps.Project.Id).GetGenericObjectInfo(pump.Id).Path);
			Assert.Equal(Guid.Empty, ProjectGenericObject.GetProjectGenericObject(bay.Id).GenericObject.ParentGenericObjectId);

			// Deleting Bay also deletes Pump beneath it, so only Room and Spare remain and
			// fetching Pump throws.
			GenericObject.DeleteGenericObject(bay.Id);
			Assert.Equal(new[] { "Room", "Spare" }, GenericObjectList.GetListByProject(pumps.Project.Id).Select(i => i.Path).OrderBy(p => p));
			Assert.ThrowsAny<Exception>(() => ProjectGenericObject.GetProjectGenericObject(pump.Id));
		}

		[Fact]
		public void ProjectGenericObjectsFetchAndSaveSeveral()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			// The list belongs to one project. Items are added unsaved, one list.Save stores them
			// all, and it returns the saved list with their ids.
			var list = ProjectGenericObjects.NewProjectGenericObjects(pumps.Project.Id);
			foreach (var name in new[] { "One", "Two" })
			{
				var item = ProjectGenericObject.NewProjectGenericObject(pumps.Project.Id, pumps.Class, Guid.Empty);
				item.Name = name;
				item.Property00 = name.ToUpper();
				list.Add(item);
			}
			list = list.Save();
			var ids = list.Select(i => i.Id).ToArray();

			var fetched = ProjectGenericObjects.GetProjectGenericObjects(pumps.Project.Id, ids);
			// The objects come back in the order of the ids passed in.
			Assert.Equal(new object[] { "ONE", "TWO" }, fetched.Select(i => i.Property00));
			Assert.All(fetched, i => Assert.Equal(pumps.Project.Id, i.ProjectId));
			fetched[1].Property03 = 9;
			fetched.Save();
			Assert.Equal(9L, ProjectGenericObject.GetProjectGenericObject(ids[1]).Property03);
			// A removed object is deleted when the list is saved.
			fetched = ProjectGenericObjects.GetProjectGenericObjects(pumps.Project.Id, ids);
			fetched.Remove(fetched[0]);
			fetched.Save();
			Assert.Equal(new[] { ids[1] }, GenericObjectList.GetListByProject(pumps.Project.Id).Select(i => i.Id));
			// A null id array gives an empty list.
			Assert.Empty(ProjectGenericObjects.GetProjectGenericObjects(pumps.Project.Id, null));
		}
	}
}
