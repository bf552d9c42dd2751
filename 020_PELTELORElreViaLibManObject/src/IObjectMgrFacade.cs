/*
 * Narrows the object manager to the reads the required-library provider makes. These are stubs,
 * objects and existence checks by project handle and guid, owner search by type, and listing by
 * type.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// What the required library provider asks the object manager.
	/// </summary>
	public interface IObjectMgrFacade
	{
		IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);

		IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);

		bool ExistsObject(int nProjectHandle, Guid objectGuid);

		IMetaObjectStub FindOwningObject(int nProjectHandle, Guid guidObjectChild, Type typeToFind);

		/// <summary>
		/// Filters by type beneath the given parent guid.
		/// </summary>
		List<IMetaObjectStub> GetAllMetaObjectStubs(int nProjectHandle, Type typeToFind, Guid guidObjectParent);

		List<IObject> GetAllObjects(int nProjectHandle, Type typeToFind);
	}
}
