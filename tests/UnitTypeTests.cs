/*
 * Exercises the editable unit-type list and its read-only name list against a fresh database per
 * test. The tests cover adding, renaming, removing and saving units, and the id and name
 * uniqueness checks that surface as ValidationException on save. They also check that built-in
 * units survive removal and that symbols are repaired when units are read back.
 */
using System;
using System.Linq;
using Csla.Rules;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class UnitTypeTests
	{
		[Fact]
		public void UnitTypesAreAddedEditedSavedListedAndRemoved()
		{
			TestDb.Fresh();
			var units = UnitTypes.GetUnitTypes();
			var metre = units.AddNew();
			metre.Name = "metre";
			metre.Symbol = "m";
			units.AddNew().Name = "second";
			units.Save();

			// The read-only list starts with the NONE unit, even though only metre and second were
			// added.
			Assert.Equal(new[] { UnitType.NONE, "metre", "second" }, UnitTypeList.GetList().Select(u => u.Name));
			Assert.Equal("metre", UnitType.GetName(metre.Id));
			// An unknown id gives null rather than an exception.
			Assert.Null(UnitType.GetName(Guid.NewGuid()));

			units = UnitTypes.GetUnitTypes();
			Assert.True(units.GetUnitType("metre").CanEdit);
			// A saved unit can be renamed, but its id is fixed.
			Assert.False(units.GetUnitType("metre").CanEditId);
			units.GetUnitType("metre").Name = "meter";
			units.Remove(units.GetUnitType("second"));
			units.Save();
			Assert.Equal(new[] { UnitType.NONE, "meter" }, UnitTypeList.GetList().Select(u => u.Name));
			// Renaming kept the symbol, and lookup by id still finds the renamed unit.
			Assert.Equal("m", UnitTypes.GetUnitTypes().GetUnitType(metre.Id).Symbol);
		}

		[Fact]
		public void UnitTypeIdsAndNamesMustBeUniqueAndBuiltInUnitsStay()
		{
			TestDb.Fresh();
			var units = UnitTypes.GetUnitTypes();
			var litre = units.AddNew();
			litre.Name = UnitType.NONE;
			var e = Assert.Throws<ValidationException>(() => units.Save());
			Assert.Contains("Name must be unique.", e.Message);
			litre.Name = "litre";
			// A new unit may take a given id (here one of the built-in ones), but not one already used.
			var gram = units.AddNew();
			gram.Name = "gram";
			litre.Id = gram.Id;
			e = Assert.Throws<ValidationException>(() => units.Save());
			Assert.Contains("Id must be unique.", e.Message);
			litre.Id = new Guid("C10B7C97-A1A9-4A02-98AB-40FD6700D9A0");
			units.Save();

			units = UnitTypes.GetUnitTypes();
			// After these three removals the count is 2, and the saved list still holds NONE and
			// litre, so units with built-in ids are expected to stay.
			units.Remove(units.GetUnitType(UnitType.NONE));
			units.Remove(units.GetUnitType("litre"));
			units.Remove(units.GetUnitType("gram"));
			Assert.Equal(2, units.Count);
			units.Save();
			Assert.Equal(new[] { UnitType.NONE, "litre" }, UnitTypeList.GetList().Select(u => u.Name));
		}

		[Fact]
		public void DamagedSymbolsAreRepairedOnFetch()
		{
			TestDb.Fresh();
			var units = UnitTypes.GetUnitTypes();
			var cubic = units.AddNew();
			cubic.Name = "cubic metre";
			cubic.Symbol = "m?";
			var other = units.AddNew();
			other.Name = "widget";
			other.Symbol = "w?";
			units.Save();

			units = UnitTypes.GetUnitTypes();
			Assert.Equal("m³", units.GetUnitType("cubic metre").Symbol);
			Assert.Equal("w?", units.GetUnitType("widget").Symbol);
			// Fetching turns "m?" into "m³" but leaves "w?" as it is, and the repair does not mark
			// the list dirty.
			Assert.False(units.IsDirty);
		}
	}
}
