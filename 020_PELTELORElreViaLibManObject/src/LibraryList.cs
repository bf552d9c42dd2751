using System;
using System.Collections;
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Represents a collection of external libraries 
	/// </summary>
	[TypeGuid("{072E50AF-DEB7-4f75-8459-531A685203C1}")]
	[StorageVersion("3.3.0.0")]
	public class LibraryList : ArrayList, ICloneable
	{
		/// <summary>
		/// Add a library object to this collection.
		/// </summary>
		/// <param name="library">The library to add.</param>
		public int Add(ILibraryObject library)
		{
			// These typed overloads sit beside ArrayList's own Add and Insert, which still accept
			// any object.
			return base.Add(library);
		}

		/// <summary>
		/// Inserts a library at the given index.
		/// </summary>
		/// <param name="library">The library to insert.</param>
		public void Insert(int nIndex, ILibraryObject library)
		{
			base.Insert(nIndex, library);
		}

		/// <summary>
		/// Removes the entry at the given index.
		/// </summary>
		/// <param name="iIndex">The index to remove.</param>
		public override void RemoveAt(int iIndex) 
		{
			base.RemoveAt(iIndex);
		}

		/// <summary>
		/// Gets the library at the given index.
		/// </summary>
		/// <returns>The library at the index <paramref name="nIndex"/>.</returns>
		public ILibraryObject Library(int nIndex)
		{
			// Throws InvalidCastException if an element that is not an ILibraryObject was added
			// through the untyped ArrayList members.
			return (ILibraryObject)this[ nIndex ];
		}

		/// <summary>
		/// Return an array of the libraries contained in this collection.
		/// </summary>
		public ILibraryObject[] Libraries
		{
			get
			{
				ILibraryObject[] libraries = new ILibraryObject[base.Count];
				// CopyTo throws if any element is not an ILibraryObject.
				base.CopyTo(libraries, 0);
				return libraries;
			}
		}

		/// <summary>
		/// Deep copy of this object.
		/// </summary>
		/// <returns>Clone of this object.</returns>
		public override object Clone()
		{
			LibraryList clone = new LibraryList();
			
			for (int i = 0; i < this.Count; i++)
			{
				// Each element is cloned through GenericObject, so every entry must derive from
				// GenericObject or this cast throws.
				clone.Add(((GenericObject)this[i]).Clone());
			}

			return clone;
		}

		/// <summary>
		/// Sets the project converter for each library object in the array.
		/// </summary>
		public IProjectConverter ProjectConverter 
		{ 
			set
			{ 
				// An element that is not an ILibraryObject becomes null after the 'as' cast and
				// throws NullReferenceException here.
				for ( int i = 0; i < this.Count; i++)
				{
					(this[i] as ILibraryObject).ProjectConverter = value;
				}
			}
		}
	}
}
