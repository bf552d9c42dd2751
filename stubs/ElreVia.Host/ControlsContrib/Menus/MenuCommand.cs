// Stand-in for the IDE's entry of a context menu (PELTELOR.ElreVia.ControlsContrib.Menus).
namespace PELTELOR.ElreVia.ControlsContrib.Menus
{
    public class MenuCommand
    {
        public MenuCommand(string stText)
        {
            Text = stText;
        }

        public string Text { get; set; }
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
    }
}
