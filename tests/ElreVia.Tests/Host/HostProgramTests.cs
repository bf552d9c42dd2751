/*
 * Drives Program.Run with command-line arguments as the host program receives them, then checks
 * the exit code and the console text. Each test swaps Console.Error or Console.Out for a
 * StringWriter and restores the saved writer in finally, so later tests write to the real console
 * again.
 */
using System;
using System.IO;
using PELTELOR.ElreVia.HostProgram;
using Xunit;

namespace ElreVia.Tests.Host
{
    public class HostProgramTests
    {
        [Fact]
        public void RunWithUnknownWordsNamesThemAndFails()
        {
            TextWriter saved = Console.Error;
            var error = new StringWriter();
            Console.SetError(error);
            try
            {
                // The words before "--" are "no" and "such", and "x" is a batch argument. No
                // command has those words, so Run returns 1 and the message quotes the words
                // joined by one space.
                Assert.Equal(1, Program.Run(new[] { "--run", "no", "such", "--", "x" }));
            }
            finally
            {
                Console.SetError(saved);
            }
            Assert.Contains("'no such'", error.ToString());
        }

        [Fact]
        public void BatchHasNoFrameSoACommandThatNeedsTheWindowSaysSoInsteadOfOpeningADialog()
        {
            TextWriter saved = Console.Error;
            var error = new StringWriter();
            Console.SetError(error);
            try
            {
                // There is no "--", so both arguments are command words. The command fails with
                // exit code 1 and a message instead of showing a dialog.
                Assert.Equal(1, Program.Run(new[] { "--run", "breakpoints", "new" }));
            }
            finally
            {
                Console.SetError(saved);
            }
            Assert.Contains("breakpoints new: needs the user interface", error.ToString());
            // The engine's Frame is still non-null after the batch run.
            Assert.NotNull(PELTELOR.ElreVia.Core.Engine.Instance.Frame);
        }

        [Fact]
        public void ListPrintsThePartsTypeGuids()
        {
            TextWriter saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Program.Run(new[] { "--list" }));
            }
            finally
            {
                Console.SetOut(saved);
            }
            // --list prints each type GUID in braces, then one space, then the full type name, and
            // exits with 0.
            Assert.Contains("{2abb5429-ae01-4f1e-b2ef-8c7b0de49c60} PELTELOR.ElreVia.VisualObject.VisualizationClientInstantiationBehaviour", output.ToString());
        }
    }
}
