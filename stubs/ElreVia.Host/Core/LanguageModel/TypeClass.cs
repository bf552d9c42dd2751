// Stand-in for the IDE's class of a language-model type (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum TypeClass
    {
        Bool, Bit, Byte, Word, DWord, LWord, SInt, Int, DInt, LInt, USInt, UInt, UDInt, ULInt,
        Real, LReal, String, WString, Time, LTime, Date, DateAndTime, TimeOfDay, Pointer, Reference,
        Array, Userdef, Enum,
        DefaultValue, Subrange, LDate, LDT, LTod,
        None,
        UserType = Userdef, DT = DateAndTime, Tod = TimeOfDay,
        T_NONE = None, T_TIME = Time, T_DWORD = DWord
    }
}
