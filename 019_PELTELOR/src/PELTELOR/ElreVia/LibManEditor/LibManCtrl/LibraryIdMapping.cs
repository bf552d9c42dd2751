using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// Maps the ids that positions outside the editor use (static ids) to the ids of the tree
    /// (unique ids). The items of the stand-in library manager keep their ids, so both are the same.
    /// </summary>
    internal class LibraryIdMapping
    {
        internal LibraryIdMapping(ILibManObject9 libMan)
        {
        }

        internal long GetStaticIdByUniqueId(long nUniqueId) => nUniqueId;

        internal long GetUniqueIdByStaticId(long nStaticId) => nStaticId;
    }
}
