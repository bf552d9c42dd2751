namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Type of a module slot.
    /// </summary>
    public enum ESlotType { }
}
