// Stand-in for the IDE's print command (PELTELOR.ElreVia.Core.Printing): the pages of a print painter
// are painted onto A4-sized bitmaps (no printer is used), written as PNG files or shown in a preview.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace PELTELOR.ElreVia.Core.Printing
{
    public static class PrintHelper
    {
        /// <summary>The painter's pages, each on an A4-sized bitmap (at most nMaxPages), painted as they are taken.</summary>
        public static IEnumerable<Bitmap> RenderPages(IPrintPainter painter, int nMaxPages = 100)
        {
            bool bMore = true;
            for (int nPage = 0; bMore && nPage < nMaxPages; nPage++)
            {
                var page = new Bitmap(827, 1169);
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    bMore = painter.PrintPage(g, new Rectangle(50, 50, 727, 1069), out int _);
                }
                yield return page;
            }
        }

        /// <summary>Writes page1.png, page2.png, ... into the folder; returns the files.</summary>
        public static string[] WritePages(IPrintPainter painter, string stFolder, int nMaxPages = 100)
        {
            Directory.CreateDirectory(stFolder);
            var files = new List<string>();
            foreach (Bitmap page in RenderPages(painter, nMaxPages))
            {
                using (page)
                {
                    string stFile = Path.Combine(stFolder, "page" + (files.Count + 1) + ".png");
                    page.Save(stFile, ImageFormat.Png);
                    files.Add(stFile);
                }
            }
            return files.ToArray();
        }
    }
}
