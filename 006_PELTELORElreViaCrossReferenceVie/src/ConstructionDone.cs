/*
 * Declares a parameterless void delegate type whose handlers take no arguments and return nothing.
 */
namespace PELTELOR.ElreVia.CrossReferenceView
{
    internal delegate void ConstructionDone();
}
