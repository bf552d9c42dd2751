// Stand-in for the IDE's stack class (PELTELOR.ElreVia.Utilities): a Stack<T> under the IDE's name.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Utilities
{
    public class LStack<T> : Stack<T>
    {
    }
}
