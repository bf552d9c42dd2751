// Stand-in for the IDE's converter of IEC literal text to values (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IConverterFromIEC
    {
        /// <summary>The duration of a TIME or LTIME literal (T#20ms) in ns; throws on text that is none.</summary>
        long GetDuration(string stLiteral);
    }
}
