// --run WORDS... [-- ARGS...]: runs the IStandardCommand whose batch command words are WORDS with
// ExecuteBatch(ARGS), as the IDE's script engine does.
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace PELTELOR.ElreVia.HostProgram
{
    public class RunOption : HostOption
    {
        public override string Name => "--run";

        public override string Help => "--run WORDS... [-- ARGS...]";

        public override bool Batch => true;

        public override int Order => 500;

        public override int Run(string[] arguments)
        {
            int separator = Array.IndexOf(arguments, "--");
            string[] words = separator < 0 ? arguments : arguments.Take(separator).ToArray();
            string[] batchArgs = separator < 0 ? new string[0] : arguments.Skip(separator + 1).ToArray();
            IStandardCommand command = FindCommand(words);
            if (command == null)
            {
                Console.Error.WriteLine("No command has the batch words '" + string.Join(" ", words) + "'");
                return 1;
            }
            try
            {
                command.ExecuteBatch(batchArgs);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error: " + (ex.InnerException ?? ex).Message);
                return 1;
            }
            return 0;
        }

        public static IStandardCommand FindCommand(string[] words)
        {
            foreach (Type type in ComponentModel.Singleton.FindImplementations(typeof(IStandardCommand)))
            {
                var command = (IStandardCommand)ComponentModel.Singleton.CreateInstance(type);
                string[] batch = command.BatchCommand;
                if (batch != null && batch.Length == words.Length && batch.Zip(words, (a, b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase)).All(x => x))
                    return command;
            }
            return null;
        }
    }
}
