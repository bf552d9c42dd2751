/*
 * Keeps a library's title and its top-level browser nodes for the library browser, built either
 * from the objects of an open project or from an XML element. Save writes a "Library" element with
 * a Title attribute and one element per node, and the XML constructor reads back the "Node"
 * children of such an element. TryLoad finds that XML in a named entry of the compiled library,
 * which is opened as a zip archive.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Xml;
	using PELTELOR.ElreVia.Core.LanguageModel;

	/// <summary>
	/// The objects of a library for the library browser; saved as XML into compiled libraries
	/// ("__browser_cache__.auxiliary") and read back from there.
	/// </summary>
	internal class LibraryBrowserLibrary
	{
		internal const string AUX_BROWSER_CACHE = "__browser_cache__.auxiliary";

		internal LibraryBrowserLibrary(int nProjectHandle, IPreCompileContext pcc, string stTitle)
		{
			Title = stTitle;
			// Top-level objects are those whose parent guid is empty; nodes below them are built
			// by LibraryBrowserNode.
			var topLevel = APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle)
				.Where(guid => APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid).ParentObjectGuid == Guid.Empty)
				.ToArray();
			Nodes = LibraryBrowserNode.TryCreateBrowserNodeList(null, nProjectHandle, topLevel, pcc).ToList();
		}

		internal LibraryBrowserLibrary(XmlElement element)
		{
			Title = element.GetAttribute("Title");
			// Only child elements named "Node" are read; a missing Title attribute gives an empty
			// string.
			Nodes = element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Node").Select(e => new LibraryBrowserNode(null, e)).ToList();
		}

		internal string Title { get; }

		internal List<LibraryBrowserNode> Nodes { get; }

		internal void RemoveHiddenObjects()
		{
			// Hidden nodes are collected first and removed afterwards, because removing from Nodes
			// while iterating over it would throw; only top-level nodes that end up in the list
			// are removed here.
			var hidden = new List<LibraryBrowserNode>();
			foreach (LibraryBrowserNode node in Nodes)
				node.MarkHiddenNodeForDeletion(hidden);
			Nodes.RemoveAll(hidden.Contains);
		}

		internal void Save(XmlWriter writer)
		{
			writer.WriteStartElement("Library");
			// A null title is written as an empty string.
			writer.WriteAttributeString("Title", Title ?? string.Empty);
			foreach (LibraryBrowserNode node in Nodes)
				node.Save(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the browser cache of a compiled library, or returns null if it has none.
		/// </summary>
		internal static LibraryBrowserLibrary TryLoad(string stCompiledLibraryPath)
		{
			// Any failure, such as a missing file, a file that is not a zip archive or malformed
			// XML, yields null just like a missing entry.
			try
			{
				using (ZipArchive zip = ZipFile.OpenRead(stCompiledLibraryPath))
				{
					ZipArchiveEntry entry = zip.GetEntry(AUX_BROWSER_CACHE);
					if (entry == null)
						return null;
					// With no resolver, external resources referenced by the XML are not loaded.
					var document = new XmlDocument { XmlResolver = null };
					using (Stream stream = entry.Open())
						document.Load(stream);
					return new LibraryBrowserLibrary(document.DocumentElement);
				}
			}
			catch
			{
				return null;
			}
		}
	}
}
