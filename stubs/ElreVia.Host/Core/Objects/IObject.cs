// Stand-in for the IDE's object interface (PELTELOR.ElreVia.Core.Objects): what every object
// stored in a project offers to the object manager.
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IObject : IArchivable, ICloneable
    {
        /// <summary>Set by the object manager when it hands the object out.</summary>
        IMetaObject MetaObject { get; set; }

        Guid Namespace { get; }

        IEmbeddedObject[] EmbeddedObjects { get; }

        IUniqueIdGenerator UniqueIdGenerator { get; }

        bool CheckName(string stName);

        bool CanRename { get; }

        string GetPositionText(long nPosition);

        bool AcceptsParentObject(IObject parentObject);

        bool AcceptsChildObject(Type childObjectType);

        int CheckRelationships(IObject parentObject, IObject[] childObjects);

        /// <summary>The text at a position (the word there when bWord); position and length may be moved to it.</summary>
        string GetContentString(ref long nPosition, ref int nLength, bool bWord = false);
    }
}
