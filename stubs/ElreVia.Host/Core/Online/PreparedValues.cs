// Stand-in for the IDE's special prepared values (unforce markers).
namespace PELTELOR.ElreVia.Core.Online
{
    public static class PreparedValues
    {
        public static readonly object Unforce = new object();
        public static readonly object UnforceAndRestore = new object();
    }
}
