using Csla;
using Csla.Rules;
using Dravidor.Business;
using Dravidor.Cooperative.DalEf;
using Dravidor.Data.Ef;
using System;
using System.ComponentModel;
using System.Linq;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business.Csla;
using Microsoft.EntityFrameworkCore;

namespace Dravidor.Cooperative.Business
{
	/// <summary>
	/// Generic object property (editable child object).
	/// </summary>
	[Serializable]
	public class GenericObjectProperty : CoreBusinessBase<GenericObjectProperty>
	{
		#region PropertyInfo Attributes

		private bool m_boolValue = false;

		private long m_integerValue = 0;

		private double m_decimalValue = 0.0;

		private string m_stringValue = string.Empty;

		private DateTime m_dateTimeValue = DateTime.Today;

		private Guid m_guidValue = Guid.Empty;

		#endregion

		#region Business Methods

		public readonly static string DASH_COPY = " - " + StringsBiz.Copy;

		/// <summary>
		/// Maintains metadata about <see cref="GenericObjectId"/> property.
		/// </summary>
		public readonly static PropertyInfo<Guid> GenericObjectIdProperty = RP<Guid>(p => p.GenericObjectId, StringsScb.GenericObject);

		/// <summary>
		/// Maintains metadata about <see cref="GenericClassPropertyId"/> property.
		/// </summary>
		public readonly static PropertyInfo<Guid> GenericClassPropertyIdProperty = RP<Guid>(p => p.GenericClassPropertyId, StringsScb.GenericClassProperty);

		/// <summary>
		/// Maintains metadata about <see cref="BoolValue"/> property.
		/// </summary>
		public readonly static PropertyInfo<bool> BoolValueProperty = RP<bool>(p => p.BoolValue, StringsScb.BoolValue);

		/// <summary>
		/// Maintains metadata about <see cref="IntegerValue"/> property.
		/// </summary>
		public readonly static PropertyInfo<long> IntegerValueProperty = RP<long>(p => p.IntegerValue, StringsScb.IntegerValue);

		/// <summary>
		/// Maintains metadata about <see cref="DecimalValue"/> property.
		/// </summary>
		public readonly static PropertyInfo<double> DecimalValueProperty = RP<double>(p => p.DecimalValue, StringsScb.DecimalValue);

		/// <summary>
		/// Maintains metadata about <see cref="StringValue"/> property.
		/// </summary>
		public readonly static PropertyInfo<string> StringValueProperty = RP<string>(p => p.StringValue, StringsBiz.StringValue);

		/// <summary>
		/// Maintains metadata about <see cref="DateTimeValue"/> property.
		/// </summary>
		public readonly static PropertyInfo<DateTime> DateTimeValueProperty = RP<DateTime>(p => p.DateTimeValue, StringsScb.DateTimeValue);

		/// <summary>
		/// Maintains metadata about <see cref="GuidValue"/> property.
		/// </summary>
		public readonly static PropertyInfo<Guid> GuidValueProperty = RP<Guid>(p => p.GuidValue, StringsScb.GuidValue);

		public Guid PropertyTypeId { get; private set; }

		public string PropertyTypeName { get; private set; }

		public DataTypeEnum PropertyTypeDataType { get; private set; }

		public Guid CategoricalDataTypeId { get; private set; }

		public string CategoricalDataTypeName { get; private set; }

		public bool CategoricalDataTypeIsFlags { get; private set; }

		public string UnitTypeName { get; private set; }

		public string UnitTypeSymbol { get; private set; }

		public bool HasUnitTypeName
		{
			get
			{
				return UnitTypeName != UnitType.NONE;
			}
		}

		/// <summary>
		/// Gets the Generic Object ID.
		/// </summary>
		/// <value>The Generic Object ID.</value>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid GenericObjectId
		{
			get { return GetProperty(GenericObjectIdProperty, m_genericObjectId); }
		}

		private Guid m_genericObjectId;

		private DateTime m_lastChanged;

		/// <summary>
		/// Gets a reference to the parent <see cref="GenericObjectProperties"/> list object.
		/// </summary>
		/// <value>The parent <see cref="GenericObjectProperties"/> object reference.</value>
		public GenericObjectProperties GenericObjectProperties
		{
			get { return Parent as GenericObjectProperties; }
		}

		/// <summary>
		/// Gets a reference to the parent <see cref="GenericObject"/> object.
		/// </summary>
		/// <value>The parent <see cref="GenericObject"/> object reference.</value>
		public GenericObject GenericObject
		{
			get
			{
				GenericObjectProperties parent = GenericObjectProperties;
				return parent == null ? null : parent.GenericObject;
			}
		}

		/// <summary>
		/// Gets the Generic Class Property ID.
		/// </summary>
		/// <value>The Generic Class Property ID.</value>
		[System.ComponentModel.DataObjectField(true, false)]
		public Guid GenericClassPropertyId
		{
			get { return GetProperty(GenericClassPropertyIdProperty, m_genericClassPropertyId); }
			private set { SetProperty(GenericClassPropertyIdProperty, ref m_genericClassPropertyId, value); }
		}

		private Guid m_genericClassPropertyId;

		/// <summary>
		/// Gets the Bool Value.
		/// </summary>
		/// <value>The Bool Value.</value>
		public bool BoolValue
		{
			get { return GetProperty(BoolValueProperty, m_boolValue); }
			set
			{
				switch (PropertyTypeDataType)
				{
					case DataTypeEnum.Bool:
					case DataTypeEnum.BoolYesNo:
					case DataTypeEnum.BoolOnOff:
						SetProperty(BoolValueProperty, ref m_boolValue, value);
						return;

					default:
						return;
				}
			}
		}

		public string BoolValueDisplay
		{
			get
			{
				switch (PropertyTypeDataType)
				{
					case DataTypeEnum.Bool:
						return BoolDisplay.TrueFalse.GetDisplay(m_boolValue);

					case DataTypeEnum.BoolYesNo:
						return BoolDisplay.YesNo.GetDisplay(m_boolValue);

					case DataTypeEnum.BoolOnOff:
						return BoolDisplay.OnOff.GetDisplay(m_boolValue);

					default:
						return string.Empty;
				}
			}
		}

		/// <summary>
		/// Gets the Integer Value.
		/// </summary>
		/// <value>The Integer Value.</value>
		public long IntegerValue
		{
			get { return GetProperty(IntegerValueProperty, m_integerValue); }
			set
			{
				if (PropertyTypeDataType.IsIntegerOrCategorical())
					SetProperty(IntegerValueProperty, ref m_integerValue, value);
			}
		}

		/// <summary>
		/// Gets the Decimal Value.
		/// </summary>
		/// <value>The Decimal Value.</value>
		public double DecimalValue
		{
			get { return GetProperty(DecimalValueProperty, m_decimalValue); }
			set
			{
				if (PropertyTypeDataType == DataTypeEnum.Decimal)
					SetProperty(DecimalValueProperty, ref m_decimalValue, value);
			}
		}

		/// <summary>
		/// Gets the String Value.
		/// </summary>
		/// <value>The String Value.</value>
		public string StringValue
		{
			get { return GetProperty(StringValueProperty, m_stringValue); }
			set
			{
				if (PropertyTypeDataType.IsString())
					SetProperty(StringValueProperty, ref m_stringValue, value);
			}
		}

		/// <summary>
		/// Gets the DateTime Value.
		/// </summary>
		/// <value>The DateTime Value.</value>
		[RangeDate]
		public DateTime DateTimeValue
		{
			get { return GetProperty(DateTimeValueProperty, m_dateTimeValue); }
			set
			{
				if (PropertyTypeDataType == DataTypeEnum.Date)
					SetProperty(DateTimeValueProperty, ref m_dateTimeValue, value);
			}
		}

		/// <summary>
		/// Gets the Guid Value.
		/// </summary>
		/// <value>The Guid Value.</value>
		public Guid GuidValue
		{
			get { return GetProperty(GuidValueProperty, m_guidValue); }
			set
			{
				if (PropertyTypeDataType == DataTypeEnum.Guid)
					SetProperty(GuidValueProperty, ref m_guidValue, value);
			}
		}

		public object GetValue()
		{
			switch (PropertyTypeDataType)
			{
				case DataTypeEnum.Date:
					return m_dateTimeValue;

				case DataTypeEnum.MultilineText:
					return new SortValueItem(m_stringValue);

				case DataTypeEnum.Text:
				case DataTypeEnum.Url:
				case DataTypeEnum.ImageUrl:
					return m_stringValue;

				case DataTypeEnum.Bool:
				case DataTypeEnum.BoolYesNo:
				case DataTypeEnum.BoolOnOff:
					return m_boolValue;

				case DataTypeEnum.Integer:
					return m_integerValue;

				case DataTypeEnum.Decimal:
					return m_decimalValue;

				case DataTypeEnum.Guid:
					return m_guidValue;

				case DataTypeEnum.Categorical:
					return m_integerValue;

				default:
					return null;
			}
		}

		public object GetDisplayValue()
		{
			switch (PropertyTypeDataType)
			{
				case DataTypeEnum.Date:
					return m_dateTimeValue;

				case DataTypeEnum.MultilineText:
					return new SortValueItem(m_stringValue);

				case DataTypeEnum.Text:
				case DataTypeEnum.Url:
				case DataTypeEnum.ImageUrl:
					return m_stringValue;

				case DataTypeEnum.Bool:
				case DataTypeEnum.BoolYesNo:
				case DataTypeEnum.BoolOnOff:
					return BoolValueDisplay;

				case DataTypeEnum.Integer:
					return m_integerValue;

				case DataTypeEnum.Decimal:
					return m_decimalValue;

				case DataTypeEnum.Guid:
					return m_guidValue;

				case DataTypeEnum.Categorical:
					return GetValueString(string.Empty);

				default:
					return null;
			}
		}

		public string GetValueString(string nullDataDisplayValue)
		{
			string value;

			switch (PropertyTypeDataType)
			{
				case DataTypeEnum.Categorical:
					CategoricalDataType categoricalDataType = CategoricalDataType.GetCategoricalDataType(CategoricalDataTypeId);
					value = categoricalDataType.ToValue(m_integerValue);
					break;

				default:
					value = GetValue()
						.ToString();
					break;
			}

			return value != string.Empty ? value : nullDataDisplayValue;
		}

		public void CopyFrom(GenericObjectProperty copyFrom, bool allowConversion = false)
		{
			if (!allowConversion &&
			    PropertyTypeId != copyFrom.PropertyTypeId)
				return;

			if (PropertyTypeDataType == copyFrom.PropertyTypeDataType)
				switch (PropertyTypeDataType)
				{
					case DataTypeEnum.Date:
						DateTimeValue = copyFrom.m_dateTimeValue;
						break;

					case DataTypeEnum.Text:
					case DataTypeEnum.Url:
					case DataTypeEnum.ImageUrl:
					case DataTypeEnum.MultilineText:
						StringValue = copyFrom.m_stringValue;
						break;

					case DataTypeEnum.Bool:
					case DataTypeEnum.BoolYesNo:
					case DataTypeEnum.BoolOnOff:
						BoolValue = copyFrom.m_boolValue;
						break;

					case DataTypeEnum.Integer:
					case DataTypeEnum.Categorical:
						IntegerValue = copyFrom.m_integerValue;
						break;

					case DataTypeEnum.Decimal:
						DecimalValue = copyFrom.m_decimalValue;
						break;

					case DataTypeEnum.Guid:
						GuidValue = copyFrom.m_guidValue;
						break;
				}
			else
			{
				object copyValue = copyFrom.GetValue();
				if (copyValue == null)
					return;

				string value = copyValue.ToString();

				switch (PropertyTypeDataType)
				{
					case DataTypeEnum.Date:
						if (DateTime.TryParse(value, out DateTime dateTimeValue))
							DateTimeValue = dateTimeValue;
						return;

					case DataTypeEnum.Text:
					case DataTypeEnum.Url:
					case DataTypeEnum.ImageUrl:
					case DataTypeEnum.MultilineText:
						StringValue = value;
						return;

					case DataTypeEnum.Bool:
						if (bool.TryParse(value, out bool boolValue))
							BoolValue = boolValue;
						return;

					case DataTypeEnum.BoolYesNo:
						BoolValue = copyValue as bool? ?? value.Equals(StringsBiz.Yes, StringComparison.CurrentCultureIgnoreCase);
						return;

					case DataTypeEnum.BoolOnOff:
						BoolValue = copyValue as bool? ?? value.Equals(StringsBiz.On, StringComparison.CurrentCultureIgnoreCase);
						return;

					case DataTypeEnum.Integer:
					case DataTypeEnum.Categorical:
						if (long.TryParse(value, out long integerValue))
							IntegerValue = integerValue;
						return;

					case DataTypeEnum.Decimal:
						if (double.TryParse(value, out double decimalValue))
							DecimalValue = decimalValue;
						return;

					case DataTypeEnum.Guid:
						if (Guid.TryParse(value, out Guid guidValue))
							GuidValue = guidValue;
						return;

					default:
						return;
				}
			}
		}

		internal void ResetValue()
		{
			BoolValue = false;
			IntegerValue = 0;
			DecimalValue = 0.0;
			StringValue = string.Empty;
			DateTimeValue = DateTime.Today;
			GuidValue = Guid.Empty;
		}

		/// <summary>
		/// Gets the Min Integer Value.
		/// </summary>
		public long MinIntegerValue { get; private set; }

		/// <summary>
		/// Gets the Max Integer Value.
		/// </summary>
		public long MaxIntegerValue { get; private set; }

		/// <summary>
		/// Gets the Min Decimal Value.
		/// </summary>
		public double MinDecimalValue { get; private set; }

		/// <summary>
		/// Gets the Max Decimal Value.
		/// </summary>
		public double MaxDecimalValue { get; private set; }

		/// <summary>
		/// Gets the Min String Length.
		/// </summary>
		public int MinStringLength { get; private set; }

		/// <summary>
		/// Gets the Max String Length.
		/// </summary>
		public int MaxStringLength { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the property is deprecated.
		/// </summary>
		public bool IsDeprecated { get; private set; }

		public int SortOrder { get; private set; }

		internal void SetGenericClassProperty(GenericClassProperty genericClassProperty)
		{
			GenericClassPropertyId = genericClassProperty.Id;
			PropertyTypeId = genericClassProperty.PropertyTypeId;
			PropertyTypeName = genericClassProperty.PropertyTypeName;
			PropertyTypeDataType = genericClassProperty.PropertyTypeDataType;
			CategoricalDataTypeId = genericClassProperty.CategoricalDataTypeId;
			CategoricalDataTypeName = genericClassProperty.CategoricalDataTypeName;
			CategoricalDataTypeIsFlags = genericClassProperty.CategoricalDataTypeIsFlags;
			UnitTypeName = genericClassProperty.UnitTypeName;
			UnitTypeSymbol = genericClassProperty.UnitTypeSymbol;
			MinIntegerValue = genericClassProperty.MinIntegerValue;
			MaxIntegerValue = genericClassProperty.MaxIntegerValue;
			MinDecimalValue = genericClassProperty.MinDecimalValue;
			MaxDecimalValue = genericClassProperty.MaxDecimalValue;
			MinStringLength = genericClassProperty.MinStringLength;
			MaxStringLength = genericClassProperty.MaxStringLength;
			IsDeprecated = genericClassProperty.IsDeprecated;
			SortOrder = genericClassProperty.SortOrder;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			return PropertyTypeName;
		}

		protected override string FriendlyNameSingular
		{
			get { return StringsBiz.Property; }
		}

		protected override string FriendlyNamePlural
		{
			get { return StringsBiz.Properties; }
		}

		/// <summary>
		/// Adds the object business rules.
		/// </summary>
		protected override void AddBusinessRules()
		{
			base.AddBusinessRules();

			BusinessRules.AddRule(new IntegerRangeRule { PrimaryProperty = IntegerValueProperty });
			BusinessRules.AddRule(new DecimalRangeRule { PrimaryProperty = DecimalValueProperty });
			BusinessRules.AddRule(new StringLengthRule { PrimaryProperty = StringValueProperty });
		}

		private class IntegerRangeRule : BusinessRule
		{
			protected override void Execute(IRuleContext context)
			{
				var target = (GenericObjectProperty)context.Target;

				if (target.IsDeprecated)
					return;

				if (target.PropertyTypeDataType != DataTypeEnum.Integer)
					return;

				long v = target.m_integerValue;
				if (v < target.MinIntegerValue)
					context.AddErrorResultMinValueRule(target.PropertyTypeName, target.MinIntegerValue);
				if (v > target.MaxIntegerValue)
					context.AddErrorResultMaxValueRule(target.PropertyTypeName, target.MaxIntegerValue);
			}
		}

		private class DecimalRangeRule : BusinessRule
		{
			protected override void Execute(IRuleContext context)
			{
				var target = (GenericObjectProperty)context.Target;

				if (target.IsDeprecated)
					return;

				if (target.PropertyTypeDataType != DataTypeEnum.Decimal)
					return;

				double v = target.m_decimalValue;
				if (v < target.MinDecimalValue)
					context.AddErrorResultMinValueRule(target.PropertyTypeName, target.MinDecimalValue);
				if (v > target.MaxDecimalValue)
					context.AddErrorResultMaxValueRule(target.PropertyTypeName, target.MaxDecimalValue);
			}
		}

		private class StringLengthRule : BusinessRule
		{
			protected override void Execute(IRuleContext context)
			{
				var target = (GenericObjectProperty)context.Target;

				if (target.IsDeprecated)
					return;

				if (!target.PropertyTypeDataType.IsString())
					return;

				int stringLength = target.m_stringValue.Trim().Length;
				if (stringLength < target.MinStringLength)
				{
					if (stringLength == 0)
						context.AddErrorResultRequiredRule(target.PropertyTypeName);
					else
						context.AddErrorResultStringLengthRule(target.PropertyTypeName, target.MinStringLength, target.MaxStringLength);
				}
				else if (stringLength > target.MaxStringLength)
					context.AddErrorResultStringLengthRule(target.PropertyTypeName, target.MinStringLength, target.MaxStringLength);
			}
		}

		#endregion

		#region Factory Methods

		internal static GenericObjectProperty NewGenericObjectProperty(GenericClassProperty genericClassProperty)
		{
			return DataPortal.CreateChild<GenericObjectProperty>(genericClassProperty);
		}

		internal static GenericObjectProperty NewGenericObjectProperty(GenericClassPropertyData genericClassPropertyData)
		{
			return DataPortal.CreateChild<GenericObjectProperty>(genericClassPropertyData);
		}

		internal static GenericObjectProperty GetGenericObjectProperty(Dravidor.Cooperative.DalEf.GenericObjectProperty data, GenericClassPropertyData genericClassPropertyData)
		{
			return DataPortal.FetchChild<GenericObjectProperty>(data, genericClassPropertyData);
		}

#if !SILVERLIGHT
		[RunLocal]
		private void Child_Create(GenericClassProperty genericClassProperty)
		{
			SetGenericClassProperty(genericClassProperty);

			// Validate
			BusinessRules.CheckRules();
		}
#endif

		#endregion

		#region Data Access Methods

#if !SILVERLIGHT
		[RunLocal]
		private void Child_Create(GenericClassPropertyData genericClassPropertyData)
		{
			m_genericClassPropertyId = genericClassPropertyData.GenericClassProperty.Id;

			CopyValues(genericClassPropertyData);

			// Validate
			BusinessRules.CheckRules();
		}

		private void Child_Fetch(
			Dravidor.Cooperative.DalEf.GenericObjectProperty data,
			GenericClassPropertyData genericClassPropertyData)
		{
			m_genericObjectId = data.GenericObjectId;
			m_genericClassPropertyId = data.GenericClassPropertyId;
			m_lastChanged = data.LastChanged;

			if (data.BoolValue.HasValue) m_boolValue = data.BoolValue.Value;
			if (data.IntegerValue.HasValue) m_integerValue = data.IntegerValue.Value;
			if (data.DecimalValue.HasValue) m_decimalValue = data.DecimalValue.Value;
			if (data.StringValue != null) m_stringValue = data.StringValue;
			if (data.DateTimeValue.HasValue) m_dateTimeValue = data.DateTimeValue.Value;
			if (data.GuidValue.HasValue) m_guidValue = data.GuidValue.Value;

			CopyValues(genericClassPropertyData);
		}

		private void CopyValues(GenericClassPropertyData genericClassPropertyData)
		{
			DalEf.GenericClassProperty gcp = genericClassPropertyData.GenericClassProperty;

			PropertyTypeId = genericClassPropertyData.PropertyTypeId;
			PropertyTypeName = genericClassPropertyData.PropertyTypeName;
			PropertyTypeDataType = genericClassPropertyData.PropertyTypeDataType;
			CategoricalDataTypeId = genericClassPropertyData.CategoricalDataTypeId.ToValue();
			CategoricalDataTypeName = genericClassPropertyData.CategoricalDataTypeName;
			CategoricalDataTypeIsFlags = genericClassPropertyData.CategoricalDataTypeIsFlags;
			UnitTypeName = genericClassPropertyData.UnitTypeName;
			UnitTypeSymbol = genericClassPropertyData.UnitTypeSymbol;
			MinIntegerValue = gcp.MinIntegerValue;
			MaxIntegerValue = gcp.MaxIntegerValue;
			MinDecimalValue = gcp.MinDecimalValue;
			MaxDecimalValue = gcp.MaxDecimalValue;
			MinStringLength = gcp.MinStringLength;
			MaxStringLength = gcp.MaxStringLength;
			IsDeprecated = gcp.IsDeprecated;
			SortOrder = gcp.SortOrder;
		}

		private void Child_Insert(GenericObject genericObject, EfDbContext db)
		{
			m_genericObjectId = genericObject.Id;

			var data = new Dravidor.Cooperative.DalEf.GenericObjectProperty();
			SetData(data);
			db.GenericObjectProperties.Add(data);
			db.SaveChanges();

			m_lastChanged = data.LastChanged;
		}

		private void Child_Update(GenericObject genericObject, EfDbContext db)
		{
			if (IsSelfDirty)
			{
				var data = new Dravidor.Cooperative.DalEf.GenericObjectProperty();
				SetData(data);

				data.LastChanged = m_lastChanged;

				db.AttachAsModified(data);
				db.SaveChanges();

				m_lastChanged = data.LastChanged;
			}
		}

		private void SetData(Dravidor.Cooperative.DalEf.GenericObjectProperty data)
		{
			data.GenericObjectId = m_genericObjectId;
			data.GenericClassPropertyId = m_genericClassPropertyId;

			switch (PropertyTypeDataType)
			{
				case DataTypeEnum.Date:
					data.DateTimeValue = m_dateTimeValue;
					break;

				case DataTypeEnum.Text:
				case DataTypeEnum.Url:
				case DataTypeEnum.ImageUrl:
				case DataTypeEnum.MultilineText:
					data.StringValue = m_stringValue;
					break;

				case DataTypeEnum.Bool:
				case DataTypeEnum.BoolYesNo:
				case DataTypeEnum.BoolOnOff:
					data.BoolValue = m_boolValue;
					break;

				case DataTypeEnum.Integer:
				case DataTypeEnum.Categorical:
					data.IntegerValue = m_integerValue;
					break;

				case DataTypeEnum.Decimal:
					data.DecimalValue = m_decimalValue;
					break;

				case DataTypeEnum.Guid:
					data.GuidValue = m_guidValue;
					break;
			}
		}

		private void Child_DeleteSelf()
		{
			using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
			{
				ctx.DbContext.GenericObjectPropertyDelete(m_genericObjectId, m_genericClassPropertyId);
			}
		}
#endif

		#endregion

		#region Command Methods

		public static string[] GetStringValues(Guid genericClassPropertyId)
		{
			return CommandGetStringValues.Execute(genericClassPropertyId);
		}

		[Serializable]
		private class CommandGetStringValues : CslaCommandBase<CommandGetStringValues>
		{
			public static string[] Execute(Guid genericClassPropertyId)
			{
				var cmd = new CommandGetStringValues { GenericClassPropertyId = genericClassPropertyId };
				cmd = DataPortal.Execute(cmd);
				return cmd.Result;
			}

			/// <summary>
			/// Gets the Generic Class Property ID.
			/// </summary>
			/// <value>The Generic Class Property ID.</value>
			public Guid GenericClassPropertyId { get; private set; }

			/// <summary>
			/// Gets the Result.
			/// </summary>
			/// <value>The Result.</value>
			public string[] Result { get; private set; }

			private void Create(Guid genericClassPropertyId)
			{
				GenericClassPropertyId = genericClassPropertyId;
			}

			private CommandGetStringValues(Guid genericClassPropertyId)
			{
				Create(genericClassPropertyId);
			}

			public CommandGetStringValues()
			{
			}

			protected override void DataPortal_Execute()
			{
				using (var ctx = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
				{
					var query = ctx.DbContext.GenericObjectProperties
						.Where(s => s.GenericClassPropertyId == GenericClassPropertyId &&
								s.StringValue != null && s.StringValue != string.Empty)
						.Select(s => s.StringValue)
						.Distinct()
						.OrderBy(s => s);

					Result = query.ToArray();
				}
			}
		}

		#endregion
	}
}
