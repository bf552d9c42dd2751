using PELTELOR.ElreVia.Core.Commands;
using System;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    /// <summary>
    /// Additional library informations used as parameter of interactive versions of commands.
    /// </summary>
    /// <remarks>
    /// `Library` and `Namespace` must have valid values; commands use these values without checking.
    /// </remarks>
    internal class AddLibraryInfo : AbstractAddInfo
    {
        /// <summary>
        /// The tag, the library display name and the namespace: three entries, matching
        /// CreateBatchArguments.
        /// </summary>
        public static readonly int NUM_BATCH_ARGUMENTS = 3;

        /// <summary>
        /// Gets the display name of the library.
        /// </summary>
        public string Library { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="library">Display name of the library</param>
        /// <param name="ns">Namespace</param>
        public AddLibraryInfo(string library, string ns)
        : base(ns)
        {
            this.Library = library;
        }

        /// <summary>
        /// Constructor for library "parsed" from its batch arguments representation.
        /// </summary>
        /// <param name="batchCommand">Name and arguments of the batch command the arguments for this batch command are associated with</param>
        /// <param name="batchArguments">
        /// Batch arguments for this library (created before with <see cref="CreateBatchArguments"/>).
        /// Must have <see cref="NUM_BATCH_ARGUMENTS"/> entries.
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="batchArguments"/> is null.</exception>
        /// <exception cref="BatchTooFewArgumentsException">
        /// <paramref name="batchArguments"/> contains less than <see cref="NUM_BATCH_ARGUMENTS"/> entries.
        /// </exception>
        /// <exception cref="BatchTooManyArgumentsException">
        /// <paramref name="batchArguments"/> contains more than <see cref="NUM_BATCH_ARGUMENTS"/> entries.
        /// </exception>
        public AddLibraryInfo(string[] batchCommand, string[] batchArguments)
        :base(null)
        {
            if (batchArguments == null)
            {
                throw new ArgumentNullException("batchArguments");
            }
            // Exactly NUM_BATCH_ARGUMENTS entries are required. Entry 0 is the tag and is not
            // checked here.
            if (batchArguments.Length < AddLibraryInfo.NUM_BATCH_ARGUMENTS)
            {
                throw new BatchTooFewArgumentsException(batchCommand, batchArguments.Length, AddLibraryInfo.NUM_BATCH_ARGUMENTS);
            }
            else if (batchArguments.Length > AddLibraryInfo.NUM_BATCH_ARGUMENTS)
            {
                throw new BatchTooManyArgumentsException(batchCommand, batchArguments.Length, AddLibraryInfo.NUM_BATCH_ARGUMENTS);
            }

            this.Library = batchArguments[1];
            // The namespace may be null, because the list parser has already mapped empty strings
            // to null.
            this.Namespace = batchArguments[2];
        }

        /// <summary>
        /// Creates batch argument for usage with queued commands as stored in the `Batch File.xml` file.
        /// </summary>
        public override string[] CreateBatchArguments()
        {
            // The order must match the batch constructor: the tag, then Library, then Namespace.
            string[] batchArguments = { "AddLibraryInfo", this.Library, this.Namespace };
            return batchArguments;
        }
    } // class AddLibraryInfo

} // PELTELOR.ElreVia.LibManEditor.AddManagedLibrary namespace
