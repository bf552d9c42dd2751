// Stand-in for the IDE's names of compiler attributes ({attribute '...'}).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public static class CompileAttributes
    {
        public const string ATTRIBUTE_PROPERTY = "property";
        /// <summary>The task configuration does not offer the POU.</summary>
        public const string ATTRIBUTE_HIDE_FROM_TASK_CONFIGURATION = "hide_for_taskconfiguration";
        public const string ATTRIBUTE_EXTERNAL_NAME = "external_name";
        public const string ATTRIBUTE_SIGNATURE_CRC = "signature_crc";
        public const string ATTRIBUTE_NO_PRECOMPILE_CHECKS = "no_precompile_checks";
        public const string ATTRIBUTE_SIGNATURE_FLAG = "signature_flag";
        public const string ATTRIBUTE_IMPLICIT_INPUT = "implicit_input";
        public const string ATTRIBUTE_VARIABLE_LENGTH_ARRAY = "variable_length_array";
    }
}
