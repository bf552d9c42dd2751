using System;
using System.IO;
using System.CodeDom.Compiler;
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// An external library. It will be loaded when needed.
	/// </summary>
	[TypeGuid("{06586AFE-36BD-478a-8979-424796C9FF91}")]
	[StorageVersion("3.3.0.0")]
	public class LibraryObject : GenericObject2, ILibraryObject
	{
		#region ILibraryObject Members
		/// <summary>
		/// Parameterless constructor leaves the path and namespace empty and the handle invalid, so
		/// the first LibraryHandle read tries to load from an empty path.
		/// </summary>
		public LibraryObject()
		{
		}

		public LibraryObject(string stPath)
		{
			// The path alone identifies the library; the namespace is only derived from it once
			// LoadLibrary succeeds.
			_stLibraryPath = stPath;
			_guidProjectConverter = Guid.Empty;
			_libraryHandle = INVALIDLIBHANDLE;
		}
		#endregion
		#region GenericObject2 Members
        private PELTELOR.ElreVia.Core.Objects.IMetaObject _metaObject;

        public PELTELOR.ElreVia.Core.Objects.IMetaObject MetaObject
        {
            get { return _metaObject;}
            set {_metaObject = value;}
        }

		#region IObject implementation
		public Guid Namespace
		{
			get
			{
				return Guid.Empty;
			}
		}

		public bool CheckName(string stName)
		{
			return true;
		}
		
		public bool CanRename { get { return true; } }

		public string GetPositionText(long nPosition)
		{
			return null;
		}

		public string GetContentString(ref long nStartPosition, ref int nLength, bool bWord)
		{
			return null;
		}

		public IEmbeddedObject[] EmbeddedObjects
		{
			get
			{
				return null;
			}
		}

		public IUniqueIdGenerator UniqueIdGenerator
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region IRelationships implementation
		public bool AcceptsParentObject(IObject parentObject)
		{
			// Before the object is added it has no MetaObject: it goes into the primary project.
			return Common.AcceptsParentObject(_metaObject?.ProjectHandle ?? APEnvironment.Engine.Projects.PrimaryProject.Handle, parentObject);
		}

		public bool AcceptsChildObject(Type childObjectType)
		{
			return Common.AcceptsChildObject(childObjectType);
		}

		public int CheckRelationships(IObject parentObject, IObject[] childObjects)
		{
			return Common.CheckRelationships(_metaObject.ProjectHandle, parentObject, childObjects);
		}
		#endregion
		
		public static Guid TypeGuid
		{
			get
			{
				// Reads the class's own TypeGuid attribute; indexing [0] throws if that attribute
				// is ever removed from the class.
				return (typeof(LibraryObject).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0] as TypeGuidAttribute).Guid;
			}
		}

		public override void AfterDeserialize()
		{
		}
		#endregion

		#region Serialized data
		[DefaultDuplication(DuplicationMethod.Reference)]
		[DefaultSerialization("LibraryPath")]
		[StorageVersion("3.3.0.0")]
		private string _stLibraryPath = string.Empty;

        [DefaultDuplication(DuplicationMethod.Reference)]
		[DefaultSerialization("Namespace")]
		[StorageVersion("3.3.0.0")]
		private string _stNamespace = string.Empty;
		
		[DefaultDuplication(DuplicationMethod.Reference)]
		[DefaultSerialization("ProjectConverterGuid")]
		[StorageVersion("3.3.0.0")]
		private Guid _guidProjectConverter = Guid.Empty;
		#endregion

		#region Non-serialized data
		// zero is a valid library handle, don't use this as INVALIDHANDLE
        private static readonly int INVALIDLIBHANDLE = int.MinValue;
		private int _libraryHandle = INVALIDLIBHANDLE;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the handle of the library project.
		/// If no valid handle is set yet, the library is loaded on access.
		/// </summary>
		[DefaultDuplication(DuplicationMethod.Reference)]
		public int LibraryHandle
		{
			get
			{
				// int.MinValue marks "not loaded" because zero is a real handle. A failed load
				// leaves it at this value, so every later read retries the load.
				if (_libraryHandle == INVALIDLIBHANDLE)
				{
					LoadLibrary();
				}

				return _libraryHandle;
			}
			set
			{
				_libraryHandle = value;
			}
		}

		/// <summary>
		/// The path of the library to load.
		/// </summary>
		public string LibraryPath
		{
			get
			{
				return _stLibraryPath;
			}
			set
			{
				_stLibraryPath = value;
			}
		}
		
		/// <summary>
		/// Gets the namespace of the library.
		/// The namespace is determined through the library's file name.
		/// </summary>
		public string LibraryNamespace
		{
			get
			{
				return _stNamespace;
			}
			set
			{
				_stNamespace = value;
			}
		}

		/// <summary>
		/// Direct library dependencies of this library.
		/// </summary>
		/// <remarks>Is an empty array if the library has no library dependencies.</remarks>
		public ILibraryObject[] DependentLibraries
		{
			get
			{
				ILibraryObject[] arrDependentLibraries = new LibraryObject[0];

				/* there are no dependant libraries specified in the library object container in ELREVIA V3, so there is no implementation */
				return arrDependentLibraries;
			}
		}
		#endregion

		#region Functions
		[DefaultDuplication(DuplicationMethod.Reference)]
		private Guid ProjectConverterGuid
		{
			get
			{
				return _guidProjectConverter;
			}
			set
			{
				_guidProjectConverter = value;
			}
		}

		public IProjectConverter ProjectConverter
		{
			get
			{
				// An empty converter GUID means the library is opened directly instead of being
				// imported through a converter.
				if (_guidProjectConverter == Guid.Empty)
				{
					return null;
				}

				return APEnvironment.CreateProjectConverter(this._guidProjectConverter);
			}
			set
			{
				// Stores only the converter's type GUID, so each read of the getter creates a new
				// converter instance from it.
				_guidProjectConverter = TypeGuidAttribute.FromObject(value).Guid;
			}
		}

		/// <summary>
		/// Determine a valid namespace by filtering the file name of the library.<br></br>
		/// - consecutive underscores (_) are merged into a single one<br></br>
		/// - numbers are deleted at the beginning <br></br>
		/// </summary>
		/// <returns>A valid namespace or the empty string if the file name doesn't lead to a valid namespace.</returns>
		private string MakeValidNamespace(string stPath)
		{
			// For "C:\libs\3__My_Lib2.lib" the file name is "3__My_Lib2", which yields
			// "__My_Lib2".
			string stFilename = Path.GetFileNameWithoutExtension(stPath);

			// TrimStart and TrimEnd return new strings and the results are discarded here, so
			// stFilename stays as it is.
			stFilename.TrimStart( null );
			stFilename.TrimEnd( null );

			string stNamespace = string.Empty;

			bool bUnderscoreFound = false;
			for (int i = 0; i < stFilename.Length; i++)
			{
				char c = stFilename[i];

				// Only the first underscore of a run is kept, so "a___b" becomes "a_b". An
				// underscore is never dropped at the start, so a leading "_" survives.
				if (c == '_')
				{
					if (!bUnderscoreFound)
					{
						bUnderscoreFound = true;
						stNamespace += c;
					}
				}
				else
				{
					bUnderscoreFound = false;

					// Letters outside A-Z and a-z are dropped, so "Müller" becomes "Mller" and a
					// name made only of such letters gives "".
					if ((c >= 'A' && c <= 'Z') ||	/* Buchstaben A-Z und a-z immer zulassig */
						(c >= 'a' && c <= 'z'))
					{
						stNamespace += c;
					}

					// A digit is dropped while the result is still empty, so leading digits are
					// removed even after a dropped character: "12ab3" becomes "ab3".
					if (stNamespace != string.Empty &&
						(c >= '0' && c <= '9'))		/* Zahlen 0-9 nur, wenn Name nicht mit Zahl beginnt */
					{
						stNamespace += c;
					}
				}
			}

			return stNamespace;
		}

		/// <summary>
		/// Load the library. Returns false if the library could not be loaded or its file name doesn't lead to a valid namespace.
		/// </summary>
		public bool LoadLibrary()
		{
			// first try looking for the Project object in the Projects collection by handle and then by path
			IProject project = null;
			// The stored handle is tried first; if it no longer resolves to a project, the lookup
			// by path runs next.
			if (_libraryHandle != INVALIDLIBHANDLE)
				project = APEnvironment.Engine.Projects.GetProjectByHandle(_libraryHandle);

			if (project == null)
				project = APEnvironment.Engine.Projects.GetProjectByPath(LibraryPath);

			// If the project is not loaded, import it via  ProjectConverter/LibraryConverter
			if (project == null)
			{
				try
				{
					if (ProjectConverter != null)
					{
						// ImportProject may overwrite the library path, so the original one is restored afterwards
						string stOriginalPath = LibraryPath;
						project = APEnvironment.Engine.Projects.ImportProject(LibraryPath, LibraryPath, this._guidProjectConverter, new Guid[0]);
						LibraryPath = stOriginalPath;
					}
					else
					{
						// Without a converter the library is opened as a read-only library that
						// provides a language model.
						Guid[] attributes = { ProjectAttributes.Library, ProjectAttributes.ProvidesLanguageModel, ProjectAttributes.ReadOnly };
						project = APEnvironment.Engine.Projects.OpenProject(LibraryPath, attributes);
					}
				}
				catch
				{
					// Any failure to import or open resets the handle and namespace, so the next
					// LibraryHandle read tries again.
					_libraryHandle = INVALIDLIBHANDLE;
					_stNamespace = string.Empty;
					return false;
				}
			}

			// The handle is kept even when the namespace turns out empty, so a false return here
			// still leaves the library loaded.
			_libraryHandle = project.Handle;
			_stNamespace = MakeValidNamespace(LibraryPath);
			
			if (_stNamespace == string.Empty)
				return false;

			return true;
		}
		#endregion
	}
}
