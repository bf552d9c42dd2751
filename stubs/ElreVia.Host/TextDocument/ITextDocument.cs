// Stand-in for the IDE's text document (PELTELOR.ElreVia.TextDocument).
namespace PELTELOR.ElreVia.TextDocument
{
    public interface ITextDocument
    {
        string Text { get; set; }
        /// <summary>The generator of the ids of the document's lines (the stand-in keeps no ids).</summary>
        void SetUniqueIdGenerator(Core.Objects.IUniqueIdGenerator idGenerator);
    }
}
