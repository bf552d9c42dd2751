// Stand-in for the IDE's provider of language-model services: the task service gives the names of
// the generated task-info variables; the creator service makes the stand-in language-model builder;
// the command service stores precompile sets by their signature names; no object is excluded from
// the build.
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    [TypeGuid("{e4b7c2d9-1a35-4f6e-8c0b-93d5a7f21e48}")]
    public class LMServiceProvider : ILMServiceProvider3, ITaskLMService, ILMCreatorService, ILMProviderService
    {
        public ITaskLMService TaskLMService => this;
        public ILMCreatorService CreatorService => this;
        public ILMCommandService CommandService { get; } = new StandInCommandService();
        public ILMProviderService LanguageModelProviderService => this;
        public ILMPreCompileService PreCompileService { get; } = new StandInPreCompileService();

        public string GeneratedTaskConfigStruct => "__TaskConfigInfo";

        public string GetTaskMemberName(string stTaskName) => "__taskinfo_" + stTaskName;

        public ILanguageModelBuilder CreateLanguageModelBuilder() => new StandInLanguageModelBuilder();

        public bool IsExcludedFromBuild(int nProjectHandle, Guid objectGuid) => false;
    }
}
