// Stand-in for the IDE's helper on the visibility of signatures: hidden means the hide attribute.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public static class VisibilityUtil
    {
        public static bool IsHiddenSignature(ISignature signature) => signature != null && signature.GetFlag(SignatureFlag.Hidden);

        /// <summary>The stand-in knows only the hide attribute of the signature.</summary>
        public static bool IsHiddenSignature(ISignature signature, GUIHidingFlags flags) => IsHiddenSignature(signature);

        /// <summary>The stand-in hides no variable.</summary>
        public static bool IsHiddenVariable(ISignature signature, IVariable variable, GUIHidingFlags flags) => false;
    }
}
