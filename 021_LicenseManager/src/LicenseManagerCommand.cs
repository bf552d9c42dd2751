using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	/// <summary>
	/// Opens the licence manager (Tools menu, status field double-click, batch "license manager"):
	/// the selection wizard chooses target and container kind, then the licence manager dialog shows
	/// that target's containers and licences.
	/// </summary>
	[TypeGuid( "{8B0A2A63-6C3D-4F4E-9E2B-3C7D1A5E0F21}" )]
	public class LicenseManagerCommand : IStandardCommand
	{
		private static readonly string[] BATCH_COMMAND = new string[] { "license", "manager" };

		/// <summary>
		/// The firm codes that tickets and request files of the IDE's own licences use.
		/// </summary>
		private static readonly uint[] DEFAULT_FIRM_CODES = new uint[] { 6000437u, 5000304u, 101597u };

		public Guid Category => ToolsCommandCategory.TypeGuid;

		public string Name => Strings.LicenseManagerCommand_Name;

		public string Description => Strings.LicenseManagerCommand_Description;

		public string ToolTipText => Name;

		public Icon SmallIcon => Properties.Resources.dongle;

		public Icon LargeIcon => SmallIcon;

		public bool Enabled => true;

		public string[] BatchCommand => BATCH_COMMAND;

		public string[] CreateBatchArguments()
		{
			return new string[0];
		}

		public void AddedToUI()
		{
		}

		public void RemovedFromUI()
		{
		}

		public bool IsVisible( bool bContextMenu )
		{
			return !bContextMenu;
		}

		/// <summary>
		/// No arguments: the dialogs ask for everything.
		/// </summary>
		public void ExecuteBatch( string[] arguments )
		{
			if( arguments == null )
			{
				throw new ArgumentNullException( nameof( arguments ) );
			}
			if( arguments.Length != 0 )
			{
				throw new BatchTooManyArgumentsException( BATCH_COMMAND, arguments.Length, 0 );
			}

			ILicenseContext context;
			using( var wizard = new LicenseManagerSelectionWizardDialog() )
			{
				if( wizard.ShowDialog( APEnvironment.FrameForm ) != DialogResult.OK )
				{
					return;
				}
				context = wizard.Context;
			}

			// The device was not chosen or not found (the wizard has said so).
			if( context.Target != LicenseTarget.Workstation && context.OnlineDevice == null )
			{
				return;
			}

			try
			{
				using( var dialog = new LicenseManagerDialog() )
				{
					dialog.Initialize( context );
					dialog.SetDefaultValues( Strings.DefaultLicenseServer, DEFAULT_FIRM_CODES );
					dialog.ShowDialog( APEnvironment.FrameForm );
				}
			}
			catch( ApplicationException ex )
			{
				APEnvironment.MessageService.Error( ex.Message, "LicenseManagerCommand_NoProvider" );
			}
		}
	}
}
