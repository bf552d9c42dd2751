/*
 * Declares a parameterless void delegate type whose handlers receive no data.
 */
namespace PELTELOR.ElreVia.CrossReferenceView
{
    internal delegate void Cancelled();
}
