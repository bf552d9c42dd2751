// Stand-in for WPF's System.Windows.Input.Mouse: the override cursor is only kept (the stand-in
// window shows no busy cursor).
namespace System.Windows.Input
{
    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}
