/*
 * Describes the Library Manager object type to the object framework: name, description, icons,
 * base name and object type. It creates empty LibManObject instances and supplies a wizard page
 * for object creation. Whether the object may be placed under a parent is decided by
 * Common.AcceptsParentObject.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LibManObject
{
	[ TypeGuid( "{0D8EDE18-D6B2-4ca1-B541-41D7623886A8}" ) ]
	public class LibManObjectFactory : IObjectFactory
	{
	#region IObjectFactory methods

		public Guid Namespace
		{
			get
			{
				return Guid.Empty;
			}
		}

		public String Name
		{
			get
			{
				return Strings.LibManObjectName;
			}
		}

		public String Description
		{
			get
			{
				return Strings.LibManObjectDescription;
			}
		}

		public System.Drawing.Icon SmallIcon
		{
			get
			{
				// Icons are loaded from resources embedded in this assembly, located through this
				// factory's type.
				return APEnvironment.Engine.ResourceManager.GetIcon( GetType(), "PELTELOR.ElreVia.LibManObject.Resources.LibManObjectSmall.ico" );
			}
		}

		public System.Drawing.Icon LargeIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon( GetType(), "PELTELOR.ElreVia.LibManObject.Resources.LibManObjectLarge.ico" );
			}
		}

		public System.Windows.Forms.Control WizardPage
		{
			get
			{
				// One wizard page instance is created with the factory and returned on every call.
				return _wizardPage;
			}
		}

		public System.Windows.Forms.Control ObjectNameControl
		{
			get
			{
				// This is the text box of that same page instance.
				return _wizardPage.ObjectNameControl;
			}
		}

		public IObject Create()
		{
			return new LibManObject();
		}

		public IObject Create( String[] stBatchArguments )
		{
			// Batch arguments are ignored, so batch creation gives the same empty object as
			// Create().
			return Create();
		}

		public void ObjectCreated( Int32 nProjectHandle, Guid guidObject )
		{
		}

		public Boolean AcceptsParentObject( IObject parentObject )
		{
			// The handle passed is the primary project's, not one taken from the parent object.
			return Common.AcceptsParentObject( APEnvironment.Engine.Projects.PrimaryProject.Handle, parentObject );
		}

		public Type ObjectType
		{
			get
			{
				return typeof( LibManObject );
			}
		}

		public Type[] EmbeddedObjectTypes
		{
			get
			{
				return null;
			}
		}

		public String ObjectBaseName
		{
			get
			{
				return c_ObjectBaseName;
			}
		}

	#endregion
		internal const String c_ObjectBaseName = "Library Manager";

		private readonly LibManWizardPage _wizardPage = new LibManWizardPage();
	}
}
