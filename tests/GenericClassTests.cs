/*
 * Tests for generic classes. Each test starts with TestDb.Fresh, saves the property types it needs
 * through SaveTypes, and builds classes with NewClass. The tests then exercise saving, fetching,
 * copying, listing and deleting classes, the built-in system classes and their cache, the limit
 * rules on class properties, validation on save, property maps, and moving an object to another
 * class. SaveTypes and NewClass share no state. NewClass can only use type names found in the list
 * returned by SaveTypes, because Type looks each name up there.
 */
using System;
using System.IO;
using System.Linq;
using Csla.Rules;
using Example;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class GenericClassTests
	{
		/// <summary>Saves property types of the given names and data types; returns them listed by name.</summary>
		static PropertyTypeList SaveTypes(params (string name, DataTypeEnum type)[] types)
		{
			var list = PropertyTypes.GetPropertyTypes();
			foreach (var (name, type) in types)
			{
				var propertyType = list.AddNew();
				propertyType.Name = name;
				propertyType.DataType = type;
			}
			// All new types are stored by one Save call. The list is then read again, so its
			// entries carry the stored ids that Type hands to the class properties.
			list.Save();
			return PropertyTypeList.GetList();
		}

		/// <summary>
		/// Single throws when no type, or more than one type, has the name. A test that asks for a
		/// name it never saved, or saves a name twice, therefore fails here.
		/// </summary>
		static IPropertyType Type(PropertyTypeList types, string name) => types.Single(t => t.Name == name);

		/// <summary>
		/// Builds an unsaved class whose property i uses the type named typeNames[i]. The tests
		/// rely on this when they index Properties. The class is returned unsaved so a test can
		/// still change limits before it saves.
		/// </summary>
		static GenericClass NewClass(string name, PropertyTypeList types, params string[] typeNames)
		{
			var genericClass = GenericClass.NewGenericClass();
			genericClass.Name = name;
			foreach (var typeName in typeNames)
				genericClass.Properties.AddNew(Type(types, typeName));
			return genericClass;
		}

		[Fact]
		public void GenericClassIsCreatedCopiedSavedFetchedListedAndDeleted()
		{
			TestDb.Fresh();
			var types = SaveTypes(("Label", DataTypeEnum.Text), ("Count", DataTypeEnum.Integer));
			var pump = NewClass("Pump", types, "Label", "Count");
			// Adding a type the class already has returns the existing property, so the class
			// still holds two properties.
			Assert.Same(pump.Properties[0], pump.Properties.AddNew(Type(types, "Label")));
			pump.Properties[1].MaxIntegerValue = 50;
			// Save returns the saved object, and pump is replaced by it so the later steps use its
			// Id.
			pump = pump.Save();

			var fetched = GenericClass.GetGenericClass(pump.Id);
			Assert.Equal(new[] { "Label", "Count" }, fetched.Properties.Select(p => p.PropertyTypeName));
			// Sort orders follow the order in which NewClass added the properties, starting at 0.
			Assert.Equal(new[] { 0, 1 }, fetched.Properties.Select(p => p.SortOrder));
			Assert.Equal(50, fetched.Properties[1].MaxIntegerValue);
			Assert.Equal(DataTypeEnum.Integer, fetched.Properties[1].PropertyTypeDataType);

			// The list is read before the copy exists, so the copy can only reach the list through
			// OnGenericClassSaved.
			var list = GenericClassList.GetList(false);
			// Copying adds " - Copy" to the name and gives each copied property a new id, as the
			// asserts below check.
			var copy = GenericClass.NewGenericClass(fetched);
			Assert.Equal("Pump - Copy", copy.Name);
			Assert.Equal(new[] { "Label", "Count" }, copy.Properties.Select(p => p.PropertyTypeName));
			Assert.NotEqual(fetched.Properties[0].Id, copy.Properties[0].Id);
			copy = copy.Save();
			list.OnGenericClassSaved(copy);
			Assert.Equal("Pump - Copy", list.Last().Name);

			fetched.Name = "Big pump";
			fetched.Properties[1].MaxIntegerValue = 60;
			fetched.Properties.Remove(fetched.Properties[0]);
			// The renamed class is pushed into the list, and its entry keeps its position ahead of
			// the copy. The three system classes come first.
			list.OnGenericClassSaved(fetched.Save());
			Assert.Equal(new[] { "Drawing Extended Data", "Job Extended Data", "Project Extended Data", "Big pump", "Pump - Copy" },
				list.Select(c => c.Name));
			fetched = GenericClass.GetGenericClass(pump.Id);
			Assert.Equal(60, fetched.Properties.Single().MaxIntegerValue);
			// Passing the id of the original limits the result to that one class.
			Assert.Equal(new[] { "Big pump" }, GenericClassList.GetList(true, new[] { pump.Id }).Select(c => c.Name));

			// The copy and both of its properties survive the deletion, so the copy doesn't share
			// property rows with the original.
			GenericClass.DeleteGenericClass(pump.Id);
			Assert.Null(GenericClassList.GetList().GetGenericClassInfo(pump.Id));
			Assert.Equal(2, GenericClass.GetGenericClass(copy.Id).Properties.Count);
		}

		[Fact]
		public void SystemClassesStayAndTheCacheKeepsItsInstance()
		{
			TestDb.Fresh();
			// The three system classes exist without this test creating them, and the project
			// class's name is read-only.
			var project = GenericClass.GetProjectExtendedDataGenericClass();
			Assert.Equal("Project Extended Data", project.Name);
			Assert.True(project.IsNameReadOnly);
			Assert.Equal("Job Extended Data", GenericClass.GetJobExtendedDataGenericClass().Name);
			Assert.Equal("Drawing Extended Data", GenericClass.GetDrawingExtendedDataGenericClass().Name);

			// Neither deleting the folder class by id nor deleting and saving the project class
			// removes it. Four classes remain, and the folder class is flagged as not deletable.
			GenericClass.DeleteGenericClass(GenericClass.FOLDER_ID);
			project.Delete();
			project.Save();
			var list = GenericClassList.GetList();
			Assert.Equal(4, list.Count);
			Assert.False(list.GetGenericClassInfo(GenericClass.FOLDER_ID).CanDelete);

			// The cache returns the same instance until InvalidateCache is called for that id.
			// After that call, a new instance is returned.
			var cached = GenericClass.GetCachedGenericClass(GenericClass.JOB_EXTENDED_DATA_ID);
			Assert.Same(cached, GenericClass.GetCachedGenericClass(GenericClass.JOB_EXTENDED_DATA_ID));
			GenericClass.InvalidateCache(GenericClass.JOB_EXTENDED_DATA_ID);
			Assert.NotSame(cached, GenericClass.GetCachedGenericClass(GenericClass.JOB_EXTENDED_DATA_ID));
		}

		[Fact]
		public void PropertyLimitsStayOrderedAndFollowTheDataType()
		{
			TestDb.Fresh();
			var types = SaveTypes(("Count", DataTypeEnum.Integer), ("Weight", DataTypeEnum.Decimal), ("Label", DataTypeEnum.Text));
			var properties = NewClass("Pump", types, "Count", "Weight", "Label").Properties;
			var (count, weight, label) = (properties[0], properties[1], properties[2]);

			// A maximum set below the minimum pulls the minimum down: min 10 followed by max 5
			// gives (5, 5). Raising the minimum to 8 then pushes the maximum up, and both limits
			// read as the text "8".
			count.MinIntegerValue = 10;
			count.MaxIntegerValue = 5;
			Assert.Equal((5L, 5L), (count.MinIntegerValue, count.MaxIntegerValue));
			count.MinIntegerValue = 8;
			Assert.Equal(("8", "8"), (count.Minimum, count.Maximum));

			// Decimal limits follow the same rule in both directions. A max of -1.5 drags the min
			// down to -1.5, and a min of 2.5 lifts the max to 2.5.
			weight.MaxDecimalValue = -1.5;
			Assert.Equal(-1.5, weight.MinDecimalValue);
			weight.MinDecimalValue = 2.5;
			Assert.Equal(2.5, weight.MaxDecimalValue);

			// Text lengths keep the same ordering: min 20 followed by max 10 gives (10, 10).
			label.MinStringLength = 20;
			label.MaxStringLength = 10;
			Assert.Equal((10, 10), (label.MinStringLength, label.MaxStringLength));
			// A maximum below 1 is refused by a rule and leaves the minimum alone.
			label.MaxStringLength = 0;
			Assert.Equal(10, label.MinStringLength);
			Assert.False(label.IsValid);

			// Limits of another data type are ignored.
			label.MaxIntegerValue = 3;
			count.MaxStringLength = 3;
			// Both limits still read 1000000 after the writes above.
			Assert.Equal(1000000, label.MaxIntegerValue);
			Assert.Equal(1000000, count.MaxStringLength);
			// A Bool property has no limits, so its Minimum text is empty.
			Assert.Equal(string.Empty, NewClass("Plain", SaveTypes(("Flag", DataTypeEnum.Bool)), "Flag").Properties[0].Minimum);
		}

		[Fact]
		public void SavingAnInvalidGenericClassThrows()
		{
			TestDb.Fresh();
			var types = SaveTypes(("Label", DataTypeEnum.Text));
			var genericClass = NewClass("", types, "Label");
			// Save validates first. The empty name breaks a required rule, and the exception
			// message names it.
			var e = Assert.Throws<ValidationException>(() => genericClass.Save());
			Assert.Contains("The Name field is required.", e.Message);
			genericClass.Name = "Pump";
			// A broken rule on a property also blocks the class's save. Setting 40 lets the save
			// through, and the fetch shows that 40 was stored.
			genericClass.Properties[0].MaxStringLength = 0;
			Assert.Throws<ValidationException>(() => genericClass.Save());
			genericClass.Properties[0].MaxStringLength = 40;
			genericClass.Save();
			Assert.Equal(40, GenericClass.GetGenericClass(genericClass.Id).Properties[0].MaxStringLength);
		}

		[Fact]
		public void ClassMapMatchesPropertiesByType()
		{
			TestDb.Fresh();
			var types = SaveTypes(("Label", DataTypeEnum.Text), ("Count", DataTypeEnum.Integer), ("Weight", DataTypeEnum.Decimal));
			var from = NewClass("Pump", types, "Label", "Count");
			var to = NewClass("Valve", types, "Count", "Weight");

			// The map is built from the target class, with one entry per target property in that
			// class's order.
			var map = GenericClassMap.GetGenericClassMap(to);
			Assert.Equal("Valve", map.Name);
			Assert.Equal(new[] { "Count", "Weight" }, map.Properties.Select(p => p.PropertyTypeName));
			// MatchProperties links a target property to a source property of the same type. Pump
			// has a Count but no Weight, so Weight's mapping stays Guid.Empty.
			map.MatchProperties(from);
			Assert.Equal(Type(types, "Count").PropertyTypeId, map.Properties[0].MappedPropertyTypeId);
			Assert.Equal(Guid.Empty, map.Properties[1].MappedPropertyTypeId);
		}

		[Fact]
		public void SetGenericClassCarriesValuesOverThroughTheMap()
		{
			// The returned root is used as the parent folder of the project.
			string root = TestDb.Fresh();
			var project = Project.NewProject();
			project.Number = "P1";
			project.Name = "Bridge";
			project.Folder.FolderType = FolderTypeAPSJF.Absolute;
			project.Folder.Folder = Path.Combine(root, "P1");
			project = project.Save();
			var types = SaveTypes(("Label", DataTypeEnum.Text), ("Count", DataTypeEnum.Integer),
				("Note", DataTypeEnum.Text), ("Weight", DataTypeEnum.Decimal), ("Done", DataTypeEnum.Bool), ("Open", DataTypeEnum.BoolYesNo));
			var from = NewClass("Pump", types, "Label", "Count", "Done").Save();
			var to = NewClass("Valve", types, "Note", "Count", "Weight", "Open").Save();

			// Guid.Empty as the parent places the item at the top of the project's tree.
			var item = ProjectGenericObject.NewProjectGenericObject(project.Id, from, Guid.Empty);
			item.Name = "P-101";
			item.Property00 = "Main pump";
			item.Property01 = 7;
			item.Property02 = true;
			// Fetching after the save gives the stored values that the class change starts from.
			item = ProjectGenericObject.GetProjectGenericObject(item.Save().Id);

			var map = GenericClassMap.GetGenericClassMap(to);
			// Matching links only Count. The three lines below add Label to Note, Count to Weight
			// and Done to Open, each across two data types.
			map.MatchProperties(from);
			map.Properties.GetGenericClassPropertyMap(Type(types, "Note").PropertyTypeId).MappedPropertyTypeId = Type(types, "Label").PropertyTypeId;
			map.Properties.GetGenericClassPropertyMap(Type(types, "Weight").PropertyTypeId).MappedPropertyTypeId = Type(types, "Count").PropertyTypeId;
			map.Properties.GetGenericClassPropertyMap(Type(types, "Open").PropertyTypeId).MappedPropertyTypeId = Type(types, "Done").PropertyTypeId;
			// The values move through the map into the positions of Valve. Note gets "Main pump",
			// Count gets 7 as a long, Weight gets 7 converted to 7.0 and Open gets true. Valve has
			// four properties, so Property04 reads null.
			item.GenericObject.SetGenericClass(to, map);
			item.Save();

			item = ProjectGenericObject.GetProjectGenericObject(item.Id);
			Assert.Equal(to.Id, item.GenericObject.GenericClassId);
			Assert.Equal("Valve", item.GenericObject.GenericClassName);
			Assert.Equal(new object[] { "Main pump", 7L, 7.0, true, null }, new[] { item.Property00, item.Property01, item.Property02, item.Property03, item.Property04 });
		}
	}
}
