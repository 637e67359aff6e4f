/*
 * Holds a read-only snapshot of one generic object: its class, its name and its property values.
 * One Child_Fetch overload reads from the bulk query results in DalEfProjectGenericObjectsData and
 * resolves the class name from results.GenericClasses; the other reads from a loaded
 * IGenericObject. Either way, the property values land in a GenericObjectDataProperties list built
 * from the same source.
 */
namespace Dravidor.Cooperative.Business
{
    using System;
    using Csla;
    using Csla.Data;
    using Dravidor.Business;
    using Dravidor.Business.Csla;
    using DalEf = Dravidor.Cooperative.DalEf;

    [Serializable]
    public class GenericObjectData : ReadOnlyBaseHasId<GenericObjectData>
    {
        #region Properties

        public Guid GenericClassId { get; private set; }
        public string GenericClassName { get; private set; }
        public int Type { get; private set; }
        public string Name { get; private set; }
        public GenericObjectDataProperties Properties { get; private set; }

        /// <summary>
        /// Not stored: it is looked up through GenericClass.IsFolder on each read, so it follows
        /// the class definition rather than the snapshot.
        /// </summary>
        public bool IsFolder
        {
            get { return GenericClass.IsFolder(GenericClassId); }
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        #region Data Access DalEf

        /// <summary>
        /// Id and GenericClassId must be assigned first, because the property list is built from
        /// this object's Id and class id.
        /// </summary>
        private void Child_Fetch(DalEf.GenericObject data, DalEfProjectGenericObjectsData results)
        {
            Id = data.Id;
            GenericClassId = data.GenericClassId;
            Type = data.Type;
            Name = data.Name;
            DalEf.GenericClass genericClass = results.GenericClasses[GenericClassId];
            GenericClassName = genericClass.Name;
            Properties = new GenericObjectDataProperties(Id, GenericClassId, results);
        }
        /// <summary>
        /// Reads the class name straight from the live object instead of a lookup table.
        /// </summary>
        private void Child_Fetch(IGenericObject iGenericObject)
        {
            GenericObject genericObject = iGenericObject.GenericObject;
            Id = iGenericObject.Id;
            GenericClassId = genericObject.GenericClassId;
            GenericClassName = genericObject.GenericClassName;
            Type = iGenericObject.Type;
            Name = genericObject.Name;
            Properties = new GenericObjectDataProperties(genericObject);
        }

        #endregion

        #region Friendly name

        protected override string FriendlyNameSingular
        {
            get { return StringsScb.GenericObject; }
        }

        protected override string FriendlyNamePlural
        {
            get { return StringsScb.GenericObjects; }
        }

        #endregion
    }
}
