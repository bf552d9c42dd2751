namespace PELTELOR.ElreVia.CompatibilityRoot
{
    /// <summary>
    /// The SFC attribute object that APEnvironment.CreateSFCAttribute hands out; no member is called.
    /// </summary>
    public interface ISFCObjectDummy
    {
    }
}
