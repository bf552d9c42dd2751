namespace PELTELOR.ElreVia.AutoDeclare
{
  using System;

  /// <summary>
  /// The value object pointing to the "create new object" item in AutoDeclareSelectionDialog.
  /// </summary>
  public class CreateAutoDeclareObject : IAutoDeclareObject
  {
    /// <summary>
    /// A single shared instance; equality is by type, so any instance matches it.
    /// </summary>
    public static readonly CreateAutoDeclareObject Singleton = new CreateAutoDeclareObject();
    private CreateAutoDeclareObject()
    {
    }

    public string Name
    {
      get
      {
        // Name and ObjectGuid are fixed; setters ignore values so this entry cannot be turned into
        // a real object.
        return string.Empty;
      }

      set
      {
      }
    }

    public Guid ObjectGuid
    {
      get
      {
        return System.Guid.Empty;
      }

      set
      {
      }
    }

    /// <summary>
    /// To be displayed in the combo box of the Initialize Variable dialog.
    /// </summary>
    public override string ToString()
    {
      return Strings.CreateObject;
    }

    public override bool Equals(object obj)
    {
      // All instances are equal, matching the type-based hash code.
      return obj is CreateAutoDeclareObject;
    }

    public override int GetHashCode()
    {
      return typeof(CreateAutoDeclareObject).GetHashCode();
    }
  }
}
