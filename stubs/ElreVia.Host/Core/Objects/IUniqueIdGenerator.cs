// Stand-in for the IDE's id generator interface of objects (PELTELOR.ElreVia.Core.Objects).
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IUniqueIdGenerator
    {
        void Reset();
        long GetNext(bool bMarkAsUsed);
        void Use(long nId);
        bool IsUsed(long nId);
        void RestoreFromString(string st);
        string StoreToString();
    }
}
