/*
 * Read-only summary of a generic class, holding only its id and name for display in lists.
 * Child_Fetch fills it when loaded, and OnObjectSaved refreshes it from an edited GenericClass
 * after a save. Whether it can be deleted is decided by the same system-id check that GenericClass
 * uses.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Csla;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;


namespace Dravidor.Cooperative.Business
{
    [Serializable()]
    public class GenericClassInfo : ReadOnlyBaseHasId<GenericClassInfo>
    {
        #region Business Methods

        public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, StringsBiz.Name);
        public string Name { get; private set; }

        /// <summary>
        /// Copies the id and name from the saved object, so a list entry shows an edit without
        /// being fetched again.
        /// </summary>
        public void OnObjectSaved(GenericClass genericClass)
        {
            Id = genericClass.Id;
            Name = genericClass.Name;
        }

        public bool CanDelete
        {
            get
            {
                return GenericClass.CanDelete(Id);
            }
        }

        /// <summary>
        /// Returns null if neither Child_Fetch nor OnObjectSaved has set Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region Data Access

        private void Child_Fetch(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        #endregion


        protected override string FriendlyNameSingular
        {
            get { return StringsScb.GenericClass; }
        }
        protected override string FriendlyNamePlural
        {
            get { return StringsScb.GenericClasses; }
        }

    }

}
