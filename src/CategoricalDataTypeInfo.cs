using System;
using Csla;
using Csla.Data.EntityFrameworkCore;
using CommonStrings = Dravidor.Business.StringsBiz;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Data;
using Dravidor.Data.Ef;

namespace Dravidor.Cooperative.Business
{
  /// <summary>
  /// W1100 Categorical Data Type.<br />
  /// This is a generated base class of <see cref="CategoricalDataTypeInfo"/> business object.
  /// </summary>
  [Serializable]
  public class CategoricalDataTypeInfo : ReadOnlyBaseHasId<CategoricalDataTypeInfo>
  {
    #region Business Properties

    #region Name Property

    public static readonly PropertyInfo<string> NameProperty = RP<string>(p => p.Name, CommonStrings.Name);
    /// <summary>
    /// Gets the Name.
    /// </summary>
    /// <value>The Name.</value>
    public string Name
    {
      get;
      private set;
    }

    #endregion

    #endregion

    #region Factory Methods

    /// <summary>
    /// Called when object has been inserted or updated.
    /// </summary>
    public void OnObjectSaved(CategoricalDataType categoricalDataType)
    {
      // Copies Id and Name from the saved object, so an existing list entry shows the new name
      // without a reload.
      Id = categoricalDataType.Id;
      Name = categoricalDataType.Name;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
      // May return null when the Name passed in was null.
      return Name;
    }

    #endregion

    #region Data Access

    /// <summary>
    /// Loads a <see cref="CategoricalDataTypeInfo"/> object from the given data.
    /// </summary>
    /// <param name="id">The data id.</param>
    /// <param name="name">The name.</param>
    private void Child_Fetch(Guid id, string name)
    {
      // Guid.Empty is allowed here, for the "none" entry the list can add.
      Id = id;
      Name = name;
    }

    #endregion // Data Access

    #region Info

    /// <summary>
    /// Gets the human-readable name for the object type.
    /// </summary>
    protected override string FriendlyNameSingular
    {
      get { return StringsScb.CategoricalDataType; }
    }

    protected override string FriendlyNamePlural
    {
      get { return StringsScb.CategoricalDataTypes; }
    }

    #endregion

  }
}
