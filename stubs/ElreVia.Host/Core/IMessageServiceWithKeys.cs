// Stand-in for the IDE's message service with message keys (PELTELOR.ElreVia.Core): the key names
// the message (for "don't show again" and logging); optional arguments are formatted into the text.
namespace PELTELOR.ElreVia.Core
{
    public interface IMessageServiceWithKeys : IMessageService
    {
        void Error(string message, string messageKey, params object[] arguments);
        void Warning(string message, string messageKey, params object[] arguments);
        void Information(string message, string messageKey, params object[] arguments);
        PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult, string messageKey, params object[] arguments);
        /// <summary>Asks about a list of items; selection tells for each item whether it is checked.</summary>
        PromptResult Prompt(string message, string[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string messageKey, params object[] arguments);
    }
}
