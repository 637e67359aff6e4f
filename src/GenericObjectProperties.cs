/*
 * Holds one value item per class property of a GenericObject. It is built through the CSLA child
 * data portal, either from class property definitions or from stored rows. Items are matched to
 * class properties by GenericClassPropertyId. CopyFrom copies values between two such lists, and
 * SetGenericClassProperties rebuilds the list for a new set of class properties, carrying old
 * values over through a class map keyed by property type id. Creation and fetch end with AllowNew
 * and AllowRemove off, so code that changes membership must switch them on first, as
 * SetGenericClassProperties does.
 */
namespace Dravidor.Cooperative.Business
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using Csla;
	using Csla.Rules;
	using Csla.Data;
	using Dravidor.Business;
	using Dravidor.Business.Csla;
	using Dravidor.Data.Ef;
	using Dravidor.Cooperative.DalEf;

	[Serializable]
	public class GenericObjectProperties : CoreBusinessListBase<GenericObjectProperties, GenericObjectProperty>
	{


		/// <summary>
		/// Null when there is no parent or the parent is not a GenericObject.
		/// </summary>
		internal GenericObject GenericObject
		{
			get
			{
				return Parent as GenericObject;
			}
		}

		private GenericObjectProperty AddNew(GenericClassProperty genericClassProperty)
		{

			var item = GenericObjectProperty.NewGenericObjectProperty(genericClassProperty);
			base.Add(item);
			return item;
		}

        /// <summary>
        /// Linear search that returns the first item with a matching class property id, or null
        /// when none matches.
        /// </summary>
        public GenericObjectProperty GetGenericObjectProperty(Guid genericClassPropertyId)
        {
            foreach (var item in Items)
            {
                if (item.GenericClassPropertyId == genericClassPropertyId)
                    return item;
            }

            return null;
        }

		/// <summary>
		/// Walks this list by index and pulls each value from the source item with the same class
		/// property id; items with no counterpart keep their values. Passing false for
		/// copyFirstProperty starts at index 1, so the first item is left alone.
		/// </summary>
		internal void CopyFrom(GenericObjectProperties copyFrom, bool copyFirstProperty = true)
		{
            int i = 0;
            if (!copyFirstProperty)
                i = 1;
            while (i < Count)
			{
                var genericObjectProperty = this[i];
                var sourceGenericObjectProperty = copyFrom.GetGenericObjectProperty(genericObjectProperty.GenericClassPropertyId);
                if (sourceGenericObjectProperty != null)
                {
                    // Only index 0 gets the DASH_COPY suffix, and only when it is a string whose
                    // copied text is not blank; an empty copied string stays empty.
                    if (i == 0 && sourceGenericObjectProperty.PropertyTypeDataType.IsString())
                    {
                        genericObjectProperty.CopyFrom(sourceGenericObjectProperty, false);
                        if (!genericObjectProperty.StringValue.IsNullOrWhiteSpace())
                            genericObjectProperty.StringValue += GenericObjectProperty.DASH_COPY;
                    }
                    else
                        genericObjectProperty.CopyFrom(sourceGenericObjectProperty, false);
                }
                i++;
            }
		}

        /// <summary>
        /// Calls ResetValue on every item, in list order.
        /// </summary>
        internal void ResetValues()
        {
            using (var enumerator = GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GenericObjectProperty genericObjectProperty = enumerator.Current;
                    genericObjectProperty.ResetValue();
                }
            }
        }

        private bool ContainsGenericClassProperty(GenericClassProperty genericClassProperty)
        {
            foreach (var item in Items)
            {
                if (item.GenericClassPropertyId == genericClassProperty.Id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the list for a new set of class properties and carries values over where the
        /// map links a new property type to an old one.
        /// </summary>
        internal void SetGenericClassProperties(GenericClassProperties genericClassProperties, GenericClassMap genericClassMap)
        {
            AllowNew = true;
            AllowRemove = true;

            // The old items are captured before Clear so they can still serve as copy sources
            // afterwards; if two items share a PropertyTypeId, the later one wins.
            var dictionary = new Dictionary<Guid, GenericObjectProperty>();
            using (var enumerator = GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    GenericObjectProperty gop = enumerator.Current;
                    dictionary[gop.PropertyTypeId] = gop;
                }
            }

            Clear();
            foreach (var genericClassProperty in genericClassProperties)
            {
                // Checks only items already added in this loop, so a class property that appears
                // twice in the input is added once.
                if (ContainsGenericClassProperty(genericClassProperty))
                    continue;
                var genericObjectProperty = GenericObjectProperty.NewGenericObjectProperty(genericClassProperty);
                Add(genericObjectProperty);
                var gcpMap = genericClassMap.Properties.GetGenericClassPropertyMap(genericObjectProperty.PropertyTypeId);
                if (gcpMap != null)
                {
                    // A value is copied only when the map has an entry for this property type,
                    // that entry names a non-empty mapped type, and an old item of that type
                    // existed.
                    if (gcpMap.MappedPropertyTypeId.IsNotEmpty())
                    {
                        GenericObjectProperty gop;
                        if (dictionary.TryGetValue(gcpMap.MappedPropertyTypeId, out gop))
                            genericObjectProperty.CopyFrom(gop, true);
                    }
                }
            }

            AllowNew = false;
            AllowRemove = false;
        }


		#region  Factory Methods

		/// <summary>
		/// CreateChild runs Child_Create with the given class properties.
		/// </summary>
		internal static GenericObjectProperties NewGenericObjectProperties(GenericClassProperties genericClassProperties)
		{
			return DataPortal.CreateChild<GenericObjectProperties>(genericClassProperties);
		}

		/// <summary>
		/// FetchChild runs Child_Fetch with the stored rows and the class property data.
		/// </summary>
		internal static GenericObjectProperties GetGenericObjectProperties(DalEf.GenericObjectProperty[] data, GenericClassPropertyData[] genericClassPropertyDatas)
		{
			return DataPortal.FetchChild<GenericObjectProperties>(data, genericClassPropertyDatas);
		}

        private void Child_Create(GenericClassProperties genericClassProperties)
        {
            base.Child_Create();
            // List change events are muted while filling, so no per-item notifications are raised,
            // and are re-enabled at the end.
            RaiseListChangedEvents = false;

            foreach (var genericClassProperty in genericClassProperties)
            {
                var genericObjectProperty = GenericObjectProperty.NewGenericObjectProperty(genericClassProperty);

                base.Add(genericObjectProperty);
            }

            AllowNew = false;
            AllowRemove = false;
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// With null data the list stays empty and AllowNew and AllowRemove keep their defaults.
        /// Otherwise items follow the order of genericClassPropertyDatas: each class property gets
        /// its stored row or a new default item, and rows whose class property is absent are
        /// dropped.
        /// </summary>
        private void Child_Fetch(DalEf.GenericObjectProperty[] data, GenericClassPropertyData[] genericClassPropertyDatas)
        {
            if (data == null)
                return;

            RaiseListChangedEvents = false;
            foreach (var genericClassPropertyData  in genericClassPropertyDatas)
            {
                var d = GetGenericObjectProperty(genericClassPropertyData.GenericClassProperty.Id, data);
                if (d != null)
                    Add(GenericObjectProperty.GetGenericObjectProperty(d, genericClassPropertyData));
                else
                    Add(GenericObjectProperty.NewGenericObjectProperty(genericClassPropertyData));
            }
            AllowNew = false;
            AllowRemove = false;
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Returns the first row with a matching class property id, or null when none matches.
        /// </summary>
        private DalEf.GenericObjectProperty GetGenericObjectProperty(Guid genericClassPropertyId, DalEf.GenericObjectProperty[] data)
        {
            foreach (var d in data)
            {
                if (d.GenericClassPropertyId == genericClassPropertyId)
                    return d;
            }

            return null;
        }

        #endregion
    }
}
