namespace PELTELOR.ElreVia.AutoDeclare
{
  using System;

  /// <summary>
  /// The value object used in the AutoDeclareSelectionDialog.
  /// </summary>
  public class ExistingAutoDeclareObject : IAutoDeclareObject
  {
    private Guid _objectGuid;

    public ExistingAutoDeclareObject(Guid objectGuid, string stName)
    {
      this._objectGuid = objectGuid;
      this.Name = stName;
    }

    public Guid ObjectGuid
    {
      get
      {
        return _objectGuid;
      }

      set
      {
        _objectGuid = value;
      }
    }

    public string Name
    {
      get;
      set;
    }

    /// <summary>
    /// To be displayed in the combo box of the Initialize Variable dialog.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// Identity is the object Guid only; two entries with different names but the same Guid are
    /// equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      return obj is ExistingAutoDeclareObject && _objectGuid == ((ExistingAutoDeclareObject)obj)._objectGuid;
    }

    /// <summary>
    /// Hashes the Guid, consistent with Equals; changing ObjectGuid while stored in a hashed
    /// collection would lose the entry.
    /// </summary>
    public override int GetHashCode()
    {
      return _objectGuid.GetHashCode();
    }
  }
}
