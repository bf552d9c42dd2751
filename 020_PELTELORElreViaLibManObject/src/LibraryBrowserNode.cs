using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A node in a library browser tree.
	/// </summary>
	internal class LibraryBrowserNode : ILibraryBrowserNode2
	{
		/// <summary>
		/// Keeps only the signature visibility bits that later decide whether a node is removed
		/// from the tree; stays zero when there is no signature.
		/// </summary>
		private readonly SignatureFlag _eVisibilitySignatureFlag;

		/// <summary>
		/// Returns the node's parent node.
		/// </summary>
		public ILibraryBrowserNode Parent
		{
			get;
		}

		/// <summary>
		/// Returns the node's name.
		/// </summary>
		public String Name
		{
			get;
		}

		/// <summary>
		/// Returns the GUID that identifies the node's object type.
		/// </summary>
		public Guid TypeGuid
		{
			get;
		}

		/// <summary>
		/// Returns the optional embedded type GUIDs.
		/// </summary>
		public Guid[] EmbeddedTypeGuids
		{
			get;
		}

		/// <summary>
		/// Flags that the node provides a language model.
		/// </summary>
		public Boolean ProvidesLanguageModel
		{
			get;
		}

		/// <summary>
		/// Returns true, if the node is hidden.
		/// </summary>
		public Boolean IsHidden
		{
			get;
		}

		/// <summary>
		/// Returns true, if the object this node represents is excluded from build.
		/// </summary>
		public Boolean IsExcludedFromBuild
		{
			get;
		}

		/// <summary>
		/// Returns the node's object GUID.
		/// </summary>
		public Guid ObjectGuid
		{
			get;
		}

		/// <summary>
		/// Returns the node's comment.
		/// </summary>
		public String Comment
		{
			get;
			private set;
		}

		/// <summary>
		/// Returns a list of sub nodes.
		/// </summary>
		public LibraryBrowserNode[] Nodes
		{
			get; private set;
		}

		/// <summary>
		/// Array covariance lets the typed array be returned as the interface array without
		/// copying.
		/// </summary>
		ILibraryBrowserNode[] ILibraryBrowserNode.Nodes
		{
			get
			{
				return Nodes;
			}
		}

		/// <summary>
		/// Try to create a browser node for the specified meta object stub.
		/// </summary>
		/// <param name="parent">The parent node.</param>
		/// <param name="mos">The meta object stub.</param>
		/// <returns>A <see cref="LibraryBrowserNode">LibraryBrowserNode</see>, if successful, otherwise null.</returns>
		public static LibraryBrowserNode TryCreateBrowserNode( LibraryBrowserNode parent, IMetaObjectStub mos, IPreCompileContext pcc )
		{
			if( mos == null )
			{
				return null;
			}
			// Objects whose type could not be loaded get no node at all.
			if( typeof( IUnknownObject ).IsAssignableFrom( mos.ObjectType ) )
			{
				return null;
			}

			try
			{
				return new LibraryBrowserNode( parent, mos, pcc );
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Try to create an array of browser nodes for an array of meta objects.
		/// </summary>
		public static LibraryBrowserNode[] TryCreateBrowserNodeList( LibraryBrowserNode parent, Int32 projectHandle, Guid[] mos, PELTELOR.ElreVia.Core.LanguageModel.IPreCompileContext pcc )
		{
			LList<LibraryBrowserNode> nodes = new LList<LibraryBrowserNode>();
			// A stub that cannot be read is skipped, so the result holds only the nodes that could
			// be built, possibly none.
			foreach( Guid objectGuid in mos )
			{
				try
				{
					IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub( projectHandle, objectGuid );
					LibraryBrowserNode node = LibraryBrowserNode.TryCreateBrowserNode( parent, stub, pcc );
					if( node != null )
					{
						nodes.Add( node );
					}
				}
				catch
				{
				}
			}
			return nodes.ToArray();
		}

		internal LibraryBrowserNode( LibraryBrowserNode parent, XmlElement element )
		{
			if( element == null )
			{
				throw new ArgumentNullException( "element" );
			}

			Parent = parent;
			Name = element.GetAttribute( "Name" );
			// Missing or malformed type and object GUID attributes throw here; the parent's loop
			// then drops this node.
			TypeGuid = new Guid( element.GetAttribute( "TypeGUID" ) );
			EmbeddedTypeGuids = null;
			if( element.HasAttribute( "EmbeddedTypeGUIDs" ) )
			{
				EmbeddedTypeGuids = Array.ConvertAll(
					element.GetAttribute( "EmbeddedTypeGUIDs" ).Split( new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries ),
					delegate( String stGuid ) { return new Guid( stGuid ); } );
			}
			Comment = element.GetAttribute( "Comment" );
			// - Since old XML output does not contain information on ProvidesLanguageModel
			//   (because this is allowed only since ELREVIAv2.4) we have to assume it true, otherwise
			//   valid libraries can not be built correctly
			// - Do not remove string attribute possibility inside, because this is a parameter for library progammers
			//   in later versions to have the property once properly configured
			String stProvidesLanguageModel = element.GetAttribute( "ProvidesLanguageModel" );
			// An empty attribute means true; any text other than a boolean throws and drops the
			// node.
			ProvidesLanguageModel = ( String.IsNullOrEmpty( stProvidesLanguageModel ) || Boolean.Parse( stProvidesLanguageModel ) );
			// - Since old XML output does not contain information on IsHidden
			//   (because this is allowed only since ELREVIAv2.4) we have to assume it false, otherwise
			//   hidden elements will pollute the internal library
			String stHidden = element.GetAttribute( "IsHidden" );
			IsHidden = ( !String.IsNullOrEmpty( stHidden ) && Boolean.Parse( stHidden ) );
			String stExcluded = element.GetAttribute( "IsExcludedFromBuild" );
			IsExcludedFromBuild = ( !String.IsNullOrEmpty( stExcluded ) && Boolean.Parse( stExcluded ) );
			ObjectGuid = new Guid( element.GetAttribute( "ObjectGUID" ) );

			LList<LibraryBrowserNode> nodes = new LList<LibraryBrowserNode>();

			foreach( XmlNode childNode in element.ChildNodes )
			{
				if( childNode is XmlElement && childNode.Name == "Node" )
				{
					try
					{
						LibraryBrowserNode node = new LibraryBrowserNode( this, (XmlElement)childNode );
						nodes.Add( node );
					}
					catch
					{
					}
				}
			}

			Nodes = nodes.ToArray();
		}

		internal LibraryBrowserNode( LibraryBrowserNode parent, IMetaObjectStub mos, PELTELOR.ElreVia.Core.LanguageModel.IPreCompileContext pcc )
		{
			if( mos == null )
			{
				throw new ArgumentNullException( "mos" );
			}

			Parent = parent;
			Name = mos.Name;

			// Empty objects stand in for another type, so the node reports the original type GUIDs
			// instead of the placeholder's own.
			if( typeof( IEmptyObject ).IsAssignableFrom( mos.ObjectType ) )
			{
				var o = APEnvironment.ObjectMgr.GetObjectToRead( mos.ProjectHandle, mos.ObjectGuid );
				var eo = (IEmptyObject)o.Object;
				TypeGuid = eo.OriginalObjectTypeGuid;
				EmbeddedTypeGuids = eo.OriginalEmbeddedObjectTypeGuids;
			}
			else
			{
				TypeGuid = TypeGuidAttribute.FromType( mos.ObjectType ).Guid;
				EmbeddedTypeGuids = null;
				if( mos.EmbeddedObjectTypes != null )
				{
					EmbeddedTypeGuids = Array.ConvertAll( mos.EmbeddedObjectTypes,
						delegate( Type type ) { return TypeGuidAttribute.FromType( type ).Guid; } );
				}
			}

			// Empty objects are assumed to provide a language model, matching the default used
			// when reading saved trees.
			ProvidesLanguageModel = ( typeof( IEmptyObject ).IsAssignableFrom( mos.ObjectType ) ||
				typeof( ILanguageModelProvider ).IsAssignableFrom( mos.ObjectType ) ||
				typeof( IStructuredLanguageModelProvider ).IsAssignableFrom( mos.ObjectType ) );

			ObjectGuid = mos.ObjectGuid;
			IsHidden = false;

			// Without a precompile context or signature the node stays visible, has no comment and
			// keeps no visibility bits.
			ISignature signature = ( pcc != null ) ? pcc.GetSignature( ObjectGuid ) : null;
			if( signature != null )
			{
				IsHidden = VisibilityUtil.IsHiddenSignature( signature );
				Comment = ( signature as ISignature3 )?.Comment;
				_eVisibilitySignatureFlag = GetVisiblityFlags( signature );
			}
			IsExcludedFromBuild = Common.IsExcludedFromBuild( mos );
			Nodes = TryCreateBrowserNodeList( this, mos.ProjectHandle, mos.SubObjectGuids, pcc );
		}

		private static SignatureFlag GetVisiblityFlags( ISignature signature )
		{
			SignatureFlag res = 0;
			if( signature.GetFlag( (SignatureFlag)(1ul << 42) ) )
			{
				res |= (SignatureFlag)(1ul << 42);
			}
			if( signature.GetFlag( (SignatureFlag)(1ul << 41) )/*SignatureFlag.UngeneratedInterface*/ )
			{
				res |= (SignatureFlag)(1ul << 41);
			}
			if( signature.GetFlag( (SignatureFlag)(1ul << 40) )/*SignatureFlag.MarkedForRemovalFromLib*/ )
			{
				res |= (SignatureFlag)(1ul << 40);
			}
			return res;
		}

		/// <summary>
		/// A matching node is added to the caller's list whole, without descending; otherwise its
		/// children are checked and the matched ones removed from its own array.
		/// </summary>
		internal void MarkHiddenNodeForDeletion( List<LibraryBrowserNode> lstHiddenTopLevelNodesToDelete )
		{
			if( this.IsHidden || this.IsExcludedFromBuild ||
				( _eVisibilitySignatureFlag & ( (SignatureFlag)(1ul << 40) | (SignatureFlag)(1ul << 42) ) ) != 0 )
			{
				// The comment of a removed node is cleared.
				this.Comment = null;
				lstHiddenTopLevelNodesToDelete.Add( this );
			}
			else if( this.Nodes != null )
			{
				List<LibraryBrowserNode> markedForDeletion = new List<LibraryBrowserNode>();

				foreach( ILibraryBrowserNode lbn in this.Nodes )
				{
					( lbn as LibraryBrowserNode )?.MarkHiddenNodeForDeletion( markedForDeletion );
				}

				// remove nodes, deletion note list is not empty
				if( 0 < markedForDeletion.Count )
				{
					// Removal goes through a new list and the array is replaced, because the array
					// cannot shrink in place.
					List<LibraryBrowserNode> lstRemainingNodes = new List<LibraryBrowserNode>();
					lstRemainingNodes.AddRange( Nodes );

					foreach( LibraryBrowserNode lbn in markedForDeletion )
					{
						lstRemainingNodes.Remove( lbn );
					}

					Nodes = lstRemainingNodes.ToArray();
				}
			}
		}

		/// <summary>
		/// Attributes equal to their reading defaults are omitted, so saved files stay in step with
		/// the defaults the XML constructor assumes.
		/// </summary>
		internal void Save( XmlWriter writer )
		{
			writer.WriteStartElement( "Node" );
			writer.WriteAttributeString( "Name", Name );
			writer.WriteAttributeString( "TypeGUID", TypeGuid.ToString( "B" ) );

			if( EmbeddedTypeGuids != null )
			{
				writer.WriteAttributeString( "EmbeddedTypeGUIDs", String.Join( ";", Array.ConvertAll( EmbeddedTypeGuids, delegate( Guid guid ) { return guid.ToString( "B" ); } ) ) );
			}
			if( !String.IsNullOrEmpty( Comment ) )
			{
				writer.WriteAttributeString( "Comment", Comment );
			}
			if( !ProvidesLanguageModel )
			{
				writer.WriteAttributeString( "ProvidesLanguageModel", "false" );
			}
			if( IsHidden )
			{
				writer.WriteAttributeString( "IsHidden", "true" );
			}
			if( IsExcludedFromBuild )
			{
				writer.WriteAttributeString( "IsExcludedFromBuild", "true" );
			}
			writer.WriteAttributeString( "ObjectGUID", ObjectGuid.ToString( "B" ) );

			// Nodes must not be null here; both constructors always set it to an array, possibly
			// empty.
			foreach( LibraryBrowserNode node in Nodes )
			{
				node.Save( writer );
			}

			writer.WriteEndElement();
		}
	}
}
