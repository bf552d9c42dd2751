// Stand-in for the IDE's variable flags (the declaring VAR block and more).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum VarFlag
    {
        VARFLAG_LOCAL,
        VARFLAG_INPUT,
        VARFLAG_RETVAL,
        VARFLAG_VARINOUT,
        VARFLAG_GLOBAL,
        VARFLAG_TEMP,
        VARFLAG_STAT,
        VARFLAG_CONSTANT,
        /// <summary>A jump label.</summary>
        Jump,
        StaticVar = VARFLAG_STAT,
        ConstVar = VARFLAG_CONSTANT,
        Input = VARFLAG_INPUT,
        InOut = VARFLAG_VARINOUT,
        Output = VARFLAG_RETVAL
    }
}
