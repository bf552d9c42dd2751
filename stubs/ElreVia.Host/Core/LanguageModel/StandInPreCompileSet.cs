// Stand-in compiler: the precompile set of an application: its signatures, in byte-addressed
// memory (no bit/word addressing).
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInPreCompileSet : ILMPreCompileSet, IMemorySettings3
    {
        private readonly Guid _guidApplication;

        public StandInPreCompileSet(Guid guidApplication)
        {
            _guidApplication = guidApplication;
        }

        public ISignature[] AllSignaturesFlat
            => ((ILanguageModelManager)ComponentModel.ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false))
                .GetCompileContext(_guidApplication)?.AllSignatures ?? new ISignature[0];

        public IMemorySettings3 MemorySettings => this;

        public bool BitWordAddressing => false;
    }
}
