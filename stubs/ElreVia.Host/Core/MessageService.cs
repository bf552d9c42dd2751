// Stand-in for the IDE's message service: standard output in batch, message boxes in the window.
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core
{
    public enum PromptChoice { OK, OKCancel, YesNo, YesNoCancel, RetryCancel }

    public enum PromptResult { OK, Cancel, Yes, No, Retry }

    public interface IMessageService
    {
        void Error(string message);
        void Warning(string message);
        void Information(string message);
        PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult);
        PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult, string dontAskAgainKey);
    }

    [Components.TypeGuid("{3f1c8b52-7d0e-4a69-b2e4-5c9a0d7e1f44}")]
    public class MessageService : IMessageServiceWithKeys
    {
        /// <summary>True while the main window is shown: messages go to message boxes.</summary>
        public static bool Interactive { get; set; }

        /// <summary>Answers for prompts in batch (a run or a test sets them); else the default.</summary>
        public static Func<string, PromptChoice, PromptResult?> BatchAnswer { get; set; }

        public void Error(string message) => Show(message, "Error", MessageBoxIcon.Error);

        public void Warning(string message) => Show(message, "Warning", MessageBoxIcon.Warning);

        public void Information(string message) => Show(message, "Information", MessageBoxIcon.Information);

        public PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult) => Prompt(message, choice, defaultResult, null);

        public PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult, string dontAskAgainKey)
        {
            if (!Interactive)
            {
                PromptResult result = BatchAnswer?.Invoke(message, choice) ?? defaultResult;
                Console.WriteLine("Prompt: " + message + " -> " + result);
                return result;
            }
            MessageBoxButtons buttons = (MessageBoxButtons)Enum.Parse(typeof(MessageBoxButtons), choice.ToString());
            DialogResult answer = MessageBox.Show(message, "ElreVia", buttons, MessageBoxIcon.Question);
            return (PromptResult)Enum.Parse(typeof(PromptResult), answer.ToString());
        }

        public void Error(string message, string messageKey, params object[] arguments) => Error(Format(message, arguments));

        public void Warning(string message, string messageKey, params object[] arguments) => Warning(Format(message, arguments));

        public void Information(string message, string messageKey, params object[] arguments) => Information(Format(message, arguments));

        public PromptResult Prompt(string message, PromptChoice choice, PromptResult defaultResult, string messageKey, params object[] arguments)
            => Prompt(Format(message, arguments), choice, defaultResult, messageKey);

        /// <summary>Checked items for a list prompt in batch (a test sets it); else every item is checked.</summary>
        public static Func<string, string[], bool[]> BatchSelection { get; set; }

        /// <summary>In the window the items are listed in the question, and every item counts as checked.</summary>
        public PromptResult Prompt(string message, string[] items, PromptChoice choice, PromptResult defaultResult, out bool[] selection, string messageKey, params object[] arguments)
        {
            string text = Format(message, arguments);
            PromptResult result = Prompt(text + Environment.NewLine + string.Join(Environment.NewLine, items), choice, defaultResult, messageKey);
            selection = (!Interactive ? BatchSelection?.Invoke(text, items) : null) ?? Array.ConvertAll(items, _ => true);
            return result;
        }

        /// <summary>The message with the arguments put in; as it is when it has no places for them.</summary>
        private static string Format(string message, object[] arguments)
        {
            if (arguments == null || arguments.Length == 0)
                return message;
            try { return string.Format(message, arguments); }
            catch (FormatException) { return message; }
        }

        /// <summary>Every error, warning and information shown (caption, text): tests and the host program listen.</summary>
        public static event Action<string, string> MessageShown;

        private static void Show(string message, string caption, MessageBoxIcon icon)
        {
            MessageShown?.Invoke(caption, message);
            if (Interactive)
                MessageBox.Show(message, caption, MessageBoxButtons.OK, icon);
            else
                Console.WriteLine(caption + ": " + message);
        }
    }
}
