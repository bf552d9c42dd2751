using System;

using PELTELOR.ElreVia.Core.Commands;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    /// <summary>
    /// Base class for additional library informations used as parameter of interactive versions of commands.
    /// </summary>
    /// <remarks>
    /// During construction ensure that the `Library` and `Namespace` values are valid; commands use these values without checking.
    /// </remarks>
    public abstract class AbstractAddInfo
    {
        /// <summary>
        /// Creates batch argument for usage with queued commands as stored in the `Batch File.xml` file.
        /// </summary>
        public abstract string[] CreateBatchArguments();

        /// <summary>
        /// Namespace.
        /// May be null.
        /// </summary>
        public string Namespace { get; protected set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ns">Namespace</param>
        protected AbstractAddInfo(string ns)
        {
            this.Namespace = ns;
        }

        /// <summary>
        /// Maps both null and "" to null, so an empty namespace written into a batch file comes
        /// back as a missing namespace.
        /// </summary>
        private static string ReplaceEmptyWithNull(string input)
        {
            if (input == null || input.Length == 0)
            {
                // Replace null input with null output as we use the empty string to handle missing namespaces (`batchArguments` with `null`)
                return null;
            }
            else
            {
                return input;
            }
        }
        /// <summary>
        /// Creates a list of library information objects from the batch arguments.
        /// </summary>
        /// <param name="batchCommand">Batch command</param>
        /// <param name="batchArguments">Arguments for the batch command</param>
        /// <returns>
        /// List of library information objects; might be null if there were no addiional arguments.
        /// </returns>
        /// <exception cref="ArgumentNullException">If <paramref name="batchArguments"/> is null</exception>
        public static IEnumerable<AbstractAddInfo> ParseBatchArgumentsList(string[] batchCommand, string[] batchArguments)
        {
            if (batchArguments == null)
            {
                throw new ArgumentNullException("batchArguments");
            }
            if (batchArguments.Length == 0)
            {
                return null;
            }
            // If the first entry is not a known info tag, the arguments belong to something else,
            // so null is returned instead of failing.
            if (batchArguments.Length >= 1 && GetNumberOfBatchArguments(batchArguments[0]) == 0)
            {
                // Allow other parameters, e.g. parameters for other commands in a batch of the "Batch File.xml" file
                return null;
            }
            List<AbstractAddInfo> addInfos = new List<AbstractAddInfo>();
            // Empty strings become null before any parsing, so every info object built below sees
            // null for an omitted namespace.
            List<string> batchArgumentsRemaining = Enumerable.ToList(Enumerable.Select(batchArguments, ReplaceEmptyWithNull));
            try
            {
                // Each pass takes one tag and its fixed number of following values. For example,
                // "AddLibraryInfo", "Lib", "" uses three entries and leaves the rest for the next
                // pass.
                while (batchArgumentsRemaining.Count > 0)
                {
                    int iNumberOfBatchArguments = GetNumberOfBatchArguments(batchArgumentsRemaining[0]);
                    if (iNumberOfBatchArguments == 0)
                    {
                        // A known tag must start each group; an unknown tag after the first group
                        // means the list is out of step.
                        throw new ArgumentException("Unknown batch command '" + batchArgumentsRemaining[0] + "'");
                    }
                    // GetRange throws ArgumentOutOfRangeException when fewer entries remain than
                    // the tag needs. The catch below reports this as an ArgumentException.
                    string[] arguments = batchArgumentsRemaining.GetRange(0, iNumberOfBatchArguments).ToArray();

                    AbstractAddInfo cmdArg = AbstractAddInfo.ParseBatchArguments(batchCommand, arguments);
                    addInfos.Add(cmdArg);

                    batchArgumentsRemaining.RemoveRange(0, iNumberOfBatchArguments);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new ArgumentException("batchArguments");
            }
            return addInfos;
        }
        /// <summary>
        /// Returns how many entries, including the tag itself, make up one group; 0 means the tag
        /// is not known.
        /// </summary>
        private static int GetNumberOfBatchArguments(string batchCommand)
        {
            switch (batchCommand)
            {
                case "AddPlaceholderInfo":
                    return AddPlaceholderInfo.NUM_BATCH_ARGUMENTS;
                case "AddLibraryInfo":
                    return AddLibraryInfo.NUM_BATCH_ARGUMENTS;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Parses the batch arguments of this command.
        /// </summary>
        /// <param name="batchCommand">Batch command</param>
        /// <param name="batchArguments">Arguments for the batch command</param>
        /// <returns>
        /// A library information object; might be null if the <paramref name="batchArguments"/> were null or empty.
        /// </returns>
        /// <exception cref="ArgumentNullException">If <paramref name="batchArguments"/> is null.</exception>
        public static AbstractAddInfo ParseBatchArguments(string[] batchCommand, string[] batchArguments)
        {
            if (batchArguments == null)
            {
                throw new ArgumentNullException("batchArguments");
            }
            if (batchArguments.Length == 0)
            {
                return null;
            }
            // Dispatch is on the first entry, which is the tag written by CreateBatchArguments.
            switch (batchArguments[0])
            {
                case "AddPlaceholderInfo":
                    return new AddPlaceholderInfo(batchCommand, batchArguments);
                case "AddLibraryInfo":
                    return new AddLibraryInfo(batchCommand, batchArguments);
                default:
                    // Unknown tags give null rather than an exception, so callers must check the
                    // result.
                    return null;
            }
        }
    } // abstract class AbstractAddInfo

} // PELTELOR.ElreVia.LibManEditor.AddManagedLibrary namespace
