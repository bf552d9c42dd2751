// Stand-in for the IDE's folder object type: a plain folder of a structured view, registered so
// that the host's --add and the project tree have an object type to add.
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    [TypeGuid("{738bea1e-99bb-4f04-90bb-a7a567e74e3a}")]
    [StorageVersion("3.3.0.0")]
    public class FolderObject : GenericObject2, IFolderObject
    {
        [DefaultSerialization("StructuredViewGuid")]
        [StorageVersion("3.3.0.0")]
        private Guid _structuredViewGuid;

        public Guid StructuredViewGuid { get => _structuredViewGuid; set => _structuredViewGuid = value; }
        public IMetaObject MetaObject { get; set; }
        public Guid Namespace => Guid.Empty;
        public IEmbeddedObject[] EmbeddedObjects => null;
        public IUniqueIdGenerator UniqueIdGenerator => null;
        public bool CanRename => true;

        /// <summary>Any name without dots and outer blanks.</summary>
        public bool CheckName(string stName) => !string.IsNullOrWhiteSpace(stName) && stName.Trim() == stName && stName.IndexOf('.') < 0;

        public string GetPositionText(long nPosition) => string.Empty;
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord = false) => string.Empty;
        public bool AcceptsParentObject(IObject parentObject) => true;
        public bool AcceptsChildObject(Type childObjectType) => true;
        public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;
    }
}
