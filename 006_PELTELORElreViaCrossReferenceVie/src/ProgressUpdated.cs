/*
 * Declares a parameterless void delegate type, named for progress notices, that carries no
 * payload.
 */
namespace PELTELOR.ElreVia.CrossReferenceView
{
    internal delegate void ProgressUpdated();
}
