// Stand-in for the IDE's event data of a changed, inserted or deleted signature
// (PELTELOR.ElreVia.Core.LanguageModel).
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public class SignatureChangedEventArgs : EventArgs
    {
        public SignatureChangedEventArgs(Guid applicationGuid, Guid objectGuid)
        {
            ApplicationGuid = applicationGuid;
            ObjectGuid = objectGuid;
        }

        /// <summary>The application of the signature; Guid.Empty: all applications.</summary>
        public Guid ApplicationGuid { get; }
        public Guid ObjectGuid { get; }
    }

    public delegate void SignatureChangedEventHandler(object sender, SignatureChangedEventArgs e);
}
