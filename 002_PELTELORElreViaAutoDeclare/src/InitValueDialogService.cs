/*
 * Shows the init-value dialog for a variable and returns the edited init value. The dialog's
 * output of additional function block init parameters is discarded.
 */
namespace PELTELOR.ElreVia.AutoDeclare
{
  using System.Collections.Generic;
  using System.Windows.Forms;
  using PELTELOR.ElreVia.Core;
  using PELTELOR.ElreVia.Core.Objects;
  using PELTELOR.ElreVia.LanguageModelUtilities;
  using PELTELOR.ElreVia.Core.LanguageModel;
  using PELTELOR.ElreVia.Core.Components;

  [TypeGuid("{B099B507-CD99-4274-BB21-10BFDDF19A05}")]
  public class InitValueDialogService : IInitValueDialogService
  {
    public string Invoke(
      IWin32Window owner,
      string stVariable,
      string stType,
      string stInitValue,
      IMetaObjectStub invokedBy)
    {
      string stNewInitValue;
      IEnumerable<IAdditionalFBInitParameter> fbInitParams;
      IEnumerable<IAdditionalFBInitParameter> exceptNamesInitParams = null;

      // No exclusion list is passed, and the false flag is fixed. Only the new init value is used
      // by the caller.
      InitValueDialog.ShowDialogAndStoreState(owner, stVariable, stType, stInitValue, exceptNamesInitParams,
        invokedBy, false, out stNewInitValue, out fbInitParams);
      
      return stNewInitValue;
    }
  }
}
