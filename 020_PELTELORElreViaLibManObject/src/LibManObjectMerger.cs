/*
 * Merges a source library manager object into a target object in another project. It adds a clone
 * of every source library to the target and copies the source's placeholder redirections. Open
 * editors on the target are saved first. The target is then fetched for modification and written
 * back in a finally block, so a merge that throws partway is still stored.
 */
using System;
using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LibManObject
{
	internal class LibManObjectMerger : IObjectMerger
	{
		public void Merge( IObject sourceObject, Int32 nTargetProjectHandle, Guid targetObjectGuid )
		{
			var ieditors = APEnvironment.Engine.EditorManager.GetEditors( nTargetProjectHandle, targetObjectGuid );
			Debug.Assert( ieditors != null );

			// Ensure that changes are saved in editor, if any.
			foreach( var ieditor in ieditors )
			{
				// Saving first puts pending editor edits into the stored object before it is taken
				// for modification.
				ieditor.Save( true );
			}

			IMetaObject imoLibManObject = null;
			try
			{
				imoLibManObject = APEnvironment.ObjectMgr.GetObjectToModify( nTargetProjectHandle, targetObjectGuid );
				Debug.Assert( imoLibManObject != null );

				var libManObject = imoLibManObject.Object as ILibManObject;
				Debug.Assert( libManObject != null );

				var aLM = ( (ILibManObject)sourceObject ).GetAllLibraries( false );
				Debug.Assert( aLM != null );

				foreach( var lm in aLM )
				{
					// Each library is added as a clone obtained through ICloneable, not as the
					// source instance.
					libManObject.Add( (ILibManItem)( (ICloneable)lm ).Clone() );
				}

				var sourceLibManObject5 = sourceObject as ILibManObject5;
				if( sourceLibManObject5 != null )
				{
					var targetLibManObject5 = libManObject as ILibManObject5;
					// Redirections are copied only when both objects implement ILibManObject5 and
					// both have a redirection table. A target entry with the same placeholder name
					// is set to the source's resolution.
					if( targetLibManObject5 != null &&
						sourceLibManObject5.PlaceholderRedirection != null &&
						targetLibManObject5.PlaceholderRedirection != null )
					{
						var targetRedirection = targetLibManObject5.PlaceholderRedirection;
						foreach( var stPlaceholderName in sourceLibManObject5.PlaceholderRedirection.GetRedirectedPlaceholderNames() )
						{
							targetRedirection.SetRedirectedPlaceholderResolution( stPlaceholderName,
								sourceLibManObject5.PlaceholderRedirection.GetRedirectedPlaceholderResolution( stPlaceholderName ) );
						}
					}
				}
			}
			finally
			{
				if( imoLibManObject != null )
				{
					// SetObject runs only if the object was obtained, and it commits whatever was
					// added before any exception.
					APEnvironment.ObjectMgr.SetObject( imoLibManObject, true, null );
				}
			}
		}
	}
}
