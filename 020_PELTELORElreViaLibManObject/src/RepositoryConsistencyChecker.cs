namespace PELTELOR.ElreVia.LibManObject
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Messages;
    using PELTELOR.ElreVia.Utilities;

    /// <summary>
    /// Service class for checking repositories
    /// </summary>
    internal class RepositoryConsistencyChecker : IRepositoryConsistencyChecker
    {
        /// <summary>
        /// List of library repositories.
        /// </summary>
        private readonly LibraryRepositoryList _repositories;

        /// <summary>
        /// Stores error and warning messages.
        /// </summary>
        private readonly List<ConsistenceCheckMessage> _lstMessages;

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryConsistencyChecker"/> class.
        /// </summary>
        /// <param name="repositories">The list of repositories.</param>
        internal RepositoryConsistencyChecker(LibraryRepositoryList repositories)
        {
            _repositories = repositories;
            _lstMessages = new List<ConsistenceCheckMessage>();
        }

        /// <summary>
        /// Checks the consistency of all repositories.
        /// </summary>
        /// <remarks>Updates target manager cache.</remarks>
        /// <returns>Messages of the consistency check.</returns>
        public IEnumerable<IMessage3> CheckConsistencyOfAllRepositories()
        {
            // Messages from an earlier run are dropped, so DeleteCorruptedLibraries acts only on
            // the latest check.
            _lstMessages.Clear();

            foreach (AbstractManagedLibraryRepository repository in _repositories.OfType<AbstractManagedLibraryRepository>())
            {
                ConsistencyCheckResult result = repository.CheckConsistency();
                string[] messageProviders = result.Messages.Select(mp => mp.Message).ToArray();
                EConsistencyResult alwaysResult = result.Result;
                // Results that are to be ignored silently only clear the repository cache and
                // produce no messages.
                if (AbstractFileBasedManagedLibraryRepository.IsConsistencyResultToIgnoreSilently(alwaysResult))
                {// Fixed or stop checking remaining repositories: remove the cache.
                    repository.DeleteCache();
                }
                else if (EConsistencyResult.Consistent != alwaysResult && messageProviders?.Length > 0)
                {
                    // Only messages with a path point to a library folder that can be deleted.
                    // They go to the message view, and the rest are shown together in one warning
                    // dialog.
                    IEnumerable<MessageProvider> messagesOfDeleteableCorruptLibraries = result.Messages.Where(mp => !string.IsNullOrEmpty(mp.Path));
                    IEnumerable<MessageProvider> messagesOnlyToDisplay = result.Messages.Except(messagesOfDeleteableCorruptLibraries);
                    ReportCorruptLibrariesInMessageView(messagesOfDeleteableCorruptLibraries, repository);
                    DisplayConsistencyCheckWarningMessage(messagesOnlyToDisplay, repository);
                }
            }
            return _lstMessages;
        }

        /// <summary>
        /// Deletes the corrupted libraries.
        /// </summary>
        public void DeleteCorruptedLibraries()
        {
            // Deletes only the files directly in each reported folder, then the folder. A
            // subfolder or a locked file makes the delete throw, and the exception is swallowed so
            // the other folders are still processed.
            foreach (string path in _lstMessages.Where(msg => !string.IsNullOrEmpty(msg.MessageProvider?.Path)).Select(msg => msg.MessageProvider!.Path!))
            {
                try
                {
                    foreach (string file in System.IO.Directory.GetFiles(path))
                        AuthFile.Delete(file);
                    System.IO.Directory.Delete(path);
                }
                catch { }
            }

            // Removes every consistency message from the category, including the header and footer
            // lines that have no path.
            APEnvironment.MessageStorage.RemoveMessages(LibManObjectMessageCategory.Singleton, message => message is ConsistenceCheckMessage);
            _lstMessages.Clear();
        }

        /// <summary>
        /// Adds the message.
        /// </summary>
        /// <param name="msg">The message.</param>
        private void AddMessage(ConsistenceCheckMessage msg)
        {
            APEnvironment.MessageStorage.AddMessage(LibManObjectMessageCategory.Singleton, msg);
            _lstMessages!.Add(msg);
        }

        /// <summary>
        /// Reports corrupt libraries in the message view.
        /// </summary>
        /// <param name="messagesOfDeleteableCorruptLibraries">The messages.</param>
        /// <param name="repos">The repository.</param>
        private void ReportCorruptLibrariesInMessageView(IEnumerable<MessageProvider> messagesOfDeleteableCorruptLibraries, AbstractManagedLibraryRepository repos)
        {
            if (!messagesOfDeleteableCorruptLibraries.Any())
                return;

            AddMessage(new ConsistenceCheckMessage
            {
                Text = string.Format(Strings.ConsistencyCheckFailed1, repos.Name, repos.RootFolder),
                Severity = Severity.Information,
            });

            foreach (var mp in messagesOfDeleteableCorruptLibraries)
            {
                AddMessage(new ConsistenceCheckMessage
                {
                    Text = mp.Message,
                    Severity = Severity.Error,
                    MessageProvider = mp,
                    RepositoryConsistencyChecker = this,
                });
            }

            AddMessage(new ConsistenceCheckMessage
            {
                Text = Strings.ConsistencyCheckFailed2,
                Severity = Severity.Information,
            });
        }

        /// <summary>
        /// Builds the consistency check warning message.
        /// </summary>
        /// <param name="repos">The repository.</param>
        /// <param name="messageProviders">The message.</param>
        /// <returns>Returns the consistency check warning message.</returns>
        private string BuildConsistencyCheckWarningMessage(AbstractManagedLibraryRepository repos, MessageProvider[] messageProviders)
        {
            string stLine1 = string.Format(Strings.ConsistencyCheckFailed1, repos.Name, repos.RootFolder);
            string stLine2 = Strings.ConsistencyCheckFailed2;
            var message = new LStringBuilder();
            message.Append(stLine1);
            message.Append(Environment.NewLine);
            message.Append(Environment.NewLine);

            // Lists at most 10 entries. With 12 messages the first 10 are shown and a "<...>" line
            // stands for the remaining 2.
            for (int i = 0; i < Math.Min(messageProviders.Length, 10); i++)
            {
                message.Append("\u2022 ");
                message.Append(messageProviders[i].Message);
                message.Append(Environment.NewLine);
            }
            if (messageProviders.Length > 10)
            {
                message.Append("<...>");
                message.Append(Environment.NewLine);
            }

            message.Append(Environment.NewLine);
            message.Append(stLine2);

            return message.ToString();
        }

        /// <summary>
        /// Displays the consistency check warning message.
        /// </summary>
        /// <param name="messagesOnlyToDisplay">The messages of only to display types.</param>
        /// <param name="repos">The repository.</param>
        private void DisplayConsistencyCheckWarningMessage(IEnumerable<MessageProvider> messagesOnlyToDisplay, AbstractManagedLibraryRepository repos)
        {
            if (!messagesOnlyToDisplay.Any())
                return;

            string stMessage = BuildConsistencyCheckWarningMessage(repos, messagesOnlyToDisplay.ToArray());
            DisplayConsistencyCheckWarningMessage(stMessage);
        }

        /// <summary>
        /// Displays the consistency check warning message.
        /// </summary>
        /// <param name="stMessage">The message.</param>
        private void DisplayConsistencyCheckWarningMessage(string stMessage)
        {
            // Without a main frame, for example when running without a UI, the warning is dropped
            // silently.
            if (APEnvironment.Engine.Frame == null)
                return;

            APEnvironment.MessageService.Warning(stMessage, "ConsistencyCheckFailed");
        }
    }
}
