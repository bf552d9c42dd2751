// Stand-in for the IDE's service that asks the user for the initial value of a variable.
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface IInitValueDialogService
    {
        string Invoke(IWin32Window owner, string stVariable, string stType, string stInitValue, IMetaObjectStub invokedBy);
    }
}
