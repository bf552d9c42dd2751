// Stand-in for the IDE's provider of language-model services (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILMServiceProvider
    {
        ITaskLMService TaskLMService { get; }
        ILMCreatorService CreatorService { get; }
        ILMCommandService CommandService { get; }
        ILMProviderService LanguageModelProviderService { get; }
        ILMPreCompileService PreCompileService { get; }
    }

    public interface ILMServiceProvider3 : ILMServiceProvider
    {
    }

    /// <summary>Names of the generated task variables.</summary>
    public interface ITaskLMService
    {
        /// <summary>The name of the global variable list with the task infos.</summary>
        string GeneratedTaskConfigStruct { get; }
        /// <summary>The name of a task's info variable in that list.</summary>
        string GetTaskMemberName(string stTaskName);
    }
}
