/*
 * Builds every text line once in the constructor: the object's name first, then each library with
 * its dependencies below it, indented by depth. PrintPage then draws as many lines as fit on each
 * page and resumes where the last page stopped.
 */
using System.Collections.Generic;
using System.Drawing;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// Prints the libraries of a library manager: one line per library with its namespace and, when
    /// installed, its version; the dependencies indented below.
    /// </summary>
    internal class LibManPrintPainter : IPrintPainter
    {
        private readonly List<string> _lines = new List<string>();
        /// <summary>
        /// The index of the next line to draw; it carries over between PrintPage calls.
        /// </summary>
        private int _nNextLine;

        internal LibManPrintPainter(ILibManObject libMan)
        {
            // With no library manager there are no lines, and the first PrintPage reports no more
            // pages.
            if (libMan == null)
                return;
            _lines.Add(libMan.MetaObject?.Name ?? string.Empty);
            foreach (ILibManItem item in libMan.GetAllLibraries(false))
                AddLines(item, 1, new HashSet<string>(System.StringComparer.OrdinalIgnoreCase));
        }

        private void AddLines(ILibManItem item, int nIndent, HashSet<string> ancestors)
        {
            IManagedLibrary library = Common.GetReferencedLibrary(item, out _);
            // Four spaces per level: 4 for a top-level library, 8 for its dependencies.
            string stLine = new string(' ', 4 * nIndent) + item.Name;
            if (item is IPlaceholderLibManItem && library != null)
                stLine += " = " + library.DisplayName;
            stLine += "    " + Strings.ColumnNamespace + ": " + item.Namespace;
            if (library == null)
                stLine += "    (" + LibraryState.Unavailable + ")";
            _lines.Add(stLine);
            // An unavailable library is not expanded. A library whose name already appears on the
            // current path (ignoring case) is printed but not expanded, so A → B → A prints the
            // second A and stops there.
            if (library == null || !ancestors.Add(item.Name))
                return;
            foreach (ILibManItem dependency in item.GetDependencies())
                AddLines(dependency, nIndent + 1, ancestors);
            // The name is taken off the path after its dependencies, so the same library can still
            // be expanded under a sibling branch.
            ancestors.Remove(item.Name);
        }

        internal int LineCount => _lines.Count;

        public bool PrintPage(Graphics g, Rectangle pageRect, out int nConsumedHeight)
        {
            nConsumedHeight = 0;
            using (Font font = new Font(FontFamily.GenericSansSerif, 8.25f))
            {
                // One line is the measured height of "Ag" plus one pixel.
                int nLineHeight = (int)g.MeasureString("Ag", font).Height + 1;
                int nY = pageRect.Top;
                while (_nNextLine < _lines.Count)
                {
                    // Returning true means more lines remain for another page.
                    if (nY + nLineHeight > pageRect.Bottom)
                        return true;
                    g.DrawString(_lines[_nNextLine++], font, Brushes.Black, pageRect.Left, nY);
                    nY += nLineHeight;
                    nConsumedHeight += nLineHeight;
                }
            }
            // False means every line has been printed.
            return false;
        }
    }
}
