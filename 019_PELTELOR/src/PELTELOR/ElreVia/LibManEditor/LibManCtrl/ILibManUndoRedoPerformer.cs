/*
 * Item operations addressed by item id: delete, add a managed or placeholder library, and change
 * namespace, extended attributes or default resolution. It also exposes the view listener it works
 * with.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
	internal interface ILibManUndoRedoPerformer
	{
		ILibManViewListener ViewListener { get; }

		/// <summary>
		/// Returns an ILibManItem for the given id.
		/// </summary>
		ILibManItem DoDelete(long nItemId);

		long DoAddManagedLibrary(
			long nItemId,
			string stName,
			string stNamespace,
			ExtendedLibManItemAttributes attributes,
			IDictionary<string, IExpression> parameterValues,
			bool replaceByPlaceholderIfPossible);

		long DoAddPlaceholderLibrary(
			long nItemId,
			string stPlaceholderName,
			string stDefaultResolution,
			Guid resolverGuid,
			string stNamespace,
			ExtendedLibManItemAttributes attributes);

		string DoChangeNamespace(
			long nItemId,
			string stNamespace);

		/// <summary>
		/// Besides applying the new attributes, fills oldAttributes as an out value.
		/// </summary>
		void DoChangeExtendedAttributes(
			long nItemId,
			ExtendedLibManItemAttributes attributes,
			out ExtendedLibManItemAttributes oldAttributes);

		string DoChangeDefaultResolution(
			long nItemId,
			string stDefaultResolution);
	}
}
