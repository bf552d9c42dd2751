namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// What the import does with an object whose name exists already at the target.
/// </summary>
public enum ConflictResolve
{
    Replace,
    Rename,
    Skip
}
