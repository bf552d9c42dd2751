// Stand-in for the IDE's member accessor delegates of stored objects (PELTELOR.ElreVia.Core.Objects).
namespace PELTELOR.ElreVia.Core.Objects
{
    public delegate object GetterDelegate(object target);

    public delegate void SetterDelegate(object target, object value);
}
