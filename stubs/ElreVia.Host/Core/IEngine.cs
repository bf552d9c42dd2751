// Stand-in for the IDE's engine interfaces (PELTELOR.ElreVia.Core).
namespace PELTELOR.ElreVia.Core
{
    public interface IEngine
    {
        IResourceManager ResourceManager { get; }
        IFrame Frame { get; }
        IProjectManager Projects { get; }
        IMessageService MessageService { get; }
        IEditorManager EditorManager { get; }
        /// <summary>Starts a lengthy operation; the callback reports its tasks.</summary>
        IProgressCallback StartLengthyOperation();
        /// <summary>Asks the object (when it provides one) for its language model again and hands it to the language-model manager.</summary>
        void UpdateLanguageModel(int nProjectHandle, System.Guid objectGuid);
        /// <summary>Runs the registered commands.</summary>
        Commands.ICommandManager CommandManager { get; }
    }

    public interface IEngine3 : IEngine
    {
        IOEMCustomization OEMCustomization { get; }
    }

    public interface IEngine8 : IEngine3
    {
        ITemporaryFileService TemporaryFileService { get; }
        /// <summary>Runs the delegate on the primary (UI) thread and returns its result.</summary>
        object InvokeInPrimaryThread(System.Delegate method, object[] args);
        /// <summary>As above; bAsync: do not wait for the call to end.</summary>
        object InvokeInPrimaryThread(System.Delegate method, object[] args, bool bAsync);
    }

    public interface IEngine9 : IEngine8
    {
        ICommandLineManager CommandLineManager { get; }
    }
}
