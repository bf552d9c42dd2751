namespace PELTELOR.ElreVia.AutoDeclare
{
  using System;

  /// <summary>
  /// The value object pointing to the first empty item in AutoDeclareSelectionDialog.
  /// </summary>
  public class EmptyAutoDeclareObject : IAutoDeclareObject
  {
    /// <summary>
    /// Represents the blank first entry; its empty text shows as an empty line in the combo box.
    /// </summary>
    public static readonly EmptyAutoDeclareObject Singleton = new EmptyAutoDeclareObject();
    private EmptyAutoDeclareObject()
    {
    }

    public string Name
    {
      get
      {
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
        // Setters ignore values so the blank entry always stays blank.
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
      return string.Empty;
    }

    public override bool Equals(object obj)
    {
      // Type-based equality makes every instance match the singleton.
      return obj is EmptyAutoDeclareObject;
    }

    public override int GetHashCode()
    {
      return typeof(EmptyAutoDeclareObject).GetHashCode();
    }
  }
}
