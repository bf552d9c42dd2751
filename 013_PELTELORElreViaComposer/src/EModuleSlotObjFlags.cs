namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Flags of a slot object.
    /// </summary>
    public enum EModuleSlotObjFlags { }
}
