/*
 * Tests categorical data types through their static factory, fetch, list and cache calls. Each
 * test starts from TestDb.Fresh, builds an unsaved type with NewType, and saves and reads it back.
 * The tests fix how value codes are numbered: 0, 1, 2 for plain types and 1, 2, 4 for flags. They
 * also cover how a code becomes text, which duplicates stop a save, and that the cached instance
 * and an open list change only when told to.
 */
using System;
using System.Linq;
using Csla.Rules;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class CategoricalDataTypeTests
	{
		/// <summary>
		/// Adds one value per text, in the order given, and leaves the codes for the type to
		/// assign; the tests then read those codes back.
		/// </summary>
		static CategoricalDataType NewType(string name, bool isFlags, params string[] values)
		{
			var type = CategoricalDataType.NewCategoricalDataType();
			type.Name = name;
			type.IsFlags = isFlags;
			foreach (var value in values)
				type.Values.AddNew().Value = value;
			return type;
		}

		[Fact]
		public void CategoricalDataTypeIsSavedFetchedEditedListedAndDeleted()
		{
			TestDb.Fresh();
			var sizes = NewType("Sizes", false, "Small", "Medium", "Large");
			// Plain types number their values from 0 in the order they were added, so "Medium" is
			// code 1 below.
			Assert.Equal(new long[] { 0, 1, 2 }, sizes.Values.Select(v => v.Code));
			Guid id = sizes.Save().Id;

			var fetched = CategoricalDataType.GetCategoricalDataType(id);
			Assert.Equal("Medium", fetched.ToValue(1));
			// A code that matches no value gives an empty string rather than an error.
			Assert.Equal("", fetched.ToValue(7));
			Assert.Equal("Sizes", CategoricalDataType.GetName(id));
			// Once "Small" is removed, index 1 is "Large", which becomes "Huge"; the one save has
			// to delete one row and update another.
			fetched.Values.Remove(fetched.Values[0]);
			fetched.Values[1].Value = "Huge";
			fetched.Save();
			fetched = CategoricalDataType.GetCategoricalDataType(id);
			Assert.Equal(new[] { "Medium", "Huge" }, fetched.Values.Select(v => v.Value));

			NewType("Colours", false, "Red").Save();
			var list = CategoricalDataTypeList.GetList(true);
			// With true, the list starts with a "(None)" entry whose id is Guid.Empty, followed by
			// the types sorted by name; with false that entry is left out, so two items remain.
			Assert.Equal(new[] { "(None)", "Colours", "Sizes" }, list.Select(i => i.Name));
			Assert.Equal(Guid.Empty, list[0].Id);
			Assert.Equal(2, CategoricalDataTypeList.GetList(false).Count);

			CategoricalDataType.DeleteCategoricalDataType(id);
			// Once the type is deleted, GetName gives null for its id.
			Assert.Null(CategoricalDataType.GetName(id));
			Assert.Equal(new[] { "Colours" }, CategoricalDataTypeList.GetList().Select(i => i.Name));
		}

		[Fact]
		public void FlagsTypesNumberValuesAsPowersOfTwoAndJoinTheirTexts()
		{
			TestDb.Fresh();
			var flags = NewType("Finish", true, "Painted", "Galvanised", "Oiled");
			// Each value of a flags type gets its own bit, and those codes cannot be edited.
			Assert.Equal(new long[] { 1, 2, 4 }, flags.Values.Select(v => v.Code));
			Assert.False(flags.Values[0].CanEditCode);
			flags = CategoricalDataType.GetCategoricalDataType(flags.Save().Id);
			// Code 5 is 1 + 4, so it selects Painted and Oiled, whose texts are joined with ", "
			// in code order; 0 selects nothing and gives an empty string.
			Assert.Equal("Painted, Oiled", flags.ToValue(5));
			Assert.Equal("", flags.ToValue(0));

			// Turning an existing plain type into flags renumbers its values in code order.
			var plain = NewType("Plain", false, "A", "B", "C");
			// The codes become 0, 1, 9; switching to flags renumbers them in that order to 1, 2,
			// 4, so 6 = 2 + 4 selects B and C.
			plain.Values[2].Code = 9;
			plain.IsFlags = true;
			Assert.Equal(new long[] { 1, 2, 4 }, plain.Values.Select(v => v.Code));
			Assert.Equal("B, C", plain.ToValue(6));
		}

		[Fact]
		public void ValuesNeedUniqueCodesAndTexts()
		{
			TestDb.Fresh();
			var type = NewType("Sizes", false, "Small", "Small");
			// Two values with the same text stop the save with a validation message; once that is
			// fixed, setting the second code to 0 clashes with the first value's code.
			var e = Assert.Throws<ValidationException>(() => type.Save());
			Assert.Contains("Value must be unique.", e.Message);
			type.Values[1].Value = "Large";
			type.Values[1].Code = 0;
			e = Assert.Throws<ValidationException>(() => type.Save());
			Assert.Contains("Code must be unique.", e.Message);
			type.Values[1].Code = 1;
			type.Save();
			Assert.Equal("Large", CategoricalDataType.GetCategoricalDataType(type.Id).ToValue(1));
		}

		[Fact]
		public void CacheKeepsTheInstanceUntilInvalidatedAndListFollowsSaves()
		{
			TestDb.Fresh();
			var list = CategoricalDataTypeList.GetList(false);
			var type = NewType("Sizes", false, "Small").Save();
			// The list was fetched before the save, and OnCategoricalDataTypeSaved is what adds
			// the saved type to it; a second call after the rename updates that entry in place.
			list.OnCategoricalDataTypeSaved(type);
			Assert.Equal("Sizes", list.GetCategoricalDataTypeInfo(type.Id).Name);

			var cached = CategoricalDataType.GetCachedCategoricalDataType(type.Id);
			// Repeated lookups return the same instance; after the rename is saved, the cache
			// still gives "Sizes" until InvalidateCache drops the entry and the next lookup loads
			// "Dimensions".
			Assert.Same(cached, CategoricalDataType.GetCachedCategoricalDataType(type.Id));
			type.Name = "Dimensions";
			type = type.Save();
			list.OnCategoricalDataTypeSaved(type);
			Assert.Equal(new[] { "Dimensions" }, list.Select(i => i.Name));
			Assert.Equal("Sizes", CategoricalDataType.GetCachedCategoricalDataType(type.Id).Name);
			CategoricalDataType.InvalidateCache(type.Id);
			Assert.Equal("Dimensions", CategoricalDataType.GetCachedCategoricalDataType(type.Id).Name);
		}
	}
}
