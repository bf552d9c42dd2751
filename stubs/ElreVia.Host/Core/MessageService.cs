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

    public class MessageService : IMessageService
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

        private static void Show(string message, string caption, MessageBoxIcon icon)
        {
            if (Interactive)
                MessageBox.Show(message, caption, MessageBoxButtons.OK, icon);
            else
                Console.WriteLine(caption + ": " + message);
        }
    }
}
