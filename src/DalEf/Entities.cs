/*
 * These are plain EF Core entity classes that EfDbContext maps to its tables and views, and the
 * business layer reads and writes them only through that context. Keys, composite keys and the
 * foreign keys that conventions miss are set in EfDbContext.OnModelCreating. That method also maps
 * each LastChanged on a keyed type to a ticks column and a concurrency token. Every navigation
 * getter calls LazyLoader.Load with its own backing field. The two view types have no key and are
 * only read.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Dravidor.Cooperative.DalEf
{
	// The entities of EfDbContext, one per table of Schema.sql (table name = the DbSet's name).
	// LastChanged is set by the store on every insert and update and is the row's concurrency value.
	// Navigations load on first use through the ILazyLoader that EF passes to the private constructor;
	// on an entity made with new() (or read by Translate) they stay as set.

	public class ProjectBase
	{
		public Guid Id { get; set; }
		public string Number { get; set; }
		public string Name { get; set; }
		public string InternalName { get; set; }
		/// <summary>
		/// A byte, the underlying type of FolderTypeAPSJF and the narrower folder-type enums, so a
		/// stored value casts to and from them by number.
		/// </summary>
		public byte FolderType { get; set; }
		public string Folder { get; set; }
		public string JobsFolder { get; set; }
		public bool IsArchived { get; set; }
		/// <summary>
		/// As a concurrency token, an update whose value no longer matches the stored one changes
		/// no row, and SaveChanges throws DbUpdateConcurrencyException.
		/// </summary>
		public DateTime LastChanged { get; set; }
	}

	public class JobBase
	{
		/// <summary>
		/// Backing field of ProjectBase; EF matches it to the navigation by its m_ name, and the
		/// getter returns it once Load has filled it.
		/// </summary>
		private ProjectBase m_projectBase;
		public JobBase() { }
		private JobBase(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
		private ILazyLoader LazyLoader { get; set; }

		public Guid Id { get; set; }
		/// <summary>
		/// Foreign key to ProjectBases, set in OnModelCreating, so SaveChanges inserts a new
		/// project before a new job that points to it.
		/// </summary>
		public Guid ProjectId { get; set; }
		public string Number { get; set; }
		public string Name { get; set; }
		public string InternalName { get; set; }
		public byte FolderType { get; set; }
		public string Folder { get; set; }
		public DateTime LastChanged { get; set; }
		/// <summary>
		/// Load is EF's extension method, so a null LazyLoader does not throw, and the navigation's
		/// name comes from the calling property. Once the navigation is loaded, later gets do not
		/// query again.
		/// </summary>
		public ProjectBase ProjectBase { get => LazyLoader.Load(this, ref m_projectBase); set => m_projectBase = value; }
	}

	public class ModelBase
	{
		public Guid Id { get; set; }
		/// <summary>
		/// Foreign key to JobBases set in OnModelCreating, with no navigation on this side.
		/// </summary>
		public Guid JobId { get; set; }
		public string Category { get; set; }
		public byte FolderType { get; set; }
		public string FileName { get; set; }
		public string Tags { get; set; }
		public string Notes { get; set; }
		public DateTime LastChanged { get; set; }
	}

	public class DrawingBase
	{
		private JobBase m_jobBase;
		public DrawingBase() { }
		private DrawingBase(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
		private ILazyLoader LazyLoader { get; set; }

		public Guid Id { get; set; }
		public Guid JobId { get; set; }
		/// <summary>
		/// Nullable, so a drawing need not reference a model; the ModelBase branch of
		/// DeleteByExtensionStoredProcedure removes the drawings whose ModelId matches.
		/// </summary>
		public Guid? ModelId { get; set; }
		public string Number { get; set; }
		public DateTime LastChanged { get; set; }
		/// <summary>
		/// Drawing.DataPortal_Fetch reads this to get the job's ProjectId, which costs one lazy
		/// query per fetched drawing.
		/// </summary>
		public JobBase JobBase { get => LazyLoader.Load(this, ref m_jobBase); set => m_jobBase = value; }
	}

	public class UnitType
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Symbol { get; set; }
		public DateTime LastChanged { get; set; }
	}

	public class CategoricalDataType
	{
		private ICollection<CategoricalDataTypeValue> m_categoricalDataTypeValues;
		public CategoricalDataType() { }
		private CategoricalDataType(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
		private ILazyLoader LazyLoader { get; set; }

		public Guid Id { get; set; }
		public string Name { get; set; }
		public bool IsFlags { get; set; }
		public DateTime LastChanged { get; set; }
		/// <summary>
		/// The values are matched by convention through their CategoricalDataTypeId, which is named
		/// after this type.
		/// </summary>
		public ICollection<CategoricalDataTypeValue> CategoricalDataTypeValues { get => LazyLoader.Load(this, ref m_categoricalDataTypeValues); set => m_categoricalDataTypeValues = value; }
	}

	public class CategoricalDataTypeValue
	{
		public Guid Id { get; set; }
		public Guid CategoricalDataTypeId { get; set; }
		public long Code { get; set; }
		public string Value { get; set; }
		public DateTime LastChanged { get; set; }
	}

	public class PropertyType
	{
		private CategoricalDataType m_categoricalDataType;
		private UnitType m_unitType;
		public PropertyType() { }
		private PropertyType(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
		private ILazyLoader LazyLoader { get; set; }

		public Guid Id { get; set; }
		public string Name { get; set; }
		/// <summary>The DataTypeEnum value.</summary>
		public byte DataType { get; set; }
		/// <summary>
		/// Nullable, so a property type may have no categorical type. UnitTypeId is a plain Guid,
		/// which makes the unit-type link required.
		/// </summary>
		public Guid? CategoricalDataTypeId { get; set; }
		public Guid UnitTypeId { get; set; }
		public DateTime LastChanged { get; set; }
		public CategoricalDataType CategoricalDataType { get => LazyLoader.Load(this, ref m_categoricalDataType); set => m_categoricalDataType = value; }
		public UnitType UnitType { get => LazyLoader.Load(this, ref m_unitType); set => m_unitType = value; }
	}

	public class GenericClass
	{
		private ICollection<GenericClassProperty> m_genericClassProperties;
		public GenericClass() { }
		private GenericClass(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
		private ILazyLoader LazyLoader { get; set; }

		public Guid Id { get; set; }
		public string Name { get; set; }
		public DateTime LastChanged { get; set; }
		/// <summary>
		/// Filled by convention through GenericClassProperty.GenericClassId.
		/// </summary>
		public ICollection<GenericClassProperty> GenericClassProperties { get => LazyLoader.Load(this, ref m_genericClassProperties); set => m_genericClassProperties = value; }
	}

	public class GenericClassProperty
	{
		private PropertyType m_propertyType;
		public GenericClassProperty() { }
		private GenericClassProperty(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
		private ILazyLoader LazyLoader { get; set; }

		public Guid Id { get; set; }
		public Guid GenericClassId { get; set; }
		public Guid PropertyTypeId { get; set; }
		public long MinIntegerValue { get; set; }
		public long MaxIntegerValue { get; set; }
		public double MinDecimalValue { get; set; }
		public double MaxDecimalValue { get; set; }
		public int MinStringLength { get; set; }
		public int MaxStringLength { get; set; }
		public bool IsDeprecated { get; set; }
		public int SortOrder { get; set; }
		public DateTime LastChanged { get; set; }
		public PropertyType PropertyType { get => LazyLoader.Load(this, ref m_propertyType); set => m_propertyType = value; }
	}

	public class GenericObject
	{
		private GenericClass m_genericClass;
		private ICollection<GenericObjectProperty> m_genericObjectProperties;
		public GenericObject() { }
		private GenericObject(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
		private ILazyLoader LazyLoader { get; set; }

		public Guid Id { get; set; }
		public Guid GenericClassId { get; set; }
		/// <summary>Null for a root object.</summary>
		public Guid? ParentGenericObjectId { get; set; }
		/// <summary>The GenericObjectType value.</summary>
		public int Type { get; set; }
		public string Name { get; set; }
		public DateTime LastChanged { get; set; }
		public GenericClass GenericClass { get => LazyLoader.Load(this, ref m_genericClass); set => m_genericClass = value; }
		/// <summary>
		/// Values are matched through GenericObjectProperty.GenericObjectId. Deleting an object
		/// removes them through ON DELETE CASCADE in the store, not through this collection.
		/// </summary>
		public ICollection<GenericObjectProperty> GenericObjectProperties { get => LazyLoader.Load(this, ref m_genericObjectProperties); set => m_genericObjectProperties = value; }
	}

	/// <summary>One value of an object; keyed on (GenericObjectId, GenericClassPropertyId).</summary>
	public class GenericObjectProperty
	{
		private GenericClassProperty m_genericClassProperty;
		public GenericObjectProperty() { }
		private GenericObjectProperty(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
		private ILazyLoader LazyLoader { get; set; }

		/// <summary>
		/// Together with GenericClassPropertyId this forms the key, so an object holds at most one
		/// value per class property.
		/// </summary>
		public Guid GenericObjectId { get; set; }
		public Guid GenericClassPropertyId { get; set; }
		public bool? BoolValue { get; set; }
		public long? IntegerValue { get; set; }
		public double? DecimalValue { get; set; }
		public string StringValue { get; set; }
		public DateTime? DateTimeValue { get; set; }
		public Guid? GuidValue { get; set; }
		public DateTime LastChanged { get; set; }
		public GenericClassProperty GenericClassProperty { get => LazyLoader.Load(this, ref m_genericClassProperty); set => m_genericClassProperty = value; }
	}

	/// <summary>Links a generic object to its project; keyed on GenericObjectId.</summary>
	public class ProjectGenericObject
	{
		/// <summary>
		/// As the only key, this lets an object be linked to at most one project. Like the other
		/// types without LastChanged, it gets no concurrency check.
		/// </summary>
		public Guid GenericObjectId { get; set; }
		public Guid ProjectId { get; set; }
	}

	public class ReportTemplate
	{
		private ICollection<ReportTemplateField> m_reportTemplateFields;
		private ICollection<ReportTemplateOption> m_reportTemplateOptions;
		public ReportTemplate() { }
		private ReportTemplate(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
		private ILazyLoader LazyLoader { get; set; }

		public Guid Id { get; set; }
		public int Type { get; set; }
		public string Name { get; set; }
		public string Title { get; set; }
		public string Areas { get; set; }
		public int PaperSize { get; set; }
		public int PageOrientation { get; set; }
		public DateTime LastChanged { get; set; }
		public ICollection<ReportTemplateField> ReportTemplateFields { get => LazyLoader.Load(this, ref m_reportTemplateFields); set => m_reportTemplateFields = value; }
		public ICollection<ReportTemplateOption> ReportTemplateOptions { get => LazyLoader.Load(this, ref m_reportTemplateOptions); set => m_reportTemplateOptions = value; }
	}

	/// <summary>Keyed on (ReportTemplateId, Field).</summary>
	public class ReportTemplateField
	{
		/// <summary>
		/// Field is part of the key, so a template has at most one row per field;
		/// ReportTemplateFieldDelete removes one row by this pair.
		/// </summary>
		public Guid ReportTemplateId { get; set; }
		public int Field { get; set; }
		public bool IsVisible { get; set; }
		public string Header { get; set; }
		public int AlignmentHorizontal { get; set; }
		public int SortOrder { get; set; }
	}

	/// <summary>Keyed on (ReportTemplateId, Option).</summary>
	public class ReportTemplateOption
	{
		public Guid ReportTemplateId { get; set; }
		public int Option { get; set; }
		public string Value { get; set; }
	}

	/// <summary>Maps an old integer id of a given type to its new Guid; keyed on (Type, OldId).</summary>
	public class IdentityMap
	{
		/// <summary>
		/// Type and OldId form the key, so the same old number may appear once per type.
		/// </summary>
		public int Type { get; set; }
		public int OldId { get; set; }
		public Guid NewId { get; set; }
	}

	public class SiteConfiguration
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public DateTime LastChanged { get; set; }
	}

	public class SiteConfigurationFolder
	{
		public Guid Id { get; set; }
		/// <summary>
		/// Foreign key to SiteConfigurations, set in OnModelCreating; CurrentSiteConfiguration.Id
		/// finds its site by Name, ignoring case.
		/// </summary>
		public Guid SiteConfigurationId { get; set; }
		public string Name { get; set; }
		public string Folder { get; set; }
		public DateTime LastChanged { get; set; }
	}

	/// <summary>A row of the view GenericObjectViews: an object with its class name and its depth (Level 0 = root).</summary>
	public class GenericObjectView
	{
		/// <summary>
		/// Keyless (HasNoKey), so EF does not track these rows and SaveChanges never writes them
		/// back.
		/// </summary>
		public Guid? Id { get; set; }
		public Guid? GenericClassId { get; set; }
		public string GenericClassName { get; set; }
		public Guid? ParentGenericObjectId { get; set; }
		public int? Type { get; set; }
		public string Name { get; set; }
		public int Level { get; set; }
	}

	/// <summary>A row of the view ProjectGenericObjectViews: GenericObjectViews joined with the project links.</summary>
	public class ProjectGenericObjectView
	{
		/// <summary>
		/// Same columns as GenericObjectView plus ProjectId, a non-nullable Guid; it is also
		/// read-only through EF.
		/// </summary>
		public Guid? Id { get; set; }
		public Guid? GenericClassId { get; set; }
		public string GenericClassName { get; set; }
		public Guid? ParentGenericObjectId { get; set; }
		public int? Type { get; set; }
		public string Name { get; set; }
		public int Level { get; set; }
		public Guid ProjectId { get; set; }
	}
}
