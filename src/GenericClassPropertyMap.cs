/*
 * Child business object built from a GenericClassProperty through the CSLA child data portal.
 * Child_Fetch copies the type id, name and sort order into properties that only this class can
 * set. MappedPropertyTypeId is the one value callers can change, and it is registered as a managed
 * property so that writes go through SetProperty.
 */
using System;
using System.Linq.Expressions;
using Dravidor.Business.Csla;
using Dravidor.Business;
using Csla;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class GenericClassPropertyMap : CoreBusinessBase<GenericClassPropertyMap>
    {
        public static readonly PropertyInfo<System.Guid> MappedPropertyTypeIdProperty = RP<System.Guid>((Expression<Func<GenericClassPropertyMap, object>>)(p => p.MappedPropertyTypeId));

        System.Guid m_mappedId;

        public Guid PropertyTypeId { get; private set; }

        public string PropertyTypeName { get; private set; }

        public int SortOrder { get; private set; }

        public System.Guid MappedPropertyTypeId
        {
            // Reads and writes pass through the registered property info, with m_mappedId as the
            // private backing field, so CSLA handles rule checks and dirty tracking for this
            // value.
            get { return GetProperty(MappedPropertyTypeIdProperty, m_mappedId); }
            set { SetProperty(MappedPropertyTypeIdProperty, ref m_mappedId, value); }
        }

        internal static GenericClassPropertyMap GetGenericClassPropertyMap(GenericClassProperty data)
        {
            return DataPortal.FetchChild<GenericClassPropertyMap>(data);
        }

        /// <summary>
        /// Runs when the data portal handles GetGenericClassPropertyMap. MappedPropertyTypeId is
        /// not copied here, so it stays at the default empty Guid until something sets it.
        /// </summary>
        private void Child_Fetch(GenericClassProperty data)
        {
            PropertyTypeId = data.PropertyTypeId;
            PropertyTypeName = data.PropertyTypeName;
            SortOrder = data.SortOrder;
        }

        protected override string FriendlyNameSingular { get { return StringsBiz.Property; } }
        protected override string FriendlyNamePlural { get { return StringsBiz.Properties; } }
    }
}
