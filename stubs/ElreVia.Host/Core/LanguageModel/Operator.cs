// Stand-in for the IDE's operator enumeration: POU kinds and expression operators. Members
// written two ways in the parts are aliases of each other.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum Operator
    {
        None = 0,
        Program,
        FunctionBlock,
        Function,
        Method,
        Action,
        Property,
        DUT,
        GVL,
        Configuration,
        AccessVariables,
        ConfigurationVariables,
        ASSIGN,
        ASSIGN_FP,
        ASSIGN_SET,
        ASSIGN_RESET,
        ASSIGN_REF,
        ASSIGN_NEGATION,
        And,
        Or,
        Equal,
        Address,
        SFBool,
        SFByte,
        SFWord,
        SFDWord,
        SFLWordIEC61784,
        SFBitsToDWORD,
        SFBitsToLWORD,
        NoOperator = None,
        optypeProgram = Program,
        optypeFB = FunctionBlock,
        optypeFunction = Function,
        optypeMethod = Method,
        optypeAction = Action,
        optypeProperty = Property,
        optypeDUT = DUT,
        optypeGVL = GVL,
        optypeAccessVariables = AccessVariables,
        optypeConfigurationVariables = ConfigurationVariables
    }
}
