// Stand-in for the IDE's network variable list object (PELTELOR.ElreVia.GVLObject): a global
// variable list (VAR_GLOBAL text) whose variables are sent (IsSender) or received over a
// network-variable protocol. Its settings (ListIdentifier, Task, Protocol, PacketSize, the library's
// parameters such as Port, ...) are kept by name; Settings reads them as one text
// "Name=Value;Name=Value" and sets the ones named (--set PATH "Settings=ListIdentifier=1;Task=MainTask").
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TextDocument;
using PELTELOR.ElreVia.VarDeclObject;

namespace PELTELOR.ElreVia.GVLObject
{
    [TypeGuid("{3c8e5a17-9b42-4f6d-a0e1-72d94b6c0f35}")]
    [StorageVersion("3.3.0.0")]
    public class NetVarObject : GenericObject2, IGVLObject, ITextVarDeclObject
    {
        [DefaultSerialization("Declaration")] private string _stDeclaration = "VAR_GLOBAL\nEND_VAR\n";
        [DefaultSerialization("Sender")] private bool _bSender = true;
        [DefaultSerialization("Settings")] private NetVarProperties _properties = new NetVarProperties { ["Protocol"] = "UDP" };

        public IMetaObject MetaObject { get; set; }

        public string Declaration
        {
            get { return _stDeclaration; }
            set { _stDeclaration = value ?? string.Empty; }
        }

        public bool IsSender
        {
            get { return _bSender; }
            set { _bSender = value; }
        }

        public INetVarProperties NetVarProperties => _properties;

        public string Settings
        {
            get { return string.Join(";", _properties.Select(p => p.Key + "=" + p.Value)); }
            set
            {
                foreach (string stSetting in (value ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = stSetting.IndexOf('=');
                    if (eq > 0)
                        _properties[stSetting.Substring(0, eq).Trim()] = stSetting.Substring(eq + 1).Trim();
                }
            }
        }

        public Guid ObjectGuid => MetaObject?.ObjectGuid ?? Guid.Empty;

        /// <summary>The variables of the declaration, as the stand-in compiler reads them.</summary>
        public IVariable[] Variables => StandInNetVarLibrary.Variables(_stDeclaration);

        public ITextDocument TextDocument => new Document(this);
        public string GetDeclarationSnippet() => _stDeclaration;
        public Guid Namespace => Guid.Empty;
        public IEmbeddedObject[] EmbeddedObjects => null;
        public IUniqueIdGenerator UniqueIdGenerator => null;
        public bool CheckName(string stName) => !string.IsNullOrEmpty(stName);
        public bool CanRename => true;
        public string GetPositionText(long nPosition) => MetaObject?.Name ?? string.Empty;
        public bool AcceptsParentObject(IObject parentObject) => parentObject != null;
        public bool AcceptsChildObject(Type childObjectType) => false;
        public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord = false) => null;

        private class Document : ITextDocument
        {
            private readonly NetVarObject _list;
            public Document(NetVarObject list) { _list = list; }
            public string Text { get => _list.Declaration; set => _list.Declaration = value; }
            public void SetUniqueIdGenerator(IUniqueIdGenerator idGenerator) { }
        }
    }
}
