using System;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
    /// <summary>
    /// A signature as the navigator gets it: its library path is the id (the display name) of the
    /// library project that holds its object, as the library tree knows the libraries.
    /// </summary>
    internal class NavigatorSignature : ISignature
    {
        private readonly ISignature _signature;

        internal NavigatorSignature(ISignature signature)
        {
            _signature = signature;
            IProject project = APEnvironment.Engine.Projects.Projects.FirstOrDefault(p => !p.Primary && APEnvironment.ObjectMgr.ExistsObject(p.Handle, signature.ObjectGuid));
            LibraryPath = project?.Id ?? signature.LibraryPath;
        }

        public string LibraryPath { get; }
        public string Name => _signature.Name;
        public IVariable[] Inputs => _signature.Inputs;
        public IVariable[] All => _signature.All;
        public IVariable this[string stName] => _signature[stName];
        public int Id => _signature.Id;
        public string OrgName => _signature.OrgName;
        public Operator POUType => _signature.POUType;
        public Guid ObjectGuid => _signature.ObjectGuid;
        public Guid ParentObjectGuid => _signature.ParentObjectGuid;
        public bool GetFlag(SignatureFlag flag) => _signature.GetFlag(flag);
        public bool HasAttribute(string stAttribute) => _signature.HasAttribute(stAttribute);
        public string GetAttributeValue(string stAttribute) => _signature.GetAttributeValue(stAttribute);
        public int ParentSignatureId => _signature.ParentSignatureId;
        public IDataLocation FPDataLocation => _signature.FPDataLocation;
    }
}
