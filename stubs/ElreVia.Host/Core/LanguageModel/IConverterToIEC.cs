// Stand-in for the IDE's converter of values to IEC literal text.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IConverterToIEC
    {
        string GetLiteralText(object value, TypeClass typeClass);
        /// <summary>An integer value as the type class reads it (unsigned types without sign), in the display mode, without type prefix.</summary>
        string GetInteger(object value, TypeClass typeClass);
    }
}
