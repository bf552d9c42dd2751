// Stand-in for the IDE's engine: refreshing the language model of an object.
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core
{
    public partial class Engine
    {
        public void UpdateLanguageModel(int nProjectHandle, Guid objectGuid)
        {
            var model = ComponentModel.ComponentModel.Singleton;
            var objectMgr = (IObjectManager)model.Resolve(typeof(IObjectManager), true, false);
            if (!objectMgr.ExistsObject(nProjectHandle, objectGuid))
                return;
            if (objectMgr.GetObjectToRead(nProjectHandle, objectGuid).Object is ILanguageModelProvider provider)
                ((ILanguageModelManager)model.Resolve(typeof(ILanguageModelManager), true, false)).PutLanguageModel(provider, true);
        }
    }
}
