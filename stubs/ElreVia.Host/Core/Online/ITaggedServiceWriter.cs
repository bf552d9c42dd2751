// Stand-in for the IDE's tagged service writer (PELTELOR.ElreVia.Core.Online): a request frame
// built of tags; declaration only.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface ITaggedServiceWriter : IComplexNodeWriter, IServiceWriter
    {
        /// <summary>Writes the whole frame (header and tags).</summary>
        new void WriteTo(System.IO.BinaryWriter writer);
    }
}
