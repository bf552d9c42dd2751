// Stand-in for the IDE's option editor, version 2: a page can hide itself.
namespace PELTELOR.ElreVia.Core.Options
{
    public interface IOptionEditor2 : IOptionEditor
    {
        bool IsVisible();
    }
}
