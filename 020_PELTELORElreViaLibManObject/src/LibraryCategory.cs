/*
 * Reads library categories from an XML file into immutable objects with an id, a default name and
 * a parent id. Read builds one object per usable "Category" element, and ToString returns the
 * default name.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;

	/// <summary>
	/// A library category read from a LibraryCategories.xml of a repository
	/// (&lt;Category Id="..." Name="..." ParentId="..."/&gt; elements).
	/// </summary>
	internal class LibraryCategory : ILibraryCategory
	{
		internal LibraryCategory(Guid id, string stDefaultName, Guid parentCategoryId)
		{
			Id = id;
			DefaultName = stDefaultName;
			ParentCategoryId = parentCategoryId;
		}

		public Guid Id { get; }

		public string DefaultName { get; }

		public Guid ParentCategoryId { get; }

		internal static IEnumerable<LibraryCategory> Read(string stPath)
		{
			var result = new List<LibraryCategory>();
			// A missing file gives an empty list; a file that cannot be loaded as XML throws.
			if (!File.Exists(stPath))
				return result;
			var document = new XmlDocument { XmlResolver = null };
			document.Load(stPath);
			foreach (XmlElement element in document.GetElementsByTagName("Category"))
			{
				// Elements without a parseable Id are skipped.
				if (!Guid.TryParse(element.GetAttribute("Id"), out Guid id))
					continue;
				// A missing or invalid ParentId leaves Guid.Empty; a missing Name gives an empty
				// string.
				Guid.TryParse(element.GetAttribute("ParentId"), out Guid parentId);
				result.Add(new LibraryCategory(id, element.GetAttribute("Name"), parentId));
			}
			return result;
		}

		public override string ToString()
		{
			return DefaultName;
		}
	}
}
