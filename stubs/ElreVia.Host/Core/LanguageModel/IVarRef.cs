// Stand-in for the IDE's reference to a watched variable (expression, address, flags).
using System;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IVarRef
    {
        IExpression WatchExpression { get; }
        IAddressInfo AddressInfo { get; }
        Guid ApplicationGuid { get; }
        bool GetFlag(VarRefFlag flag);
    }
}
