/*
 * Orders object guids by the Index of their meta object stubs in one project, as looked up through
 * the object manager, and reverses the order when descending.
 */
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// Orders object guids by the index of their objects under their parent.
	/// </summary>
	internal class IndexComparerForObjectGuids : IComparer<Guid>
	{
		private readonly ObjectManager _objectMgr;
		private readonly int _nProjectHandle;
		private readonly bool _bDescending;

		public IndexComparerForObjectGuids(ObjectManager objectMgr, int nProjectHandle, bool bDescending)
		{
			_objectMgr = objectMgr;
			_nProjectHandle = nProjectHandle;
			_bDescending = bDescending;
		}

		public int Compare(Guid x, Guid y)
		{
			// Both stubs are fetched on every comparison, and an unknown guid throws. For example,
			// indexes 2 and 5 give -1, or 1 when descending.
			int nResult = _objectMgr.GetMetaObjectStub(_nProjectHandle, x).Index.CompareTo(_objectMgr.GetMetaObjectStub(_nProjectHandle, y).Index);
			return _bDescending ? -nResult : nResult;
		}
	}
}
