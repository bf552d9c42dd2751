// Stand-in for the IDE's language-model signature (PELTELOR.ElreVia.Core.LanguageModel): the
// declaration of a POU or data type with its variables.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ISignature
    {
        string Name { get; }
        IVariable[] Inputs { get; }
        IVariable[] All { get; }
        /// <summary>The variable of that name, or null.</summary>
        IVariable this[string stName] { get; }
        int Id { get; }
        string OrgName { get; }
        Operator POUType { get; }
        System.Guid ObjectGuid { get; }
        System.Guid ParentObjectGuid { get; }
        string LibraryPath { get; }
        bool GetFlag(SignatureFlag flag);
        bool HasAttribute(string stAttribute);
        string GetAttributeValue(string stAttribute);
        /// <summary>Id of the signature this one belongs to (a method's POU), or -1.</summary>
        int ParentSignatureId { get; }
        /// <summary>Where the function pointer of the POU lies, or null.</summary>
        IDataLocation FPDataLocation { get; }
    }
}
