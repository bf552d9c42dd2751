using System;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    /// <summary>
    /// A placeholder to add, as the add-library dialog or the batch arguments give it.
    /// </summary>
    internal class AddPlaceholderInfo : AbstractAddInfo
    {
        /// <summary>
        /// The tag, the placeholder, its default resolution, the namespace and the settings server.
        /// </summary>
        public static readonly int NUM_BATCH_ARGUMENTS = 5;

        public string Placeholder { get; private set; }

        /// <summary>
        /// Display name of the library the placeholder stands for where nothing else resolves it.
        /// </summary>
        public string DefaultResolution { get; private set; }

        /// <summary>
        /// The settings server that resolves the placeholder; null for the default resolution.
        /// </summary>
        public string SettingsServer { get; private set; }

        public AddPlaceholderInfo(string placeholder, string defaultResolution, string ns, string settingsServer)
            : base(ns)
        {
            Placeholder = placeholder;
            DefaultResolution = defaultResolution;
            SettingsServer = settingsServer;
        }

        /// <exception cref="BatchTooFewArgumentsException">Fewer than NUM_BATCH_ARGUMENTS entries.</exception>
        /// <exception cref="BatchTooManyArgumentsException">More than NUM_BATCH_ARGUMENTS entries.</exception>
        public AddPlaceholderInfo(string[] batchCommand, string[] batchArguments)
            : base(null)
        {
            if (batchArguments == null)
            {
                throw new ArgumentNullException("batchArguments");
            }
            if (batchArguments.Length < NUM_BATCH_ARGUMENTS)
            {
                throw new BatchTooFewArgumentsException(batchCommand, batchArguments.Length, NUM_BATCH_ARGUMENTS);
            }
            else if (batchArguments.Length > NUM_BATCH_ARGUMENTS)
            {
                throw new BatchTooManyArgumentsException(batchCommand, batchArguments.Length, NUM_BATCH_ARGUMENTS);
            }
            Placeholder = batchArguments[1];
            DefaultResolution = batchArguments[2];
            Namespace = batchArguments[3];
            SettingsServer = batchArguments[4];
        }

        public override string[] CreateBatchArguments()
        {
            return new[] { "AddPlaceholderInfo", Placeholder, DefaultResolution, Namespace, SettingsServer };
        }
    }
}
