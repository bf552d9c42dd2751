using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Indicates that a repository folder was not available for storing managed libraries.
	/// </summary>
	public class ManagedLibraryRepositoryNotAvailableException : LibManException
	{
		readonly string _stName;
		readonly string _stRootFolder;

		public ManagedLibraryRepositoryNotAvailableException( string stName, string stRootFolder ) 
			: base( ELibManExceptionReason.OPEN_REPOSITORY )
		{
			_stName = stName;
			_stRootFolder = stRootFolder;
		}

		public override string Message
		{
			get
			{
				// The format string receives the repository name as {0} and its root folder as
				// {1}.
				return string.Format( Strings.RepositoryNotAvailable, _stName, _stRootFolder );
			}
		}
	}

	/// <summary>
	/// Indicates that documentation scripting is not installed
	/// </summary>
	public class DocumentationScriptingNotInstalledException : LibManException
	{
		public DocumentationScriptingNotInstalledException( )
			: base( ELibManExceptionReason.DOC_SCRIPTING_NOT_INSTALLED )
		{
		}

		public override string Message
		{
			get
			{
				return string.Format( Strings.DocScriptingNotInstalled );
			}
		}
	}

	public class DocumentationScriptingNotAvailableException : LibManException
	{
		readonly string _stScriptPath;

		public DocumentationScriptingNotAvailableException( string stScriptPath )
			: base( ELibManExceptionReason.OPEN_DOC_SCRIPTING )
		{
			_stScriptPath = stScriptPath;
		}

		public override string Message
		{
			get
			{
				return string.Format( Strings.DocScriptingNotAvailable, _stScriptPath );
			}
		}
	}

	public class DocumentationExportNotAvailableException : LibManException
	{
		public DocumentationExportNotAvailableException()
			: base( ELibManExceptionReason.OPEN_DOC_EXPORT )
		{
		}

		public override string Message
		{
			get
			{
				return string.Format( Strings.DocExportNotAvailable );
			}
		}
	}

	public class DocumentationExportFailedException : LibManException
	{
		private readonly string _stReason;

		public DocumentationExportFailedException( string stReason )
			: base( ELibManExceptionReason.OPEN_DOC_HTML )
		{
			_stReason = stReason;
		}

		public override string Message
		{
			get
			{
				// The reason text passed in is returned as the whole message, with no resource
				// lookup.
				return _stReason;
			}
		}
	}

	/// <summary>
	/// Base class for all managed library exceptions.
	/// </summary>
	public abstract class ManagedLibraryException : LibManException
	{
		private readonly Exception _reason;

		/// <summary>
		/// The inner exception is kept only to fill the message; it is not passed to the base as an
		/// InnerException.
		/// </summary>
		protected ManagedLibraryException( Exception reason, ELibManExceptionReason eReason ) 
			: base( eReason )
		{
			_reason = reason;
		}

		protected ManagedLibraryException( ELibManExceptionReason eReason ) 
			: base( eReason )
		{
		}

		public override string Message
		{
			get
			{
			    // The message resource is looked up by the runtime class name, so every subclass
			    // that does not override Message needs a string entry named after itself.
			    string stMessage = APEnvironment.Engine.ResourceManager.GetString( typeof( Strings ), GetType().Name );
				if( _reason != null )
				{
					// When a reason exception is present, its message fills {0} of the resource
					// string.
					return string.Format( stMessage, _reason.Message );
				}
				else
					return stMessage;
			}
		}
	}

	/// <summary>
	/// Indicates that a library that was specified to be a managed library could not be loaded.
	/// </summary>
	public class ManagedLibraryLoadException : ManagedLibraryException
	{
		public ManagedLibraryLoadException( Exception reason )
			: base( reason, ELibManExceptionReason.LOAD_LIBRARY )
		{
		}
	}

	/// <summary>
	/// Indicates that a library that was specified to be a managed library does not contain project info.
	/// </summary>
	public class ManagedLibraryNoProjectInfoException : ManagedLibraryException
	{
		public ManagedLibraryNoProjectInfoException()
			: base( ELibManExceptionReason.NO_PROJECT_INFO )
		{
		}
	}

	/// <summary>
	/// Indicates that a library that was specified to be a managed library does not contain a title.
	/// </summary>
	public class ManagedLibraryNoTitleException : ManagedLibraryException
	{
		public ManagedLibraryNoTitleException()
			: base( ELibManExceptionReason.NO_TITLE )
		{
		}
	}

	/// <summary>
	/// Indicates that a library that was specified to be a managed library does not contain a version number.
	/// </summary>
	public class ManagedLibraryNoVersionException : ManagedLibraryException
	{
		public ManagedLibraryNoVersionException()
			: base( ELibManExceptionReason.NO_PROJECT_VERSION )
		{
		}
	}

	/// <summary>
	/// Indicates that a library that was specified to be a managed library does not contain a company.
	/// </summary>
	public class ManagedLibraryNoCompanyException : ManagedLibraryException
	{
		public ManagedLibraryNoCompanyException()
			: base( ELibManExceptionReason.NO_COMPANY_INFO )
		{
		}
	}

	/// <summary>
	/// Indicates that a library that was specified to be a managed library does not contain a valid firm code
	/// for protection.
	/// </summary>
	public class ManagedLibraryUnknownLicensingFirmCodeException : ManagedLibraryException
	{
		public ManagedLibraryUnknownLicensingFirmCodeException()
            : base(ELibManExceptionReason.NO_FIRMCODE)
		{
		}
	}

	/// <summary>
	/// Indicates that a library that was specified to be a managed library does not contain a valid product code
	/// for protection.
	/// </summary>
	public class ManagedLibraryUnknownLicensingProductCodeException : ManagedLibraryException
	{
		public ManagedLibraryUnknownLicensingProductCodeException()
			: base( ELibManExceptionReason.NO_PRODUCTCODE )
		{
		}
	}

	/// <summary>
	/// Indicates that one or more of the CmDongle indicated by the given firm code and the
	/// indicated product code is missing or corrupt.
	/// </summary>
	public class LibraryLicenseProtectionDongleException : ManagedLibraryException
	{
		private readonly int _firmCode;
        private readonly int _productCode;
		private readonly string _stFirmCodes;

        public LibraryLicenseProtectionDongleException(int firmCode, int productCode)
            : base(ELibManExceptionReason.NO_LICENSING)
		{
            _firmCode = firmCode;
            _productCode = productCode;
		}

        /// <summary>
        /// A firm code of -1 marks that the text form in _stFirmCodes is shown instead of the
        /// number.
        /// </summary>
        public LibraryLicenseProtectionDongleException(string stFirmCodes, int productCode)
            : base(ELibManExceptionReason.NO_LICENSING)
		{
			// Null is stored as "" so the message shows an empty value rather than depending on
			// how a null argument is formatted.
			if (string.IsNullOrEmpty(stFirmCodes)) { stFirmCodes = string.Empty; }	// avoid null string
			_firmCode = -1;
            _productCode = productCode;
			_stFirmCodes = stFirmCodes;
		}

		public override string Message
		{
			get
			{
				// Argument {0} is either the firm code list or the numeric firm code; argument {1}
				// is the product code.
				return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.LibraryLicenseProtectionDongleException,
					(_firmCode == -1 ? _stFirmCodes : _firmCode.ToString()), _productCode);
			}
		}
	}

	/// <summary>
	/// Indicates that the library project is protected by a licensing library, which is no longer installed.
	/// </summary>
	public class LibraryLicenseProtectionProviderException : ManagedLibraryException
	{
		public LibraryLicenseProtectionProviderException()
            : base(ELibManExceptionReason.NO_LICENSING_PROVIDER)
		{
		}

		public override string Message
		{
			get
			{
				return Strings.LibraryLicenseProtectionProviderException;
			}
		}
	}

	/// <summary>
	/// Indicates that a library that was specified to be a managed library contains an inner reference to an unmanaged library.
	/// </summary>
	public class ManagedLibraryReferencesUnmanagedLibraryException : ManagedLibraryException
	{
		public ManagedLibraryReferencesUnmanagedLibraryException()
			: base( ELibManExceptionReason.REFERENCE_UNMANAGED )
		{
		}
	}

	/// <summary>
	/// Indicates that a specified managed library could not be loaded due to its absence in the host.
	/// </summary>
	public class ManagedLibraryNotInstalledException : ManagedLibraryException
	{
		public ManagedLibraryNotInstalledException()
			: base( ELibManExceptionReason.NOT_INSTALLED )
		{
		}

		/// <summary>
		/// Library stays null when the parameterless constructor is used, and {0} in the message is
		/// then empty.
		/// </summary>
		public ManagedLibraryNotInstalledException( string stLibrary )
			: base( ELibManExceptionReason.NOT_INSTALLED )
		{
			Library = stLibrary;
		}

		/// <summary>
		/// The library that is not installed.
		/// </summary>
		internal string Library
		{
			get;
			private set;
		}

		public override string Message
		{
			get
			{
				// Overrides the base so the library name, rather than a reason message, fills {0}.
				return string.Format(
					APEnvironment.Engine.ResourceManager.GetString( typeof( Strings ), GetType().Name ),
					Library );
			}
		}
	}

	/// <summary>
	/// Indicates that a specified managed library could not be loaded due to being unlicensed.
	/// </summary>
	public class ManagedLibraryNotLicensedException : ManagedLibraryException
	{
		public ManagedLibraryNotLicensedException( string library, ILibraryLicenseInfo licenseInfo, Exception reason )
			: base( reason, ELibManExceptionReason.NOT_LICENSED )
		{
			Library     = library;
			LicenseInfo = licenseInfo;
		}

		public string Library
		{
			get;
			private set;
		}

		public ILibraryLicenseInfo LicenseInfo
		{
			get;
			private set;
		}

		public override string Message
		{
			get
			{
				// Throws NullReferenceException if the exception was built with a null
				// licenseInfo.
				return LicenseInfo.NoLicenseText;
			}
		}
	}

	/// <summary>
	/// Indicates that a managed library could not be verified due to lack of Cryptographic Service Provider support on the current host.
	/// </summary>
	public class ManagedLibraryNotVerifiedException : ManagedLibraryException
	{
		public ManagedLibraryNotVerifiedException( string library )
			: base( ELibManExceptionReason.NOT_VERIFIED )
		{
			Library = library;
		}

		public string Library
		{
			get;
			private set;
		}

		public override string Message
		{
			get
			{
				return string.Format( Strings.ManagedLibraryNotVerifiedException, Library );
			}
		}
	}

	/// <summary>
	/// Indicates that there is a dependency cycle between managed libraries, which is not supported.
	/// </summary>
	public class ManagedLibraryDependencyCycleException : ManagedLibraryException
	{
		public ManagedLibraryDependencyCycleException()
			: base( ELibManExceptionReason.DEPENDENCY_CYCLE )
		{
		}
	}

	/// <summary>
	/// Indicates that a placeholder library, which has been loaded through a managed library, has an unresolved placeholder, which
	/// could not be resolved through the resolution mechanism specified by the application domain of the placeholder library.
	/// </summary>
	public class PlaceholderLibraryNotResolvedException : ManagedLibraryException
	{
		readonly string _stPlaceholderName;

		public PlaceholderLibraryNotResolvedException( string stPlaceholderName )
			: base( ELibManExceptionReason.PLACEHOLDER_NOT_RESOLVED )
		{
			_stPlaceholderName = stPlaceholderName;
		}

		public override string Message
		{
			get
			{
				return string.Format( APEnvironment.Engine.ResourceManager.GetString( typeof( Strings ), GetType().Name ), _stPlaceholderName );
			}
		}
	}

	public class ManagedLibraryWrongExtensionException : ManagedLibraryException
	{
		readonly string _stRequiredExtension;

		public ManagedLibraryWrongExtensionException( string stRequiredExtension )
			: base( ELibManExceptionReason.WRONG_EXTENSION )
		{
			_stRequiredExtension = stRequiredExtension;
		}

		public override string Message
		{
			get
			{
				// Unlike its siblings, this exception uses the fixed resource key "WrongExtension"
				// instead of its class name.
				return string.Format( APEnvironment.Engine.ResourceManager.GetString( typeof( Strings ), "WrongExtension" ), _stRequiredExtension );
			}
		}
	}

	public class ManagedLibraryIsInBlacklistException : ManagedLibraryException
	{
		readonly string _library;

		public ManagedLibraryIsInBlacklistException( string library )
			: base( ELibManExceptionReason.IS_IN_BLACKLIST )
		{
			_library = library;
		}

		public override string Message
		{
			get
			{
				return string.Format( APEnvironment.Engine.ResourceManager.GetString( typeof( Strings ), GetType().Name ), _library );
			}
		}
	}

	public class ManagedLibraryIncompatibleException : ManagedLibraryException
	{
		readonly string _library;
		readonly string _checkedAgainstLibrary;
		readonly string _error;

		public ManagedLibraryIncompatibleException( string library, string checkedAgainstLibrary, string error )
			: base( ELibManExceptionReason.IS_INCOMPATIBLE )
		{
			_library              = library;
			_checkedAgainstLibrary = checkedAgainstLibrary;
			_error                = error;
		}

		public override string Message
		{
			get
			{
				return string.Format( Strings.ManagedLibraryIncompatibleException, _library, _checkedAgainstLibrary, _error );
			}
		}
	}

	[DebuggerDisplay("Library: {_stLibrary}, Object: {_stIncompleteObject} ")]
	public class ManagedLibraryIncompletelyLoadedException : ManagedLibraryException
	{
		readonly string _stLibrary;
		readonly string _stIncompleteObject;

		public ManagedLibraryIncompletelyLoadedException( string stLibrary, string stIncompleteObject )
			: base( ELibManExceptionReason.INCOMPLETE_LOADED )
		{
			_stLibrary          = stLibrary;
			_stIncompleteObject = stIncompleteObject;
		}

		public override string Message
		{
			get
			{
				// Only the incomplete object fills {0}; the library name appears in the debugger
				// display but not in the message.
				return string.Format( APEnvironment.Engine.ResourceManager.GetString( typeof( Strings ), GetType().Name ), _stIncompleteObject );
			}
		}
	}

	class GenericLibManException : LibManException
	{
		internal GenericLibManException( ELibManExceptionReason eReason ) : base( eReason )
		{
		}

		internal GenericLibManException( string stMessage, Exception innerException, ELibManExceptionReason eReason ) : base( stMessage, innerException, eReason )
		{
		}
	}
}
