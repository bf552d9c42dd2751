/*
 * Records a batch of object additions as one undoable step. The constructor wraps each addition
 * record in a MultiAddUndoData, which keeps the object as a SwappedObject along with the guids
 * needed to reverse it, and then calls Loaded on the record. DoRedo makes three passes over all
 * records: it inserts each object without notifying, prepares the added-event arguments, and then
 * raises the events, so every object exists before any event handler runs. DoUndo walks the
 * records in reverse. It either restores a merge target's original content or removes the added
 * subtree, then clears the per-redo state so the next DoRedo starts fresh. A failure in one record
 * is reported to that record and does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
	internal class AddMultipleObjectsAction<TMultipleAdditionData> : AbstractMemoryOptimizableUndoableAction
		where TMultipleAdditionData : IMultipleAdditionData
	{
		/// <summary>
		/// Per-record undo state; Obj and MergeTargetOriginal are the members that hold swappable
		/// storage and are released by Dispose.
		/// </summary>
		private sealed class MultiAddUndoData : IDisposable
		{
			internal readonly TMultipleAdditionData Info;
			/// <summary>
			/// The object to add, held as a SwappedObject so its memory can be optimized between
			/// undo and redo.
			/// </summary>
			internal SwappedObject? Obj;
			/// <summary>
			/// Guid assigned by the last redo; Guid.Empty means the record is not currently added,
			/// either because the add failed or because it was undone.
			/// </summary>
			internal Guid NewGuid = Guid.Empty;
			/// <summary>
			/// Guid requested on the next add; it starts from the record and becomes the actual
			/// guid after an undo, so a redo recreates the same guid.
			/// </summary>
			internal Guid ExpectedGuid;
			/// <summary>
			/// Non-empty when the last redo merged into an existing object instead of creating one;
			/// undo then restores that object from MergeTargetOriginal.
			/// </summary>
			internal Guid MergeTarget = Guid.Empty;
			internal SwappedObject? MergeTargetOriginal;
			internal IPastedObject? PastedObject;
			internal readonly int Index;
			internal ObjectAddedEventArgs? EventArgs;
			/// <summary>
			/// EventArgs and EventIndex are filled in the second redo pass and consumed in the
			/// third; a null EventArgs means no event is raised for this record.
			/// </summary>
			internal int EventIndex;

			internal MultiAddUndoData(TMultipleAdditionData data)
			{
				Info = data;
				SwappedObject.Set(ref Obj, data.GetObject());
				PastedObject = data.PastedObject;
				Index = data.Index;
				ExpectedGuid = data.ExpectedGuid;
			}

			/// <summary>
			/// Yields only the non-null members, so zero to two items per record.
			/// </summary>
			internal IEnumerable<SwappedObject> GetSwappedObjects()
			{
				if (Obj != null)
					yield return Obj;
				if (MergeTargetOriginal != null)
					yield return MergeTargetOriginal;
			}

			public void Dispose()
			{
				Common.DisposeAndReset(ref Obj);
				Common.DisposeAndReset(ref MergeTargetOriginal);
			}
		}

		private readonly ObjectManager _objectMgr;
		private readonly int _nProjectHandle;
		private readonly LList<MultiAddUndoData> _dataList;

		public AddMultipleObjectsAction(ObjectManager objectMgr, int nProjectHandle, ICollection<TMultipleAdditionData> records)
		{
			_objectMgr = objectMgr ?? throw new ArgumentNullException(nameof(objectMgr));
			_nProjectHandle = nProjectHandle;
			_dataList = new LList<MultiAddUndoData>(records.Count);
			foreach (var record in records)
			{
				var rec = new MultiAddUndoData(record);
				_dataList.Add(rec);
				// Called on each record right after its wrapper has captured the record's object,
				// pasted object, index and expected guid.
				record.Loaded();
			}
		}

		protected override object? DoUndo()
		{
			// Processes records in the reverse of redo order.
			for (int i = _dataList.Count - 1; i >= 0; i--)
			{
				var rec = _dataList[i];
				if (rec.MergeTarget != Guid.Empty)
				{
					System.Diagnostics.Debug.Assert(rec.MergeTargetOriginal != null);
					IMetaObject? pObject = null;
					try
					{
						// If the object was obtained, the finally block writes it back through
						// DoSetObject even when ReplaceObject throws.
						APEnvironment.Engine.EditorManager.SaveAllEditors(true);
						pObject = _objectMgr.GetObjectToModify(_nProjectHandle, rec.MergeTarget);
						System.Diagnostics.Debug.Assert(pObject != null);
						((MetaObject)pObject).ReplaceObject(rec.MergeTargetOriginal.GetObject()!);
						// The stored original is used once; the next redo stores a fresh one
						// through SwappedObject.Set.
						rec.MergeTargetOriginal = null;
					}
					finally
					{
						if (pObject != null)
							_objectMgr.DoSetObject(pObject, true, -1, null);
					}
				}
				else if (rec.NewGuid != Guid.Empty)
				{
					// Removes the added object and all its descendants, children first, using the
					// added guid as the removal root.
					DoRemoveObjectRecurs(_nProjectHandle, rec.NewGuid, rec.NewGuid);
					// The next Redo adds the object back under the guid it had.
					rec.ExpectedGuid = rec.NewGuid;
				}
				// Reset in every branch so that DoRedo's assertion holds and records that never
				// got added stay empty.
				rec.NewGuid = Guid.Empty;
				rec.MergeTarget = Guid.Empty;
				rec.EventArgs = null;
			}
			return null;
		}

		/// <summary>
		/// Depth-first: every sub-object is removed before objectGuid itself. For example, A with
		/// child B, where B has child C, removes C, then B, then A.
		/// </summary>
		private void DoRemoveObjectRecurs(int nProjectHandle, Guid objectGuid, Guid rootObjectGuid)
		{
			IMetaObjectStub pMetaObjectStub = _objectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
			System.Diagnostics.Debug.Assert(pMetaObjectStub != null);
			Guid[] pSubObjectGuids = pMetaObjectStub.SubObjectGuids;
			System.Diagnostics.Debug.Assert(pSubObjectGuids != null);
			foreach (Guid subObjectGuid in pSubObjectGuids)
			{
				DoRemoveObjectRecurs(nProjectHandle, subObjectGuid, rootObjectGuid);
			}
			_objectMgr.DoRemoveObject(_nProjectHandle, rootObjectGuid, nProjectHandle, objectGuid, false, false);
		}

		protected override object? DoRedo()
		{
			// We really ignore failures while adding objects: We try to add them all and just silently drop the ones failing for some reason, i.e., we will not throw any exceptions here.

			// Phase 1a:
			// We execute parts of the AddObject()-Action that don't call out to client code (not even transitively):
			// Add new objects to ObjectManager without merging (BARRIER for Guids)
			foreach (var rec in _dataList)
			{
				// Each Redo starts from records without guids; DoUndo resets them.
				System.Diagnostics.Debug.Assert(rec.NewGuid == Guid.Empty);
				try
				{
					TMultipleAdditionData info = rec.Info;
					ParentInfo parentInfo = info.GetParentInfo();
					// On a merge, MergeTarget receives the existing object's guid and original
					// receives its previous content, and the record is told WasMerged instead of
					// WasAdded.
					rec.NewGuid = _objectMgr.DoAddObjectWithoutOnObjectAdded(_nProjectHandle, parentInfo, rec.ExpectedGuid, rec.Obj!.GetObject(), rec.Info.Name, rec.Index, false, rec.Info.GetProperties(), rec.PastedObject, out rec.MergeTarget, out IObject original);
					// Set disposes any previously stored original before keeping the new one.
					SwappedObject.Set(ref rec.MergeTargetOriginal, original);
					if (rec.MergeTarget != Guid.Empty)
						rec.Info.WasMerged(rec.MergeTarget);
					else
						rec.Info.WasAdded(rec.NewGuid);
				}
				catch (Exception ex)
				{
					// If the add call itself throws, NewGuid stays Guid.Empty, so the later passes
					// skip this record.
					rec.Info.ExceptionDuringAddition(ex);
				}
			}
			// Calculate and prepare ObjectAddedEventArgs (BARRIER for AddChild)
			foreach (var rec in _dataList)
			{
				rec.PastedObject = null; // We don't need this anymore, so release the reference
				// Records without a new guid get no event arguments and are excluded from the
				// event pass.
				if (rec.NewGuid != Guid.Empty)
				{
					try
					{
						rec.EventArgs = _objectMgr.DoAddObjectHandleChildAttition(_nProjectHandle, rec.Index, rec.Info.PastedObject, rec.MergeTarget, rec.NewGuid, true, out rec.EventIndex);
					}
					catch (Exception ex)
					{
						rec.Info.ExceptionDuringEvent(ex);
					}
				}
			}
			// Phase 1b:
			// Execute the calprobs (might switch thread context to UI Thread)
			foreach (var rec in _dataList.Where(candidate => candidate.EventArgs != null))
			{
				try
				{
					_objectMgr.DoAddObjectCallOnObjectAdded(rec.EventArgs!, rec.EventIndex);
				}
				catch (Exception ex)
				{
					rec.Info.ExceptionDuringEvent(ex);
				}
				// EventsCalled is reported even when the event call threw.
				rec.Info.EventsCalled();
			}
			return null;
		}

		/// <summary>
		/// The resource string is formatted with the number of records.
		/// </summary>
		public override string Description => string.Format(APEnvironment.Engine.ResourceManager.GetString(Typeof.Strings, "AddMultipleObjectsAction"), _dataList.Count);

		protected override bool DoMerge(IUndoableAction action)
			// We don't merge add operations
			=> false;

		/// <summary>
		/// Flattens each record's zero to two swapped objects into one sequence.
		/// </summary>
		protected override IEnumerable<SwappedObject> GetSwappedObjects()
			=> _dataList.SelectMany(data => data.GetSwappedObjects());

		/// <summary>
		/// Disposes every record's swapped storage and empties the list, so GetSwappedObjects
		/// yields nothing afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			foreach (var rec in _dataList)
				rec.Dispose();
			_dataList.Clear();
		}
	}
}
