/*
 * Finds the libraries a LibManObject needs that are not installed and returns them as download
 * items. The public entry point gathers the object's own libraries, inherited placeholder
 * libraries and device-resolved items, then hands them to a private recursive walk. For each item,
 * the walk loads it, works out its effective managed library and display name, and records it if
 * it is not installed and its display name parses. It then descends into the item's dependencies.
 * One resolution context, one recursion guard, one result dictionary keyed by display name and one
 * set of unresolvable placeholders are shared by the whole walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.LibManObject
{
	internal class LibManMissingLibraries
	{
		public static IEnumerable<ILibraryDownloadItem> CollectUnavailableLibraries( LibManObject self )
		{
			var unavailableLibraries = new LDictionary<String, ILibraryDownloadItem>();
			var unresolvedPlaceholderLibManItems = new LHashSet<IPlaceholderLibManItem>();
			// The same context is used for loading, resolving and dependency lookup at every level
			// of the walk.
			var ctx = APEnvironment.LibraryLoader.CreateResolutionContext();
			var endlessRecursionAvoider = new EndlessRecursionAvoider();

			var libraries = self.GetAllLibraries( false );
			var conditionalLibraries = self.GetAllInheritedPoolPlaceholderLibraries( true );
			var deviceResolvedLibraries = self.GetAllDeviceResolvedItems( ctx );
			// LINQ Union drops items that compare equal, so an item found in more than one of the
			// three sources is passed in once.
			var allLibraries = libraries.Union( conditionalLibraries ).Union( deviceResolvedLibraries );

			CollectUnavailableLibraries(
				self,
				ctx,
				allLibraries,
				unavailableLibraries,
				unresolvedPlaceholderLibManItems,
				endlessRecursionAvoider );
			// The dictionary is keyed by display name, so each display name yields at most one
			// download item.
			return unavailableLibraries.Values;
		}

		private static void CollectUnavailableLibraries(
			LibManObject self,
			ILibraryResolutionContext ctx,
			IEnumerable<ILibManItem> items,
			LDictionary<String, ILibraryDownloadItem> unavailableLibraries,
			LHashSet<IPlaceholderLibManItem> unresolvedPlaceholderLibManItems,
			EndlessRecursionAvoider endlessRecursionAvoider )
		{
			// A null item list, such as a null dependency result, ends this branch of the walk.
			if( items == null )
			{
				return;
			}
			foreach( var item in items )
			{
				// Items the recursion guard reports as visited are skipped, as are items whose
				// Name is already a key in the result.
				if(
					endlessRecursionAvoider.IsAlreadyVisited( item ) ||
					unavailableLibraries.ContainsKey( item.Name ) )
				{
					continue;
				}
				var placeholderLibManItem = item as IPlaceholderLibManItem;
				if(
					placeholderLibManItem != null &&
					unresolvedPlaceholderLibManItems.Contains( placeholderLibManItem ) )
				{
					// A placeholder that earlier produced no display name is not loaded, reported
					// or walked again.
					continue;
				}
				// The item is loaded with the shared context before its managed library and
				// display name are read.
				item.TryLoad( ctx );
				var managedLibrary = GetEffectiveManagedLibrary( ctx, item );
				string stDisplayName = GetLibraryDisplayName( item, managedLibrary );
				if( stDisplayName == null &&
					placeholderLibManItem != null )
				{
					unresolvedPlaceholderLibManItems.Add( placeholderLibManItem );
				}
				// An item is reported only if it is not installed and its display name parses into
				// title, version and company. Its dependencies are walked below either way.
				if( !IsInstalled( item, managedLibrary ) &&
					!String.IsNullOrEmpty( stDisplayName ) &&
					InternalDisplayNameParser.ParseDisplayName( stDisplayName, out var stTitle, out var version, out var stCompany ) )
				{
					AddUnavailableLibrary( stDisplayName, stTitle, version, stCompany, unavailableLibraries );
				}
				var dependencies = item.GetDependencies( ctx );
				CollectUnavailableLibraries(
					self,
					ctx,
					dependencies,
					unavailableLibraries,
					unresolvedPlaceholderLibManItems,
					endlessRecursionAvoider );
			}
		}

		private static void AddUnavailableLibrary(
			String stDisplayName,
			String stTitle,
			ILibraryVersion version,
			String stCompany,
			LDictionary<String, ILibraryDownloadItem> unavailableLibraries )
		{
			var libraryDownloadItem = APEnvironment.CreateLibraryDownloadItem();
			libraryDownloadItem.Title = stTitle;
			libraryDownloadItem.Company = stCompany;
			libraryDownloadItem.Version = version.ToString();
			// The indexer overwrites, so a later item with the same display name replaces the
			// earlier download item.
			unavailableLibraries[stDisplayName] = libraryDownloadItem;
		}

		private static IManagedLibrary GetEffectiveManagedLibrary(
			ILibraryResolutionContext ctx,
			ILibManItem lmi )
		{
			// IManagedLibManItem2 is checked first and resolves through the context. Then
			// IManagedLibManItem returns its stored library and a placeholder returns its
			// effective resolution. Any other item yields null.
			IManagedLibrary managedLibrary = null;
			var managedLibManItem2 = lmi as IManagedLibManItem2;
			if( managedLibManItem2 == null )
			{
				var managedLibManItem = lmi as IManagedLibManItem;
				if( managedLibManItem == null )
				{
					var placeholderLibManItem = lmi as IPlaceholderLibManItem;
					if( placeholderLibManItem != null )
					{
						managedLibrary = placeholderLibManItem.EffectiveResolution;
					}
				}
				else
				{
					managedLibrary = managedLibManItem.ManagedLibrary;
				}
			}
			else
			{
				managedLibrary = managedLibManItem2.GetManagedLibrary( ctx );
			}
			return managedLibrary;
		}

		private static String GetLibraryDisplayName(
			ILibManItem lmi,
			IManagedLibrary managedLibrary )
		{
			if( managedLibrary != null )
			{
				return managedLibrary.DisplayName;
			}
			if( lmi is IManagedLibManItem )
			{
				return ( (IManagedLibManItem)lmi ).Name;
			}
			if( lmi is IPlaceholderLibManItem )
			{
				// A placeholder's name is the trimmed text after the first '=' in its string form.
				// For example, "P = abc " gives "abc", while text with no '=' or ending in '='
				// gives null.
				var stText = lmi.ToString();
				var iPos = stText.IndexOf( '=' );
				if( iPos < 0 || iPos + 1 >= stText.Length )
				{
					return null;
				}
				var stLibraryDisplayName = stText.Substring( iPos + 1 ).Trim();
				// Returning only a name that parses means the parse in the caller also succeeds
				// for placeholder names.
				if( !InternalDisplayNameParser.ParseDisplayName( stLibraryDisplayName, out _, out _, out _ ) )
				{
					return null;
				}
				return stLibraryDisplayName;
			}
			return null;
		}

		private static Boolean IsInstalled(
			ILibManItem lmi,
			IManagedLibrary managedLibrary )
		{
			// A library that supports verification and fails it counts as installed here, so it is
			// not reported. Otherwise, an item counts as installed when it has a file reference.
			var managedLibrary6 = managedLibrary as IManagedLibrary6;
			if( managedLibrary6 != null &&
				managedLibrary6.SupportsVerification &&
				!managedLibrary6.IsVerified() )
			{
				return true;
			}
			return lmi.FileReference != null;
		}
	}
}
