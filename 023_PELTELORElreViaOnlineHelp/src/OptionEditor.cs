/*
 * Publishes the online help options page under the Tools option root. CreateControl builds an
 * OptionControl, and Save casts the control it is given back to OptionControl and delegates to it,
 * so Save expects the control that CreateControl made. The page is hidden only when an OEM
 * customization sets DisableWebHelp to true in the OnlineHelp section.
 */
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Options;
using System.Windows.Forms;
using System.Drawing;

namespace PELTELOR.ElreVia.OnlineHelp
{
   /// <summary>
   /// This is the class for the option editor of the online help
   /// </summary>
   [TypeGuid( "{D57D653F-A0FA-4E63-9F26-A82920A27DC0}" )]
   public class OptionEditor : IOptionEditor2
   {
      #region IOptionsEditor2

      public OptionRoot OptionRoot
      {
         get
         {
            return OptionRoot.Tools;
         }
      }

      public Icon LargeIcon
      {
         get
         {
            // The large icon reuses the small one, so both come from the same embedded icon
            // resource.
            return this.SmallIcon;
         }
      }

      public string Description
      {
         get
         {
            return Properties.Resources.OptionEditor_Description;
         }
      }

      public string Name
      {
         get 
         {
            return Properties.Resources.OptionEditor_Name;
         }
      }

      /// <summary>
      /// Creates an create control to display this option sheet
      /// </summary>
      public Control CreateControl()
      {
         return new OptionControl();
      }

      public Icon SmallIcon 
      {
         get
         {
            return APEnvironment.Engine.ResourceManager.GetIcon(
               this.GetType(),
               "PELTELOR.ElreVia.OnlineHelp.Resources.HelpBookSmall.ico" );
         }
      }

      public bool Save( Control control, ref string stMessage, ref Control failedControl )
      {
         // Any control that is not an OptionControl makes this cast throw InvalidCastException.
         return ( (OptionControl)control ).Save( ref stMessage, ref failedControl );
      }

      /// <summary>
      /// return if this option page should be visible
      /// </summary>
      public bool IsVisible()
      {
         // HasValue is checked first, so GetBoolValue is read only when the setting exists; a
         // missing setting or a false value leaves the page visible.
         if( APEnvironment.Engine.OEMCustomization.HasValue( "OnlineHelp", "DisableWebHelp" ) && APEnvironment.Engine.OEMCustomization.GetBoolValue( "OnlineHelp", "DisableWebHelp" ) )
            return false;
         return true;
      }

      #endregion
   }
}
