/*
 * Child collection built from a GenericClassProperties list through the child data portal, holding
 * one GenericClassPropertyMap per source property in the same order. Entries can be looked up by
 * property type id.
 */
using System;
using Dravidor.Business.Csla;
using Csla;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class GenericClassPropertyMaps : CoreBusinessListBase<GenericClassPropertyMaps, GenericClassPropertyMap>
    {
        /// <summary>
        /// Linear scan that returns the first entry whose PropertyTypeId matches, so later
        /// duplicates are never reached. Returns null when nothing matches, so callers must check
        /// the result.
        /// </summary>
        public GenericClassPropertyMap GetGenericClassPropertyMap(Guid propertyTypeId)
        {
            foreach (GenericClassPropertyMap genericClassPropertyMap in this)
                if (genericClassPropertyMap.PropertyTypeId == propertyTypeId)
                    return genericClassPropertyMap;

            return null;
        }

        internal static GenericClassPropertyMaps GetGenericClassPropertyMaps(GenericClassProperties data)
        {
            return DataPortal.FetchChild<GenericClassPropertyMaps>(data);
        }

        private void Child_Fetch(GenericClassProperties data)
        {
            // A null source leaves the list empty instead of throwing.
            if (data == null)
                return;

            // List-changed events are switched off during the bulk add so listeners are not
            // notified once per item, then switched back on afterwards.
            RaiseListChangedEvents = false;
            foreach (GenericClassProperty item in data)
                Add(GenericClassPropertyMap.GetGenericClassPropertyMap(item));
            RaiseListChangedEvents = true;
        }
    }
}
