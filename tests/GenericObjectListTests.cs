/*
 * Tests for the read-only views over project generic objects: the tree list with paths and
 * ancestors, the name list, the distinct text values of a class property, and the per-project data
 * with display texts, units and category names. Each test builds its objects through PumpClass
 * from the same test namespace. Several tests read a list first and then pass newly saved objects
 * to OnGenericObjectSaved, to check that the list updates in place instead of being read again.
 */
using System;
using System.Linq;
using Dravidor.Business;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class GenericObjectListTests
	{
		/// <summary>
		/// A minimal owner for GenericObjectList.GetList. With the project's id and Type 0 the call
		/// returns that project's objects, while Type 1 makes it return null.
		/// </summary>
		class Owner : IHasGenericObjects
		{
			public Guid Id { get; set; }
			public int Type { get; set; }
		}

		[Fact]
		public void GenericObjectListGivesThePathsAndAncestorsOfAProjectTree()
		{
			string root = TestDb.Fresh();
			var pumps = PumpClass.Create(root);
			var room = pumps.Add("Room", cls: PumpClass.Folder);
			var bay = pumps.Add("Bay", room.Id, cls: PumpClass.Folder);
			var pump = pumps.Add("Pump", bay.Id);
			var spare = pumps.Add("Spare");
			var other = PumpClass.NewProject(root, "P2");
			pumps.Add("Elsewhere", projectId: other.Id);

			// The object Elsewhere belongs to the second project and is left out. The expected
			// order puts the top-level Room and Spare before the nested Bay and Pump.
			var list = GenericObjectList.GetListByProject(pumps.Project.Id);
			Assert.Equal(new[] { "Room", "Spare", "Bay", "Pump" }, list.Select(i => i.Name.ToString()));
			var info = list.GetGenericObjectInfo(pump.Id);
			// Path joins names from the top down with backslashes. AncestorIds joins the ids of
			// the ancestors the same way without the item itself, and FullIdPath appends the
			// item's own id.
			Assert.Equal("Room\\Bay\\Pump", info.Path);
			Assert.Equal(room.Id + "\\" + bay.Id, info.AncestorIds);
			Assert.Equal(room.Id + "\\" + bay.Id + "\\" + pump.Id, info.FullIdPath);
			Assert.True(info.IsAncestor(room.Id));
			Assert.False(info.IsAncestor(spare.Id));
			Assert.True(list.GetGenericObjectInfo(bay.Id).IsFolder);
			// Guid.Empty as the parent gives the top-level items.
			Assert.Equal(new[] { room.Id, spare.Id }, list.GetChildren(Guid.Empty).Select(i => i.Id));
			Assert.Equal(new[] { pump.Id }, list.GetChildren(bay.Id).Select(i => i.Id));
			Assert.True(list.ContainsName("Bay"));
			Assert.False(list.ContainsName("Elsewhere"));

			// Without arguments the list covers both projects, which is five objects. The owner
			// overload returns only the four in the first project.
			Assert.Equal(5, GenericObjectList.GetList().Count);
			Assert.Equal(4, GenericObjectList.GetList(new Owner { Id = pumps.Project.Id }).Count);
			Assert.Null(GenericObjectList.GetList(new Owner { Id = pumps.Project.Id, Type = 1 }));
		}

		[Fact]
		public void GenericObjectListTakesInSavedObjects()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			var room = pumps.Add("Room", cls: PumpClass.Folder);
			var list = GenericObjectList.GetListByProject(pumps.Project.Id);
			// An unknown id gives null rather than throwing.
			Assert.Null(list.GetGenericObjectInfo(Guid.NewGuid()));

			var pump = pumps.Add("Pump", room.Id);
			// Pump was saved after the list was read, so it only appears through
			// OnGenericObjectSaved. Its path is still built from Room's existing entry.
			list.OnGenericObjectSaved(pump.GenericObject);
			Assert.Equal("Room\\Pump", list.GetGenericObjectInfo(pump.Id).Path);
			Assert.Equal("Room", list.GetGenericObjectInfo(room.Id).Path);
			room.Name = "Hall";
			room = room.Save();
			// The renamed room replaces its own entry instead of adding one. The count stays 2,
			// the old name is gone, and both the path and the sort key take the new name.
			list.OnGenericObjectSaved(room.GenericObject);
			Assert.Equal(2, list.Count);
			Assert.True(list.ContainsName("Hall"));
			Assert.False(list.ContainsName("Room"));
			Assert.Equal("Hall", list.GetGenericObjectInfo(room.Id).Path);
			Assert.Equal("Hall", list.GetGenericObjectInfo(room.Id).PathSort.ToString());
		}

		[Fact]
		public void NameListGivesEachObjectsFirstValue()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			var room = pumps.Add("Room", cls: PumpClass.Folder);
			var pump = pumps.Add("Pump", first: "P-7");

			// The random id matches no object and is dropped, which leaves two entries. The entry
			// for Pump shows its first property, the text "P-7". Room uses the folder class, which
			// has no properties, so HasProperty is false and GetValueString returns the fallback
			// it is given.
			var names = GenericObjectNameList.GetList(new[] { pump.Id, room.Id, Guid.NewGuid() });
			Assert.Equal(2, names.Count);
			var pumpName = names.GetGenericObjectNameInfo(pump.Id);
			Assert.Equal("Pump", pumpName.Name);
			Assert.True(pumpName.HasProperty);
			Assert.Equal(DataTypeEnum.Text, pumpName.PropertyTypeDataType);
			Assert.Equal("P-7", pumpName.GetValueString("-"));
			var roomName = names.GetGenericObjectNameInfo(room.Id);
			Assert.False(roomName.HasProperty);
			Assert.Equal("-", roomName.GetValueString("-"));
			// A null id array gives an empty list, not null.
			Assert.Empty(GenericObjectNameList.GetList(null));
		}

		[Fact]
		public void StringValuesAreTheDistinctTextsOfAClassProperty()
		{
			var pumps = PumpClass.Create(TestDb.Fresh());
			pumps.Add("One", first: "b");
			pumps.Add("Two", first: "a");
			pumps.Add("Three", first: "b");

			// The three texts b, a, b give the distinct values in sorted order, a then b.
			// Properties[3] is the integer Count, which has no text values.
			Assert.Equal(new[] { "a", "b" }, GenericObjectProperty.GetStringValues(pumps.Class.Properties[0].Id));
			Assert.Empty(GenericObjectProperty.GetStringValues(pumps.Class.Properties[3].Id));
		}

		[Fact]
		public void ProjectGenericObjectDatasGiveTheProjectsObjectsWithTextsAndUnits()
		{
			string root = TestDb.Fresh();
			var pumps = PumpClass.Create(root);
			var room = pumps.Add("Room", cls: PumpClass.Folder);
			var pump = ProjectGenericObject.NewProjectGenericObject(pumps.Project.Id, pumps.Class, room.Id);
			pump.Name = "Pump";
			pump.Property00 = "P-1";
			// Indexes 4, 6 and 7 are Length, Colour and Options. The value 2 selects Blue, and 3
			// sets flags 1 and 2, which display as "A, B".
			pump.Property04 = 2.5;
			pump.Property06 = 2;
			pump.Property07 = 3;
			pump = pump.Save();
			var other = PumpClass.NewProject(root, "P2");
			pumps.Add("Elsewhere", projectId: other.Id);

			var datas = ProjectGenericObjectDatas.Get(pumps.Project.Id);
			Assert.Equal(new[] { "Room", "Pump" }, datas.Select(d => d.Name));
			Assert.Null(datas.GetGenericObjectData(Guid.NewGuid()));
			var data = datas.GetGenericObjectData(pump.Id);
			Assert.Equal("Pump", data.GenericClassName);
			Assert.Equal(new[] { "P-1", "2.5", "Blue", "A, B" },
				new[] { 0, 4, 6, 7 }.Select(i => data.Properties[i].GetValueString()));
			Assert.Equal("m", data.Properties[4].UnitTypeSymbol);
			Assert.Equal("metre", data.Properties[4].UnitTypeName);
			Assert.Equal("Colour", data.Properties[6].CategoricalDataTypeName);
			// Built was never written, yet its date reads as today.
			Assert.Equal(DateTime.Today, data.Properties[1].DateTimeValue);
			Assert.Empty(datas.GetGenericObjectData(room.Id).Properties);

			var edited = ProjectGenericObject.GetProjectGenericObject(pump.Id);
			edited.Name = "Main pump";
			edited.Property00 = "P-2";
			edited = edited.Save();
			// The edited object replaces its existing entry, while Spare, which the list hasn't
			// seen, is appended after the existing entries.
			datas.OnGenericObjectSaved(edited);
			var spare = pumps.Add("Spare");
			datas.OnGenericObjectSaved(spare);
			Assert.Equal(new[] { "Room", "Main pump", "Spare" }, datas.Select(d => d.Name));
			data = datas.GetGenericObjectData(pump.Id);
			Assert.Equal(new[] { "P-2", "Blue", "A, B" }, new[] { 0, 6, 7 }.Select(i => data.Properties[i].GetValueString()));
			Assert.Equal("m", data.Properties[4].UnitTypeSymbol);
			Assert.Equal("Spare", datas.GetGenericObjectData(spare.Id).Name);
			// A new object made from the fetched class carries the unit symbol too.
			Assert.Equal("m", datas.GetGenericObjectData(spare.Id).Properties[4].UnitTypeSymbol);
		}
	}
}
