namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	public interface INamespaceConflictChecker
	{
		IEnumerable<INamespaceConflictIssue> CheckConflictingNamespace(string stNamespace);
	}
}
