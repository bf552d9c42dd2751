// Stand-in for the IDE's converter of values to IEC literal text.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IConverterToIEC
    {
        string GetLiteralText(object value, TypeClass typeClass);
    }
}
