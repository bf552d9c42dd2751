using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Breakpoints
{
    internal static partial class InstancePathHelper
    {
        /// <summary>The instance path without its resource part, as an expression; null for no path.</summary>
        internal static IExpression StripResourceFromInstancePath(string instancePath)
        {
            string stExpression = StripResourceFromInstancePathString(instancePath);
            if (string.IsNullOrEmpty(stExpression))
                return null;
            ILanguageModelBuilder4 builder = (ILanguageModelBuilder4)APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder();
            return builder.ParseExpression(stExpression, false);
        }
    }
}
