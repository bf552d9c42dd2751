// Stand-in for the IDE's project archive: a zip file with the project (saved as it is now) and the
// items that the registered archive categories (IProjectArchiveCategory) save for it, e.g. the
// libraries of the library manager. Extracting writes the project file into a folder and hands
// every item back to its category; the categories then finish their items.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ProjectArchive
{
    public static class ProjectArchive
    {
        public const string FileExtension = "projectarchive";

        private const string ITEMS_ENTRY = "items.xml";
        private const string PROJECT_FOLDER = "project/";

        /// <summary>Every registered archive category.</summary>
        public static IProjectArchiveCategory[] Categories
            => Core.ComponentModel.ComponentModel.Singleton.ResolveAll(typeof(IProjectArchiveCategory), false, true).Cast<IProjectArchiveCategory>().ToArray();

        /// <summary>Saves the project and the items of the categories (an item a category does not
        /// select by default is left out) into the archive; returns the texts of the items that ask
        /// for the user's attention.</summary>
        public static string[] Save(IProject project, string stArchivePath, IEnumerable<IProjectArchiveCategory> categories)
        {
            var objectManager = (IObjectManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);
            var attention = new List<string>();
            string stProjectCopy = Path.GetTempFileName();
            string stTemp = stArchivePath + ".saving";
            try
            {
                objectManager.SaveProject(project.Handle, stProjectCopy);
                using (ZipArchive zip = ZipFile.Open(stTemp, ZipArchiveMode.Create))
                {
                    zip.CreateEntryFromFile(stProjectCopy, PROJECT_FOLDER + Path.GetFileName(project.Path));
                    var items = new XElement("Items");
                    foreach (IProjectArchiveCategory category in categories)
                    {
                        foreach (string stId in category.GetArchiveItemIds(project.Handle) ?? Enumerable.Empty<string>())
                        {
                            var category4 = category as IProjectArchiveCategory4;
                            if (category4 != null && !category4.IsArchiveItemSelectedByDefault(stId, true))
                                continue;
                            string stEntry = "items/" + items.Elements().Count();
                            using (Stream stream = zip.CreateEntry(stEntry).Open())
                                category.SaveArchiveItem(project.Handle, stId, stream);
                            items.Add(new XElement("Item", new XAttribute("Category", category.GetType().FullName), new XAttribute("Id", stId), new XAttribute("Entry", stEntry)));
                            string stAttention = category4?.GetRequiredUserAttention(stId, true, true);
                            if (!string.IsNullOrEmpty(stAttention))
                                attention.Add(stAttention);
                        }
                    }
                    using (Stream stream = zip.CreateEntry(ITEMS_ENTRY).Open())
                        items.Save(stream);
                }
                if (File.Exists(stArchivePath))
                    File.Delete(stArchivePath);
                File.Move(stTemp, stArchivePath);
            }
            finally
            {
                File.Delete(stProjectCopy);
                if (File.Exists(stTemp))
                    File.Delete(stTemp);
            }
            return attention.ToArray();
        }

        /// <summary>Writes the project file of the archive into the folder and hands each item to its
        /// category (until one says to stop); returns the path of the project file.</summary>
        public static string Extract(string stArchivePath, string stFolder, IExtractProjectArchiveNotifyHandler notifyHandler)
        {
            using (ZipArchive zip = ZipFile.OpenRead(stArchivePath))
            {
                ZipArchiveEntry projectEntry = zip.Entries.FirstOrDefault(e => e.FullName.StartsWith(PROJECT_FOLDER, StringComparison.Ordinal))
                    ?? throw new InvalidDataException(stArchivePath + " is no project archive.");
                Directory.CreateDirectory(stFolder);
                string stProjectPath = Path.Combine(stFolder, projectEntry.Name);
                projectEntry.ExtractToFile(stProjectPath, true);
                XElement items;
                using (Stream stream = zip.GetEntry(ITEMS_ENTRY).Open())
                    items = XElement.Load(stream);
                IProjectArchiveCategory[] categories = Categories;
                var extracted = new Dictionary<IProjectArchiveCategory, List<string>>();
                foreach (XElement item in items.Elements("Item"))
                {
                    IProjectArchiveCategory category = categories.FirstOrDefault(c => c.GetType().FullName == (string)item.Attribute("Category"));
                    if (category == null)
                        continue;
                    string stId = (string)item.Attribute("Id");
                    var data = new MemoryStream();
                    using (Stream stream = zip.GetEntry((string)item.Attribute("Entry")).Open())
                        stream.CopyTo(data);
                    data.Position = 0;
                    if (!extracted.ContainsKey(category))
                        extracted[category] = new List<string>();
                    extracted[category].Add(stId);
                    if (!category.ExtractArchiveItem(stProjectPath, stId, data, notifyHandler))
                        break;
                }
                foreach (KeyValuePair<IProjectArchiveCategory, List<string>> pair in extracted)
                    pair.Key.FinishArchiveItems(stProjectPath, pair.Value.ToArray());
                return stProjectPath;
            }
        }
    }
}
