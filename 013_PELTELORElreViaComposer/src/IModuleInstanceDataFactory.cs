using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Composer
{
	/// <summary>
	/// Interface to create an OO element from a persistent representation Path and data id into a <see cref="IInstanceData">device instance data</see> to the extension manager
	/// </summary>
	[ReleasedInterface]
	public interface IModuleInstanceDataFactory
	{
		/// <summary>
		/// Component ID.
		/// </summary>
		string DataId { get; }

		/// <summary>
		/// Regular function to read instance data from storage
		/// </summary>
		/// <param name="def">Factory for module data elements</param>
		/// <returns></returns>
		IModuleDataElem CreateElem(IModuleDataElemFactory def);
		/// <summary>
		/// Regular function to get a <see cref="IInstanceData">device instance data</see> object from a valid instance path into a device and a persistent data representation that was loaded from file.
		/// </summary>
		/// <param name="bIsToModify">indicates if the data will be modified or only read</param>
		/// <example>A handy implementation might return a clone of the instance data if bIsToModify is false.</example>
		IInstanceData Create(IModuleDataElemFactory def, IModuleDataElem e, bool bIsToModify);
	}

	/// <summary>
	/// Interface to create an OO element from a persistent representation Path and data id into a <see cref="IInstanceData">device instance data</see> to the extension manager
	/// </summary>
	[ReleasedInterface]
	public interface IModuleInstanceDataFactory2 : IModuleInstanceDataFactory
	{
		/// <summary>
		/// Implement this method to collect text from data objects.
		/// </summary>
		IDictionary<Guid, SearchableTextBlock[]> GetSearchableTextBlocks(IInstanceData data, IModuleInstanceObject mio);
	}
}
