/*
 * Consumer that receives the library manager nodes to show as occurrences.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryFinder
{
	public interface ILibraryFinderConsumer
	{
		void ShowOccurrences(IEnumerable<ILibManNode> nodes);
	}
}
