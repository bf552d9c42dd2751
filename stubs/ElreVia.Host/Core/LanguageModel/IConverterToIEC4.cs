// Stand-in for the IDE's converter to IEC literal text, version 4 (enumeration values).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IConverterToIEC4 : IConverterToIEC
    {
        string GetLiteralTextForEnum(object value, TypeClass baseTypeClass);
    }
}
