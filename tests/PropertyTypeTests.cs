/*
 * Exercises property types, which are edited as one PropertyTypes collection and read through the
 * read-only PropertyTypeList. SaveColours supplies a stored categorical data type for the types
 * that need one. One test covers adding, renaming, removing and listing types. The other covers
 * the rule that names are unique across the collection, and the pairing of the Categorical data
 * type with a categorical data type id.
 */
using System;
using System.Linq;
using Csla.Rules;
using Xunit;

namespace Dravidor.Cooperative.Business.Tests
{
	public class PropertyTypeTests
	{
		/// <summary>
		/// Saves a categorical data type "Colours" with one value and returns its id, so
		/// categorical property types can point at a stored row.
		/// </summary>
		static Guid SaveColours()
		{
			var colours = CategoricalDataType.NewCategoricalDataType();
			colours.Name = "Colours";
			colours.Values.AddNew().Value = "Red";
			return colours.Save().Id;
		}

		[Fact]
		public void PropertyTypesAreAddedEditedSavedListedAndRemoved()
		{
			TestDb.Fresh();
			Guid coloursId = SaveColours();
			var types = PropertyTypes.GetPropertyTypes();
			Assert.Empty(types);
			var weight = types.AddNew();
			weight.Name = " Weight ";
			weight.DataType = DataTypeEnum.Decimal;
			var colour = types.AddNew();
			colour.Name = "Colour";
			colour.DataType = DataTypeEnum.Categorical;
			colour.CategoricalDataTypeId = coloursId;
			types = types.Save();
			// The child created before Save has lost its surrounding spaces by this point.
			Assert.Equal("Weight", weight.Name);

			var list = PropertyTypeList.GetList();
			// The list is sorted by name. DataTypeOrCategoricalDataTypeName gives the category's
			// name for a categorical type and the data type's name otherwise. A decimal with no
			// unit reports UnitType.NONE.
			Assert.Equal(new[] { "Colour", "Weight" }, list.Select(p => p.Name));
			Assert.Equal("Colours", list[0].DataTypeOrCategoricalDataTypeName);
			Assert.Equal("Decimal", list[1].DataTypeOrCategoricalDataTypeName);
			Assert.Equal(UnitType.NONE, list[1].UnitTypeName);

			types = PropertyTypes.GetPropertyTypes();
			Assert.Equal(coloursId, types.GetPropertyType("Colour").CategoricalDataTypeId);
			types.GetPropertyType("Weight").Name = "Mass";
			// A child removed from the collection is deleted from the database when the collection
			// is saved.
			types.Remove(types.GetPropertyType("Colour"));
			types.Save();
			Assert.Equal(new[] { "Mass" }, PropertyTypeList.GetList().Select(p => p.Name));
			Assert.Equal(DataTypeEnum.Decimal, PropertyTypes.GetPropertyTypes().Single().DataType);
		}

		[Fact]
		public void PropertyTypeNamesMustBeUniqueAndCategoricalTypesNeedTheirCategory()
		{
			TestDb.Fresh();
			var types = PropertyTypes.GetPropertyTypes();
			types.AddNew().Name = "Length";
			var second = types.AddNew();
			second.Name = "Length";
			// The duplicate name is refused at save. Renaming the second type then makes the whole
			// collection valid, so the rule compares siblings.
			var e = Assert.Throws<ValidationException>(() => types.Save());
			Assert.Contains("Name must be unique.", e.Message);
			second.Name = "Colour";
			Assert.True(types.IsValid);

			second.DataType = DataTypeEnum.Categorical;
			// Categorical with no id set gives exactly one broken rule on the child.
			Assert.Equal("Categorical data type is required.", second.BrokenRulesCollection.Single().Description);
			Assert.Throws<ValidationException>(() => types.Save());
			second.CategoricalDataTypeId = SaveColours();
			Assert.True(second.IsValid);
			// Leaving Categorical clears the id; a plain type never takes one.
			second.DataType = DataTypeEnum.Text;
			Assert.Equal(Guid.Empty, second.CategoricalDataTypeId);
			second.CategoricalDataTypeId = Guid.NewGuid();
			Assert.Equal(Guid.Empty, second.CategoricalDataTypeId);
			types.Save();
			// Both types are stored, Length as well as the text type Colour.
			Assert.Equal(2, PropertyTypeList.GetList().Count);
		}
	}
}
