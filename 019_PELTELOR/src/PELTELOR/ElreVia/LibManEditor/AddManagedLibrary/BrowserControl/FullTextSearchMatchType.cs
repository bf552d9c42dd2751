/*
 * Three kinds of full-text search match, declared as Comment, Partial, Exact.
 */
namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
	enum FullTextSearchMatchType
	{
		Comment,
		Partial,
		Exact
	}
}
