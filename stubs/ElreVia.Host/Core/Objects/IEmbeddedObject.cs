// Stand-in for the IDE's embedded-object interface (PELTELOR.ElreVia.Core.Objects).
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IEmbeddedObject
    {
        string GetPositionText(long nPosition);

        string GetContentString(ref long nPosition, ref int nLength, bool bWord);
    }
}
