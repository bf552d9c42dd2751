// Stand-in for the IDE's location of a code position, versions 2 and 3 (PELTELOR.ElreVia.Core.LanguageModel):
// with the source position, the instance paths and the application; declaration only.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IDataLocationInformation2 : IDataLocationInformation
    {
        /// <summary>False when the instance path is still being worked out.</summary>
        bool InstancePathAvailableImmediate { get; }
    }

    public interface IDataLocationInformation3 : IDataLocationInformation2
    {
        Guid ApplicationGuid { get; }
    }
}
