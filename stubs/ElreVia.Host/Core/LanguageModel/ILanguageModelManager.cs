// Stand-in for the IDE's language-model manager (PELTELOR.ElreVia.Core.LanguageModel): the
// compiler's view of the project. The host's LanguageModelManager (the stand-in compiler) serves it.
using System;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelManager
    {
        IPreCompileContext GetPrecompileContext(Guid applicationGuid);
        ICompileContext GetCompileContext(Guid applicationGuid);
        ICompileContext GetReferenceContextIfAvailable(Guid applicationGuid);
        ISignature FindSignature(Guid objectGuid, out IPreCompileContext pcc);
        IScope CreateScope(ISignature signature, Guid applicationGuid);
        ILanguageModelBuilder CreateLanguageModelBuilder();
        IConverterToIEC GetConverterToIEC(bool bTypedLiterals, bool bUseRealIEC, DisplayMode displayMode);
        IConverterFromIEC GetConverterFromIEC();
        int CalculatePointerSize(Guid applicationGuid);
        IMessage[] CheckLibraryCompatibility(IPreCompileContext referenceContext, IPreCompileContext context, bool bFlag);
        int PendingLibrariesInLoadQueue { get; }
        void ProcessQueuedLibraryPreCompileContexts(bool bWait);
        IPreCompileContext[] LibraryContexts { get; }

        /// <summary>A scanner on stText; the stand-in ignores the four flags.</summary>
        IScanner CreateScanner(string stText, bool b1, bool b2, bool b3, bool b4);
        IParser CreateParser(IScanner scanner);
        bool IsExcludedFromBuild(int nProjectHandle, Guid objectGuid);
        /// <summary>Forgets the language model kept for the object (or generated POU/type) with that id.</summary>
        void RemoveLanguageModelOfObject(int nProjectHandle, Guid objectGuid);
        /// <summary>Asks the provider (an object of a project) for its language model and keeps it.</summary>
        void PutLanguageModel(ILanguageModelProvider provider, bool bCheck);
        event SimulationModeEventHandler AfterSimulationModeChanged;

        // Online: watched variables, typifiers and the ids of the downloaded code.
        /// <summary>The reference of a variable of the application, or null for an unknown one.</summary>
        IVarRef GetVarReference(Guid applicationGuid, string stExpression);
        IVarRef GetVarReference(Guid applicationGuid, string stExpression, bool bFlag);
        /// <summary>The reference of a variable given with its application's path ("App.PLC_PRG.x").</summary>
        IVarRef GetVarReference(string stFullExpression);
        IExpressionTypifier6 CreateTypifier(Guid applicationGuid, int nSignatureId, bool bOnline, bool bFlag);
        IExpressionTypifier6 CreateTypifier(Guid applicationGuid, IScope scope, bool bOnline, bool bFlag);
        /// <summary>The code and data ids of the application's current code.</summary>
        void GetDownloadIds(Guid applicationGuid, out Guid codeId, out Guid dataId);
        void UpdateDownloadContext(Guid applicationGuid);
        void UpdateDownloadContext(Guid applicationGuid, bool bBootProject);
        void UpdateDownloadContextSynchWriteContext(Guid applicationGuid);
        void UpdateDownloadContextSynchWriteContext(Guid applicationGuid, bool bBootProject);
    }

    public interface ILanguageModelManager21 : ILanguageModelManager
    {
        IExprement FindExpressionAtSourcePosition(ISourcePosition sourcePosition, WhatToFind whatToFind, out IPreCompileContext pcc);
        event SignatureChangedEventHandler SignatureChanged;
        event SignatureChangedEventHandler SignatureInserted;
        event SignatureChangedEventHandler SignatureDeleted;
        event CompileEventHandler AfterCompile;
    }

    public interface ILanguageModelManager22 : ILanguageModelManager21
    {
        ISignature GetSignatureForPrecompileID(int nPrecompileId);
    }

    public interface ILanguageModelManager29 : ILanguageModelManager24
    {
    }

    public interface ILanguageModelManager30 : ILanguageModelManager29
    {
    }
}
