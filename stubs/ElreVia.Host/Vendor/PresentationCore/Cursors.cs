// Stand-in for WPF's System.Windows.Input.Cursors: the cursors the parts set.
namespace System.Windows.Input
{
    public static class Cursors
    {
        public static Cursor AppStarting { get; } = new Cursor("AppStarting");
    }
}
