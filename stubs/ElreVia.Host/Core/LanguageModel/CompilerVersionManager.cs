// Stand-in for the IDE's compiler version manager: the compiler version of the project, 3.5.16.0
// unless a test or the host program sets another; setting it raises CompilerVersionChanged.
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    [TypeGuid("{2a6f9e13-c84b-4d57-a0e1-5b3c7d9f2e86}")]
    public class CompilerVersionManager : ICompilerVersionManager7
    {
        public static readonly Version DefaultVersion = new Version(3, 5, 16, 0);

        private Version _version = DefaultVersion;

        public Version CompilerVersion
        {
            get { return _version; }
            set
            {
                Version previous = _version;
                _version = value ?? DefaultVersion;
                if (previous != _version)
                    CompilerVersionChanged?.Invoke(this, new CompilerVersionChangedEventArgs(previous, _version));
            }
        }

        public Version CompilerVersionToUse() => CompilerVersion;

        public bool CompilerVersionGreaterEq(int nMajor, int nMinor, int nServicePack, int nPatch)
        {
            return _version >= new Version(nMajor, nMinor, nServicePack, nPatch);
        }

        public event CompilerVersionChangedEventHandler CompilerVersionChanged;
    }
}
