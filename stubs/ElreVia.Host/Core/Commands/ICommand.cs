// Stand-in for the IDE's command interfaces (PELTELOR.ElreVia.Core.Commands).
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.Core.Commands
{
    public interface ICommand
    {
        Guid Category { get; }
        string Name { get; }
        string Description { get; }
        string ToolTipText { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        bool Enabled { get; }
        string[] BatchCommand { get; }
        string[] CreateBatchArguments();
        void AddedToUI();
        void RemovedFromUI();
        bool IsVisible(bool bContextMenu);
    }

    /// <summary>A menu command that the script engine can run with ExecuteBatch.</summary>
    public interface IStandardCommand : ICommand
    {
        void ExecuteBatch(string[] arguments);
    }

    /// <summary>A menu category; commands name it by its type guid.</summary>
    public interface ICommandCategory
    {
        string Text { get; }
        string Description { get; }
    }

    public class BatchArgumentException : ArgumentException
    {
        public BatchArgumentException(string message) : base(message) { }
    }

    public class BatchTooManyArgumentsException : BatchArgumentException
    {
        public BatchTooManyArgumentsException(string[] batchCommand, int actual, int expected)
            : base(string.Join(" ", batchCommand) + ": too many arguments (" + actual + ", at most " + expected + ")") { }
    }

    public class BatchTooFewArgumentsException : BatchArgumentException
    {
        public BatchTooFewArgumentsException(string[] batchCommand, int actual, int expected)
            : base(string.Join(" ", batchCommand) + ": too few arguments (" + actual + ", at least " + expected + ")") { }
    }

    public class BatchWrongArgumentTypeException : BatchArgumentException
    {
        public BatchWrongArgumentTypeException(string[] batchCommand, int index, string expectedType)
            : base(string.Join(" ", batchCommand) + ": argument " + index + " is not " + expectedType) { }
    }
}
