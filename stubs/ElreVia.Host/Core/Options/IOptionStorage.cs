// Stand-in for the IDE's option storage (the change notification).
namespace PELTELOR.ElreVia.Core.Options
{
    public interface IOptionStorage
    {
        event OptionEventHandler OptionChanged;
        IOptionKey GetRootKey(OptionRoot root);
    }
}
