// Stand-in for the IDE's data type object (PELTELOR.ElreVia.DUTObject): a TYPE ... END_TYPE
// declaration kept as text.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TextDocument;
using PELTELOR.ElreVia.VarDeclObject;

namespace PELTELOR.ElreVia.DUTObject
{
    [TypeGuid("{B0C940F0-FF4A-4CC2-BA47-6C502F215E0D}")]
    [StorageVersion("3.3.0.0")]
    public class DUT : GenericObject2, IObject, ITextVarDeclObject
    {
        [DefaultSerialization("Declaration")] private string _stDeclaration = string.Empty;

        public IMetaObject MetaObject { get; set; }

        public string Declaration
        {
            get { return _stDeclaration; }
            set { _stDeclaration = value ?? string.Empty; }
        }

        public ITextDocument TextDocument => new Document(this);
        public string GetDeclarationSnippet() => _stDeclaration;
        public Guid Namespace => Guid.Empty;
        public IEmbeddedObject[] EmbeddedObjects => null;
        public IUniqueIdGenerator UniqueIdGenerator => null;
        public bool CheckName(string stName) => !string.IsNullOrEmpty(stName);
        public bool CanRename => true;
        public string GetPositionText(long nPosition) => MetaObject?.Name ?? string.Empty;
        public bool AcceptsParentObject(IObject parentObject) => true;
        public bool AcceptsChildObject(Type childObjectType) => false;
        public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord = false) => null;

        private class Document : ITextDocument
        {
            private readonly DUT _dut;
            public Document(DUT dut) { _dut = dut; }
            public string Text { get => _dut.Declaration; set => _dut.Declaration = value; }
            public void SetUniqueIdGenerator(IUniqueIdGenerator idGenerator) { }
        }
    }
}
