// Stand-in for the IDE's write and force commands (PELTELOR.ElreVia.OnlineCommands): "online write
// EXPRESSION VALUE" writes the value to the variable once, "online force EXPRESSION VALUE" forces it
// until it is released, "online release" releases the forced values of the application; each on the
// active application (logged in first), through the online application's own calls. In the window
// write and force ask for the expression and the value.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineCommands
{
    [TypeGuid("{b416d8fc-39af-4a03-a8c1-6f4d5e7a9b12}")]
    public class WriteValuesCommand : OnlineCommandBase
    {
        public override string Name => "Write value";
        public override string[] BatchCommand => new[] { "online", "write" };

        public override string[] CreateBatchArguments() => ArgumentsDialog.Ask(Name, new[] { "Expression", "Value" });

        public override void ExecuteBatch(string[] arguments)
        {
            CheckArguments(arguments, 2, 2);
            var app = (IOnlineApplication18)LoggedInApplication();
            var languageModel = (ILanguageModelManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false);
            IVarRef varRef = languageModel.GetVarReference(app.ApplicationGuid, arguments[0])
                ?? throw new BatchArgumentException("'" + arguments[0] + "' is no variable of the application.");
            var watch = (IMonitoringExpression)OnlineManager.CreateWatch(varRef);
            try
            {
                watch.PreparedRawValue = RawValue(varRef, arguments[1]);
                Write(app, new[] { watch });
            }
            finally
            {
                app.RemoveMonitoringExpression(watch);
            }
            Report(Name + ": " + arguments[0] + " := " + arguments[1]);
        }

        protected virtual void Write(IOnlineApplication18 app, IMonitoringExpression[] expressions) => app.WriteVariables(expressions);

        /// <summary>The bytes of the value for the variable, by its type: BOOL, STRING, WSTRING, REAL,
        /// LREAL, or else an integer of the variable's size (the device's order, little endian).</summary>
        private byte[] RawValue(IVarRef varRef, string stValue)
        {
            try
            {
                switch (varRef.WatchExpression?.Type?.Class)
                {
                    case TypeClass.Bool: return new[] { (byte)(bool.Parse(stValue) ? 1 : 0) };
                    case TypeClass.String: return Encoding.ASCII.GetBytes(stValue.Trim('\'') + "\0");
                    case TypeClass.WString: return Encoding.Unicode.GetBytes(stValue.Trim('"') + "\0");
                    case TypeClass.Real: return BitConverter.GetBytes(float.Parse(stValue, CultureInfo.InvariantCulture));
                    case TypeClass.LReal: return BitConverter.GetBytes(double.Parse(stValue, CultureInfo.InvariantCulture));
                    default: return BitConverter.GetBytes(long.Parse(stValue, CultureInfo.InvariantCulture)).Take(varRef.AddressInfo.Size).ToArray();
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                throw new BatchWrongArgumentTypeException(BatchCommand, 1, "a value of the variable's type");
            }
        }
    }

    [TypeGuid("{c527e90d-4ab0-4b14-b9d2-708e6f8bac23}")]
    public class ForceValuesCommand : WriteValuesCommand
    {
        public override string Name => "Force value";
        public override string[] BatchCommand => new[] { "online", "force" };

        protected override void Write(IOnlineApplication18 app, IMonitoringExpression[] expressions) => app.ForceVariables(expressions);
    }

    [TypeGuid("{d638fa1e-5bc1-4c25-8ae3-819f709cbd34}")]
    public class ReleaseForceValuesCommand : OnlineCommandBase
    {
        public override string Name => "Release forced values";
        public override string[] BatchCommand => new[] { "online", "release" };

        public override void ExecuteBatch(string[] arguments)
        {
            CheckArguments(arguments, 0, 0);
            ((IOnlineApplication14)LoggedInApplication()).ReleaseForceValues();
            Report("Forced values released.");
        }
    }
}
