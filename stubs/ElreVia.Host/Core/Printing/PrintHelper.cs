// Stand-in for the IDE's print command (PELTELOR.ElreVia.Core.Printing): the pages of a print painter
// are painted onto A4-sized bitmaps (no printer is used) and written as PNG files.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;

namespace PELTELOR.ElreVia.Core.Printing
{
    public static class PrintHelper
    {
        /// <summary>Writes page1.png, page2.png, ... into the folder; returns the files.</summary>
        public static string[] WritePages(IPrintPainter painter, string stFolder, int nMaxPages = 100)
        {
            Directory.CreateDirectory(stFolder);
            var files = new List<string>();
            bool bMore = true;
            while (bMore && files.Count < nMaxPages)
            {
                using (var page = new Bitmap(827, 1169))
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    bMore = painter.PrintPage(g, new Rectangle(50, 50, 727, 1069), out int _);
                    string stFile = Path.Combine(stFolder, "page" + (files.Count + 1) + ".png");
                    page.Save(stFile, ImageFormat.Png);
                    files.Add(stFile);
                }
            }
            return files.ToArray();
        }

        /// <summary>A document that prints the painter's pages (for a print preview or a printer).</summary>
        public static PrintDocument CreateDocument(IPrintPainter painter)
        {
            var document = new PrintDocument();
            document.PrintPage += (s, e) => e.HasMorePages = painter.PrintPage(e.Graphics, e.MarginBounds, out int _);
            return document;
        }
    }
}
