// Stand-in for WPF's System.Windows.Input.Cursor (PresentationCore is not on Mono): a named cursor.
namespace System.Windows.Input
{
    public sealed class Cursor
    {
        internal Cursor(string name) { Name = name; }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
